/*
 * Keeps the RoutePartition table, rows of pkid, name and description, current through static SQL
 * helpers on Configuration.sqlConnectString. The helpers do a filtered read into a typed table, a
 * truncate, deletes that keep or remove a comma-separated pkid list, a positional insert and an
 * update that returns its row count. toParameters turns the pkid list into numbered parameters for
 * both deletes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Shared.DB;

namespace CallAlert
{
    public class RoutePartitionDb
    {
        /// <summary>
        /// Returns a new typed table on each call, filled by an adapter that DBTools builds from
        /// the table name and the filters.
        /// </summary>
        public static DataModel.RoutePartitionDs.RoutePartitionDataTable get( params SqlParameter[] filters )
        {
            CallAlert.DataModel.RoutePartitionDs ds = new CallAlert.DataModel.RoutePartitionDs();
            SqlDataAdapter ad = Shared.DB.DBTools.getAdapter(Configuration.sqlConnectString, ds.RoutePartition.TableName, filters);
            ad.Fill(ds, ds.RoutePartition.TableName);
            return ds.RoutePartition;
        }

        public static void deleteAll()
        {
            DBTools.executeNonQuery(Configuration.sqlConnectString, " truncate table RoutePartition ");
        }

        /// <summary>
        /// Builds one parameter per comma-separated pkid, trimming spaces and quotes and skipping
        /// empty entries. A null or empty list gives an empty set in place of the list.
        /// </summary>
        private static String toParameters(String pkidList, List<SqlParameter> parameters)
        {
            foreach (String pkid in (pkidList ?? "").Split(','))
            {
                if (pkid.Trim(' ', '\'') != "")
                    parameters.Add(new SqlParameter("@pkid" + parameters.Count, pkid.Trim(' ', '\'')));
            }
            // Example: "a, 'b'" yields @pkid0='a' and @pkid1='b' and returns "@pkid0, @pkid1". The
            // fallback subquery returns no rows but keeps the IN clause valid.
            return parameters.Count > 0 ? String.Join(", ", parameters.Select(p => p.ParameterName)) : "select null where 1 = 0";
        }

        /// <summary>
        /// Deletes every row whose pkid is not listed; a null or empty list leaves the NOT IN set
        /// empty, so every row is deleted.
        /// </summary>
        public static void deleteOther(String pkidList)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            String names = toParameters(pkidList, parameters);
            DBTools.executeNonQuery(Configuration.sqlConnectString, String.Format(" delete from RoutePartition where pkid not in ( {0} )", names), parameters.ToArray());
        }

        /// <summary>
        /// Deletes only the listed rows; a null or empty list deletes nothing.
        /// </summary>
        public static void delete(String pkidList)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            String names = toParameters(pkidList, parameters);
            DBTools.executeNonQuery(Configuration.sqlConnectString, String.Format(" delete from RoutePartition where pkid in ( {0} )", names), parameters.ToArray());
        }

        /// <summary>
        /// Values bind by position, so the table's columns must be in the order pkid, name,
        /// description.
        /// </summary>
        public static void insert(Guid pkid, String name, String description)
        {
		    DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into RoutePartition values ( @pkid, @name, @description )",
                    new SqlParameter("@pkid", pkid),
                    new SqlParameter("@name", name),
                    new SqlParameter("@description", description));
        }

        public static int update(Guid pkid, String name, String description)
        {
            return DBTools.executeScalar(Configuration.sqlConnectString, 
                        "update RoutePartition " + 
                        "set name=@name, description=@description " +
                        "where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
                    new SqlParameter("@pkid", pkid),
                    new SqlParameter("@name", name),
                    new SqlParameter("@description", description));
        }
    }
}
