/*
 * Reads and removes rows of the PhonesLinesV table, and each read returns the typed table of a new
 * PhonesLinesVDs. Deletes by pkid pass a comma-separated list through toParameterList, which binds
 * each id as a numbered SqlParameter and returns the placeholder text that is spliced into the IN
 * clause.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Configuration;
using Shared.DB;
using CallAlert.DataModel;

namespace CallAlert
{
	/// <summary>
	/// Summary description for PhonesLinesVDb.
	/// </summary>
	public class PhonesLinesVDb
	{
		public static PhonesLinesVDs.PhonesLinesVDataTable get( params SqlParameter[] filters )
		{
			PhonesLinesVDs ds = new PhonesLinesVDs();
			// DBTools builds the select from the table name and the given filters; a call with no
			// filters passes an empty array.
			SqlDataAdapter adapter = DBTools.getAdapter( Configuration.sqlConnectString, ds.PhonesLinesV.TableName, filters );
			adapter.Fill( ds, ds.PhonesLinesV.TableName );
			return ds.PhonesLinesV;
		}

        public static void deleteAll()
        {
            DBTools.executeNonQuery(Configuration.sqlConnectString, " truncate table PhonesLinesV "); 
        }

        public static void deleteOther(string pkidList)
        {
            SqlParameter[] parameters;
            // Keeps only the listed rows; every other pkid is deleted.
            string sql = string.Format(" delete from PhonesLinesV where pkid not in ( {0} )", toParameterList(pkidList, out parameters));
            DBTools.executeNonQuery(Configuration.sqlConnectString, sql, parameters);
        }
		
        public static void delete(string pkidList)
		{
			SqlParameter[] parameters;
			string sql = string.Format(" delete from PhonesLinesV where pkid in ( {0} )", toParameterList(pkidList, out parameters));
			DBTools.executeNonQuery(Configuration.sqlConnectString, sql, parameters);
		}

		private static string toParameterList(string pkidList, out SqlParameter[] parameters)
		{
			// Null or empty input gives no parameters and an empty set in place of the list, so
			// delete removes nothing and deleteOther removes every row.
			string[] items = (pkidList ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			string[] names = new string[items.Length];
			parameters = new SqlParameter[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				names[i] = "@pkid" + i;
				// Example: "1, '2'" gives @pkid0 = "1" and @pkid1 = "2", since spaces and then
				// single quotes are trimmed, and the method returns "@pkid0, @pkid1".
				parameters[i] = new SqlParameter(names[i], items[i].Trim().Trim('\''));
			}
			return items.Length > 0 ? string.Join(", ", names) : "select null where 1 = 0";
		}

		public static PhonesLinesVDs.PhonesLinesVDataTable getByLineNumber( string lineNumber )
		{
			PhonesLinesVDs ds = new PhonesLinesVDs();

			string sql = " select * from PhonesLinesV where lineNumber = @lineNumber ";

			// This read builds its own adapter from Configuration.sqlConnectionString rather than
			// going through DBTools.
			SqlDataAdapter adapter = new SqlDataAdapter(sql, Configuration.sqlConnectionString);
			adapter.SelectCommand.Parameters.Add("@lineNumber", lineNumber);

			adapter.Fill( ds, ds.PhonesLinesV.TableName );
			return ds.PhonesLinesV;
		}
	}
}
