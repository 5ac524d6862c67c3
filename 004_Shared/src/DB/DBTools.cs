using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Shared.DB
{
    /// <summary>
    /// Statements against SQL Server over Windows (SSPI) sign-in. Each call opens its own
    /// connection and closes it before it returns.
    /// </summary>
    public class DBTools
    {
        public static string getSSPIConnectionString(string server, string database)
        {
            return "Data Source=" + server + ";Initial Catalog=" + database + ";Integrated Security=SSPI";
        }

        public static string getSSPIConnectionString(string server, string database, int connectTimeoutSeconds)
        {
            return getSSPIConnectionString(server, database) + ";Connect Timeout=" + connectTimeoutSeconds;
        }

        /// <summary>
        /// Clones each parameter into target, since a parameter can belong to one collection only.
        /// </summary>
        public static void copySqlParameters(SqlParameter[] source, SqlParameterCollection target)
        {
            foreach (SqlParameter parameter in source)
                target.Add(((ICloneable)parameter).Clone());
        }

        private static SqlCommand getCommand(SqlConnection conn, string sql, SqlParameter[] parameters)
        {
            SqlCommand command = new SqlCommand(sql, conn);
            command.CommandTimeout = conn.ConnectionTimeout;
            if (parameters != null)
                copySqlParameters(parameters, command.Parameters);
            return command;
        }

        private static object executeScalarAsObject(string sqlConnectString, string sql, SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(sqlConnectString))
            {
                conn.Open();
                return getCommand(conn, sql, parameters).ExecuteScalar();
            }
        }

        /// <summary>
        /// Returns the number of rows changed.
        /// </summary>
        public static int executeNonQuery(string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(sqlConnectString))
            {
                conn.Open();
                return getCommand(conn, sql, parameters).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first row as an int, whatever its numeric type (scope_identity
        /// is a decimal); no row, or a null, throws.
        /// </summary>
        public static int executeScalar(string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            return Convert.ToInt32(executeScalarAsObject(sqlConnectString, sql, parameters));
        }

        /// <summary>
        /// The first column of the first row as text; null when there is no row or the value is
        /// null.
        /// </summary>
        public static string executeScalarAsString(string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            object result = executeScalarAsObject(sqlConnectString, sql, parameters);
            return result == null || result == DBNull.Value ? null : result.ToString();
        }

        public static DataTable getDataTable(string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(sqlConnectString))
            {
                DataTable table = new DataTable();
                new SqlDataAdapter(getCommand(conn, sql, parameters)).Fill(table);
                return table;
            }
        }

        public static SqlDataAdapter getAdapter(string sqlConnectString, string tableName, params SqlParameter[] filters)
        {
            return getAdapter(sqlConnectString, tableName, null, filters);
        }

        /// <summary>
        /// Selects the rows of the table whose column named by each filter (its name without the @)
        /// equals the filter's value, and that meet additionalCondition when it is not null.
        /// </summary>
        public static SqlDataAdapter getAdapter(string sqlConnectString, string tableName, string additionalCondition, params SqlParameter[] filters)
        {
            StringBuilder sql = new StringBuilder("select * from [" + tableName + "] where 1=1");
            foreach (SqlParameter filter in filters)
                sql.Append(" and [" + filter.ParameterName.TrimStart('@') + "] = @" + filter.ParameterName.TrimStart('@'));
            if (additionalCondition != null)
                sql.Append(" and (" + additionalCondition + ")");

            return new SqlDataAdapter(getCommand(new SqlConnection(sqlConnectString), sql.ToString(), filters));
        }

        /// <summary>
        /// Backs the database up to a file on the server; the file name comes in brackets.
        /// </summary>
        public static void backupDatabaseWithSSPI(string server, string database, string bracketedBackupFile)
        {
            executeNonQuery(getSSPIConnectionString(server, "master"), "backup database [" + database + "] to disk = @file",
                new SqlParameter("@file", bracketedBackupFile.TrimStart('[').TrimEnd(']')));
        }

        public static void setDatabaseToSimpleRecoveryMode(string sqlConnectString)
        {
            executeNonQuery(sqlConnectString, "alter database [" + new SqlConnectionStringBuilder(sqlConnectString).InitialCatalog + "] set recovery simple");
        }

        /// <summary>
        /// A fixed-width text table: a line of the column names, then a line a row, each value
        /// padded or cut to its column's width.
        /// </summary>
        public static string serializeTable(DataTable table, string[] columnNames, int[] widths)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < columnNames.Length; i++)
                text.Append(fixedWidth(columnNames[i], widths[i]));
            text.Append("\r\n");
            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < columnNames.Length; i++)
                    text.Append(fixedWidth(row[columnNames[i]].ToString(), widths[i]));
                text.Append("\r\n");
            }
            return text.ToString();
        }

        private static string fixedWidth(string s, int width)
        {
            return s.Length > width ? s.Substring(0, width) : s.PadRight(width);
        }
    }
}
