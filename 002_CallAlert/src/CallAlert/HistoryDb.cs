/*
 * Lists the newest History rows into a typed table and deletes all of them, both using
 * Configuration.sqlConnectionString.
 */
using System.Data.SqlClient;
using System.Web;
using Shared.DB;

namespace CallAlert
{
    public class HistoryDb
    {
        public static DataModel.HistoryDs.HistoryDataTable getAll()
        {
            DataModel.HistoryDs ds = new CallAlert.DataModel.HistoryDs();
            // Configuration.maxListItems is formatted into the Top clause, so at most that many
            // rows come back, latest alertTime first.
            SqlDataAdapter da = new SqlDataAdapter(string.Format("select Top {0} * from History order by alertTime desc", Configuration.maxListItems), Configuration.sqlConnectionString);

            da.Fill(ds, ds.History.TableName);
            return ds.History;
        }

		public static void deleteAll()
		{
            DBTools.executeNonQuery(Configuration.sqlConnectionString, "delete from History");
		}

    }

}
