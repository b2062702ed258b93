// Stand-in for SQL Server, which can't be had here: it speaks the part of the TDS protocol that
// this project's SqlClient sends (prelogin, login, SQL batches and RPC calls) and runs the SQL on
// a SQLite file. Usage: mono SqlServer.exe <port> <database file>
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

class SqlServer
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    // PRELOGIN reply: VERSION at offset 11 (6 bytes), ENCRYPTION at 17 (1 byte: not supported).
    static readonly byte[] PreloginReply = { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2 };

    static string database;

    // SQLite runs one statement at a time, whichever connection sends it.
    static readonly object OneAtATime = new object();

    static void Main(string[] args)
    {
        database = "Data Source=" + args[1] + ";version=3";
        Execute("create table if not exists procedures (name text primary key collate nocase, params text, body text)", null, reader => { });
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)).Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (Stream stream = client.GetStream())
        {
            int type;
            byte[] data;
            while ((data = ReadMessage(stream, out type)) != null)
            {
                var answer = new MemoryStream();
                var w = new BinaryWriter(answer);
                if (type == 0x12)
                    w.Write(PreloginReply);
                else if (type == 0x10)
                    LoginAck(w);
                else
                {
                    try
                    {
                        if (type == 0x01)
                            Batch(w, Encoding.Unicode.GetString(data, BitConverter.ToInt32(data, 0), data.Length - BitConverter.ToInt32(data, 0)));
                        else
                            Rpc(w, data);
                    }
                    catch (Exception ex)
                    {
                        answer.SetLength(0);
                        Error(w, ex.Message);
                    }
                }
                Send(stream, answer.ToArray());
            }
        }
    }

    static byte[] ReadMessage(Stream stream, out int type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        do
        {
            if (!ReadFully(stream, header))
                return null;
            var data = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadFully(stream, data))
                return null;
            message.Write(data, 0, data.Length);
        } while ((header[1] & 0x01) == 0);
        type = header[0];
        return message.ToArray();
    }

    static bool ReadFully(Stream stream, byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                return false;
        return true;
    }

    static void Send(Stream stream, byte[] data)
    {
        int offset = 0;
        do
        {
            int n = Math.Min(4088, data.Length - offset);
            byte last = (byte)(offset + n == data.Length ? 1 : 0);
            stream.Write(new byte[] { 0x04, last, (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 }, 0, 8);
            stream.Write(data, offset, n);
            offset += n;
        } while (offset < data.Length);
    }

    /// <summary>
    /// Any login is answered with a login acknowledgement without checking the user name or
    /// password, unlike SQL Server, which authenticates the login first.
    /// </summary>
    static void LoginAck(BinaryWriter w)
    {
        const string name = "SqlServer stand-in";
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + 2 * name.Length + 4));
        w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
        BVarChar(w, name);
        w.Write(new byte[] { 15, 0, 0, 0 });
        w.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
        w.Write(Collation);
        w.Write((byte)0);
        Done(w, 0, 0);
    }

    static void Batch(BinaryWriter w, string sql)
    {
        // CREATE PROCEDURE name @p1 type, @p2 type AS statement
        Match create = Regex.Match(sql, @"^\s*create\s+proc(?:edure)?\s+\[?([\w.]+)\]?(.*?)\bas\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (!create.Success)
        {
            Execute(sql, null, reader => Write(w, reader));
            return;
        }
        // A CREATE PROCEDURE batch is only split by a regular expression and stored as text,
        // keeping the parameter names and dropping their types. SQL Server instead compiles the
        // procedure and checks those types.
        var parameters = new List<string>();
        foreach (Match parameter in Regex.Matches(create.Groups[2].Value, @"@\w+"))
            parameters.Add(parameter.Value);
        Execute("insert into procedures (name, params, body) values (@name, @params, @body)", new Dictionary<string, object>
        {
            { "@name", create.Groups[1].Value }, { "@params", string.Join(" ", parameters) }, { "@body", create.Groups[3].Value }
        }, reader => Done(w, 0, 0));
    }

    static void Rpc(BinaryWriter w, byte[] data)
    {
        int pos = BitConverter.ToInt32(data, 0);
        int length = BitConverter.ToUInt16(data, pos);
        string procedure = Encoding.Unicode.GetString(data, pos + 2, 2 * length);
        pos += 2 + 2 * length + 2;
        var parameters = new Dictionary<string, object>();
        while (pos < data.Length)
        {
            string name = Encoding.Unicode.GetString(data, pos + 1, 2 * data[pos]);
            pos += 1 + 2 * data[pos] + 1;
            byte type = data[pos++];
            object value;
            // Only the two parameter types handled in this if/else chain are read, and any other
            // throws NotSupportedException, where SQL Server accepts every parameter type of the
            // protocol.
            if (type == 0xE7)
            {
                length = BitConverter.ToUInt16(data, pos + 7);
                pos += 9;
                value = length == 0xFFFF ? null : Encoding.Unicode.GetString(data, pos, length);
                if (length == 0xFFFF) length = 0;
            }
            else if (type == 0x26)
            {
                length = data[pos + 1];
                pos += 2;
                value = length == 0 ? null : length == 8 ? BitConverter.ToInt64(data, pos) : length == 4 ? BitConverter.ToInt32(data, pos) : length == 2 ? BitConverter.ToInt16(data, pos) : (object)data[pos];
            }
            else
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
            pos += length;
            parameters[name] = value;
        }

        string procedureName = procedure == "sp_procedure_params_rowset" ? (string)parameters["@procedure_name"] : procedure;
        string names = null, body = null;
        Execute("select params, body from procedures where name = @name", new Dictionary<string, object> { { "@name", procedureName } }, reader =>
        {
            if (reader.Read())
            {
                names = reader.GetString(0);
                body = reader.GetString(1);
            }
        });

        if (procedure == "sp_procedure_params_rowset")
        {
            // This rowset has only a PARAMETER_NAME column. SQL Server's
            // sp_procedure_params_rowset also returns each parameter's type, direction and other
            // columns.
            var table = new DataTable();
            table.Columns.Add("PARAMETER_NAME");
            if (names != null)
                foreach (string name in ("@RETURN_VALUE " + names).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    table.Rows.Add(name);
            Write(w, table.CreateDataReader());
        }
        else if (body == null)
            throw new Exception("Could not find stored procedure '" + procedure + "'.");
        else
            Execute(body, parameters, reader => Write(w, reader));
    }

    static void Execute(string sql, Dictionary<string, object> parameters, Action<IDataReader> read)
    {
        lock (OneAtATime)
        using (var connection = new SqliteConnection(database))
        {
            connection.Open();
            var command = new SqliteCommand(sql, connection);
            if (parameters != null)
                foreach (var parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            using (IDataReader reader = command.ExecuteReader())
                read(reader);
        }
    }

    // A result set (every column as NVARCHAR) and DONE with its row count, or DONE with the count
    // of changed rows when the statement returns no columns.
    static void Write(BinaryWriter w, IDataReader reader)
    {
        if (reader.FieldCount == 0)
        {
            Done(w, 0x10, reader.RecordsAffected);
            return;
        }
        w.Write((byte)0x81);
        w.Write((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            w.Write(0);
            w.Write((ushort)1);
            w.Write((byte)0xE7);
            w.Write((ushort)8000);
            w.Write(Collation);
            BVarChar(w, reader.GetName(i));
        }
        long rows = 0;
        for (; reader.Read(); rows++)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.IsDBNull(i))
                {
                    w.Write((ushort)0xFFFF);
                    continue;
                }
                byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                w.Write((ushort)value.Length);
                w.Write(value);
            }
        }
        Done(w, 0x10, rows);
    }

    static void Error(BinaryWriter w, string message)
    {
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 1 + 4));
        // Every error goes out with number 50000, state 1 and class 16. SQL Server instead sends
        // each error's own number and severity.
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(w, "");
        BVarChar(w, "");
        w.Write(1);
        Done(w, 0x02, 0);
    }

    static void Done(BinaryWriter w, int status, long rows)
    {
        w.Write((byte)0xFD);
        w.Write((ushort)status);
        w.Write((ushort)0);
        w.Write(rows);
    }

    static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }
}
