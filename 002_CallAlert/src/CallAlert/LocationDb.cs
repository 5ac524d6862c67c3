/*
 * Reads, inserts, updates and deletes rows of the Location table through DBTools, using the
 * connection string from Configuration. Reads fill a typed LocationDs dataset from filter
 * parameters. Deletes take a comma-separated pkid list that buildPkidParameters turns into
 * numbered SQL parameters, so the list text itself is never placed in the SQL string.
 */
using System;
using System.Data.SqlClient;
using Shared.DB;
using System.Web;
using System.Collections.Generic;
using CallAlert.DataModel;

namespace CallAlert
{
    public class LocationDb
    {
        /// <summary>
        /// find location in database based on filter conditions on a location table in dataset
        /// </summary>
        public static LocationDs.LocationDataTable getLocation(params SqlParameter[] filters)
        {
            LocationDs ds = new LocationDs();
            SqlDataAdapter adapter = DBTools.getAdapter(Configuration.sqlConnectString, ds.Location.TableName, filters);
            // Filling under the Location table name puts the rows in ds.Location, which is the
            // table returned.
            adapter.Fill(ds, ds.Location.TableName);
            return ds.Location;
        }

        public static LocationDs.LocationDataTable get(params SqlParameter[] filters)
        {
            LocationDs ds = new LocationDs();
            SqlDataAdapter adapter = DBTools.getAdapter(Configuration.sqlConnectString, ds.Location.TableName, filters);
            adapter.Fill(ds, ds.Location.TableName);
            return ds.Location;
        }

        public static void deleteAll()
        {
            // Truncate removes every row, with no filter.
            DBTools.executeNonQuery(Configuration.sqlConnectString, "truncate table Location");
        }

        public static void deleteOther(string pkidList)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            string placeholders = buildPkidParameters(pkidList, parameters);
            DBTools.executeNonQuery(Configuration.sqlConnectString, string.Format(" delete from Location where pkid not in ( {0} )", placeholders), parameters.ToArray());
        }

        public static void delete(string pkidList)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            string placeholders = buildPkidParameters(pkidList, parameters);
            DBTools.executeNonQuery(Configuration.sqlConnectString, string.Format(" delete from Location where pkid in ( {0} )", placeholders), parameters.ToArray());
        }

        public static void insert(Guid pkid, string name)
        {
            DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into Location values ( @pkid, @name )",
                new SqlParameter("@pkid", pkid),
                new SqlParameter("@name", name ));
        }

        public static int update(Guid pkid, string name)
        {
            // The trailing select returns the update's @@rowcount, so 0 means no row had that
            // pkid.
            return DBTools.executeScalar(Configuration.sqlConnectString, "update  Location set name=@name where pkid=@pkid; select cast(@@rowcount as int) updateCount",
                new SqlParameter("@pkid", pkid),
                new SqlParameter("@name", name));
        }

        private static string buildPkidParameters(string pkidList, List<SqlParameter> parameters)
        {
            List<string> names = new List<string>();
            if (pkidList != null)
            {
                foreach (string item in pkidList.Split(','))
                {
                    // Quotes and spaces are stripped, so " 'x' " becomes "x"; blank items are
                    // skipped.
                    string value = item.Trim().Trim('\'').Trim();
                    if (value.Length == 0)
                        continue;
                    // Numbering by names.Count keeps the names gapless when items are skipped, so
                    // "a,,b" yields @pkid0 and @pkid1.
                    string paramName = "@pkid" + names.Count;
                    Guid guid;
                    // Values that parse as a Guid are sent as Guid and any others as plain
                    // strings.
                    object paramValue = Guid.TryParse(value, out guid) ? (object)guid : value;
                    parameters.Add(new SqlParameter(paramName, paramValue));
                    names.Add(paramName);
                }
            }
            // The joined names, such as "@pkid0, @pkid1", go inside the caller's in ( ) clause.
            return string.Join(", ", names);
        }
    }
}
