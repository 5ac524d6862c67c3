/*
 * Reads and writes rows of the DeviceNumPlanMap table through Shared.DB.DBTools, each call using
 * Configuration.sqlConnectString. Reads fill a typed DeviceNumPlanMap table, and writes run
 * parameterized SQL. The two pkid-list deletes share buildPkidParameters, which turns a
 * comma-separated GUID list into numbered parameters and matching placeholder text for an IN
 * clause. Insert and update take the same eight column values.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.SqlClient;

using Shared.DB;

namespace CallAlert {
	public class DeviceNumPlanMapDb {

		public static DataModel.DeviceNumPlanMapDs.DeviceNumPlanMapDataTable get(params SqlParameter[] filters)
		{
			DataModel.DeviceNumPlanMapDs ds = new CallAlert.DataModel.DeviceNumPlanMapDs();
            // The filters go to getAdapter together with the table name, and Fill loads the
            // matching rows into the typed table that is returned.
            SqlDataAdapter da = Shared.DB.DBTools.getAdapter(Configuration.sqlConnectString, ds.DeviceNumPlanMap.TableName, filters);
            da.Fill(ds, ds.DeviceNumPlanMap.TableName);
			return ds.DeviceNumPlanMap;
		}

		public static void deleteAll()
		{
            // Truncate empties the whole table in one statement, with no where clause.
            DBTools.executeNonQuery(Configuration.sqlConnectString, " truncate table DeviceNumPlanMap ");
		}


        public static void deleteOther(string pkidList)
        {
            string placeholders;
            // Keeps only the rows whose pkid is in the list and deletes every other row; delete
            // below removes exactly the listed ones instead.
            SqlParameter[] parameters = buildPkidParameters(pkidList, out placeholders);
            DBTools.executeNonQuery(Configuration.sqlConnectString, string.Format(" delete from DeviceNumPlanMap where pkid not in ( {0} )", placeholders), parameters);
        }

        public static void delete(string pkidList)
        {
            string placeholders;
            SqlParameter[] parameters = buildPkidParameters(pkidList, out placeholders);
            DBTools.executeNonQuery(Configuration.sqlConnectString, string.Format(" delete from DeviceNumPlanMap where pkid in ( {0} )", placeholders), parameters);
        }

        private static SqlParameter[] buildPkidParameters(string pkidList, out string placeholders)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            List<string> names = new List<string>();
            // A null list is read as empty, and each comma-separated item loses surrounding spaces
            // and single quotes, so " 'X' , ,Y" yields X and Y, with the blank middle item
            // skipped.
            foreach (string item in (pkidList ?? string.Empty).Split(','))
            {
                string value = item.Trim().Trim('\'').Trim();
                if (value.Length == 0)
                    continue;
                // Names are numbered by how many parameters were already added, so two items give
                // "@pkid0, @pkid1" as placeholders; new Guid throws on text that is not a GUID.
                string name = "@pkid" + parameters.Count;
                names.Add(name);
                parameters.Add(new SqlParameter(name, new Guid(value)));
            }
            placeholders = string.Join(", ", names.ToArray());
            return parameters.ToArray();
        }

		public static void insert(Guid pkid, Guid fkDevice, string label, Guid fkNumPlan, string display, int ctiID, int numPlanIndex, int tkRingSetting )
		{
            // The statement lists no columns, so the values follow the table's column order, while
            // the parameters are matched by name and their order in the array does not matter.
            DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into DeviceNumPlanMap values ( @pkid, @fkDevice, @label, @fkNumPlan, @display, @ctiID, @numPlanIndex, @tkRingSetting )", new SqlParameter[] { 
                new SqlParameter("@pkid", pkid),
                new SqlParameter("@fkDevice", fkDevice),
                new SqlParameter("@label", label),
                new SqlParameter("@fkNumPlan", fkNumPlan),
                new SqlParameter("@display", display),
                new SqlParameter("@ctiID", ctiID),
                new SqlParameter("@tkRingSetting", tkRingSetting),
                new SqlParameter("@numPlanIndex", numPlanIndex)} );
		}

		public static int update(Guid pkid, Guid fkDevice, string label, Guid fkNumPlan, string display, int ctiID, int numPlanIndex, int tkRingSetting)
		{
            // The trailing select returns @@rowcount from the update, so the result counts the
            // rows with this pkid that were changed, 0 when none matches.
            return DBTools.executeScalar(Configuration.sqlConnectString, "update DeviceNumPlanMap set fkDevice=@fkDevice, label=@label, fkNumPlan=@fkNumPlan, display=@display, ctiID=@ctiID, numPlanIndex=@numPlanIndex, tkRingSetting=@tkRingSetting where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
                new SqlParameter("@pkid", pkid),
                new SqlParameter("@fkDevice", fkDevice),
                new SqlParameter("@label", label),
                new SqlParameter("@fkNumPlan", fkNumPlan),
                new SqlParameter("@display", display),
                new SqlParameter("@ctiID", ctiID),
                new SqlParameter("@tkRingSetting", tkRingSetting),
                new SqlParameter("@numPlanIndex", numPlanIndex));
		}


    }


}
