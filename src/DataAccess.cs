/*
 * Runs SQL against the SqlServer connection string and returns DataTables. Each instance keeps one
 * SqlConnection and one SqlCommand that both methods reuse, so the command's text, type and
 * parameters carry over between calls. ExecuteStoredProcedure makes two trips to the server: it
 * first reads the procedure's parameter names, binds the caller's values to them in order, then
 * runs the procedure either for rows or for effect only.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace Test
{
    public class DataAccess
    {
        /// <summary>
        /// Read at construction; a missing SqlServer entry throws there.
        /// </summary>
        public String constring = ConfigurationManager.ConnectionStrings["SqlServer"].ToString();

        SqlConnection connection = new SqlConnection();
        SqlCommand command = new SqlCommand();

        public DataAccess()
        {

        }

        public DataTable ExecuteSelectStatement(string p_sztable, string where)
        {
            DataTable DT = new DataTable();

            string szselect;

            // Joined verbatim with a space; an empty where leaves a trailing space.
            szselect = p_sztable + " " + where;

            if (connection.State == ConnectionState.Closed)
            {
                connection.ConnectionString = constring;
                connection.Open();
            }

            command.CommandText = szselect;
            command.Connection = connection;

            try
            {
                DT.Load(command.ExecuteReader(CommandBehavior.CloseConnection));

                // Names the table after the full select text.
                DT.TableName = p_sztable;
            }
            finally
            {
                connection.Close();
            }

            return DT;
        }

        /*Execute Procedure
         * PreCondition = The Stored Procedure must be Compiled on DB
        */
        public object ExecuteStoredProcedure(string ProcName, object[] Params, string Type)
        {
            DataTable DT = new DataTable();

            int x;

            try
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.ConnectionString = constring;
                    connection.Open();
                }

                // System procedure returning one row per parameter of ProcName, used to learn the
                // parameter names.
                command.CommandText = "sp_procedure_params_rowset";
                command.Connection = connection;
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@procedure_name", ProcName));

                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                command.Parameters.Clear();

                x = 0;
                while (reader.Read())
                {
                    // The first row is skipped, so row x binds Params[x - 1]; with three rows, the
                    // second and third names get Params[0] and Params[1].
                    if (x > 0)
                        command.Parameters.Add(new SqlParameter(reader["PARAMETER_NAME"].ToString(), Params[x - 1]));
                    x++;
                }

                if (connection.State == ConnectionState.Open)
                    connection.Close();

                if (connection.State == ConnectionState.Closed)
                    connection.Open();

                command.CommandText = ProcName;
                command.Connection = connection;
                command.CommandType = System.Data.CommandType.StoredProcedure;

                // Only "RET" returns a DataTable; any other Type returns true, so callers cast the
                // result by Type.
                if (Type.Equals("RET"))
                    DT.Load(command.ExecuteReader(CommandBehavior.CloseConnection));
                else
                {
                    command.ExecuteNonQuery();
                    connection.Close();
                        return true;
                    
                }

            }
            catch (Exception ex)
            {
                connection.Close();
                throw ex;
            }

            connection.Close();
            return DT;
        }
    }

}
