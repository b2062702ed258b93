/*
 * Exercises DataAccess end to end against the database behind its connection string. One test
 * creates a table and two procedures, then checks the "ADD" and "RET" modes, and the other checks
 * that an unknown procedure fails with a SqlException naming it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace Test.Tests
{
    /// <summary>
    /// Calls DataAccess as a caller does, through the "SqlServer" connection string in App.config.
    /// </summary>
    public class DataAccessTests
    {
        [Fact]
        public void StoredProcedureReturnsRowsForRetAndTrueOtherwise()
        {
            // The GUID suffix keeps each run's table and procedure names new, since nothing drops
            // them afterwards.
            string table = "Rates" + Guid.NewGuid().ToString("N");
            var data = new DataAccess();
            data.ExecuteSelectStatement("create table " + table + " (name nvarchar(50), rate int)", "");
            data.ExecuteSelectStatement("create procedure " + table + "_add @name nvarchar(50), @rate int as insert into " + table + " values (@name, @rate)", "");
            data.ExecuteSelectStatement("create procedure " + table + "_get @name nvarchar(50) as select rate from " + table + " where name = @name", "");

            Assert.Equal(true, data.ExecuteStoredProcedure(table + "_add", new object[] { "O'Hara", 42 }, "ADD"));
            var rows = (DataTable)data.ExecuteStoredProcedure(table + "_get", new object[] { "O'Hara" }, "RET");
            Assert.Equal(1, rows.Rows.Count);
            // Comparing through ToString passes whether rate comes back as text or as a number.
            Assert.Equal("42", rows.Rows[0]["rate"].ToString());
        }

        [Fact]
        public void UnknownStoredProcedureThrowsSqlException()
        {
            var error = Assert.Throws<SqlException>(() => new DataAccess().ExecuteStoredProcedure("NoSuchProcedure", new object[0], "RET"));
            Assert.Contains("NoSuchProcedure", error.Message);
        }
    }
}
