/*
 * Maintains the extensionmobilitydynamic table through static helpers that each run their own
 * command on Configuration.sqlConnectString via DBTools. They offer a filtered read into a typed
 * table, a full truncate, deletes that keep or remove a comma-separated pkid list, a positional
 * insert and an update that reports its row count. Both list deletes share toParameters, which
 * turns the list into numbered SQL parameters plus an IN list, so pkid values never enter the SQL
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Shared.DB;

namespace CallAlert
{
    public class ExtensionMobilityDynamicDb
    {
        /// <summary>
        /// Each call fills a fresh typed dataset through an adapter that DBTools builds from the
        /// table name and filters, and returns only its table, so no rows are shared between calls.
        /// </summary>
        public static DataModel.ExtensionMobilityDynamicDs.extensionmobilitydynamicDataTable get( params SqlParameter[] filters )
        {
            CallAlert.DataModel.ExtensionMobilityDynamicDs ds = new CallAlert.DataModel.ExtensionMobilityDynamicDs();
            SqlDataAdapter ad = Shared.DB.DBTools.getAdapter(Configuration.sqlConnectString, ds.extensionmobilitydynamic.TableName, filters);
            ad.Fill(ds, ds.extensionmobilitydynamic.TableName);
            return ds.extensionmobilitydynamic;
        }

        public static void deleteAll()
        {
            DBTools.executeNonQuery(Configuration.sqlConnectString, " truncate table extensionmobilitydynamic ");
        }

        private static String toParameters(String pkidList, List<SqlParameter> parameters)
        {
            foreach (String pkid in (pkidList ?? "").Split(','))
            {
                if (pkid.Trim(' ', '\'') != "")
                    parameters.Add(new SqlParameter("@pkid" + parameters.Count, pkid.Trim(' ', '\'')));
            }
            return parameters.Count > 0 ? String.Join(", ", parameters.Select(p => p.ParameterName)) : "select null where 1 = 0";
        }

        /// <summary>
        /// Keeps only the listed pkids and deletes every other row, which is how rows no longer in
        /// the source are pruned. An empty list gives an empty set, so every row is deleted.
        /// </summary>
        public static void deleteOther(String pkidList)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            String names = toParameters(pkidList, parameters);
            DBTools.executeNonQuery(Configuration.sqlConnectString, String.Format(" delete from extensionmobilitydynamic where pkid not in ( {0} )", names), parameters.ToArray());
        }

        /// <summary>
        /// A null or empty list matches the empty subquery, so nothing is deleted.
        /// </summary>
        public static void delete(String pkidList)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            String names = toParameters(pkidList, parameters);
            DBTools.executeNonQuery(Configuration.sqlConnectString, String.Format(" delete from extensionmobilitydynamic where pkid in ( {0} )", names), parameters.ToArray());
        }

        /// <summary>
        /// The insert has no column list, so values bind by position and must follow the table's
        /// column order: pkid, fkdevice, fkdevice_currentloginprofile, logintime.
        /// </summary>
        public static void insert(Guid pkid, Guid fkdevice, Guid fkdevice_currentloginprofile, int logintime)
        {
		    DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into extensionmobilitydynamic values ( @pkid, @fkdevice, @fkdevice_currentloginprofile, @logintime )",
                    new SqlParameter("@pkid", pkid),
                    new SqlParameter("@fkdevice", fkdevice),
                    new SqlParameter("@fkdevice_currentloginprofile", fkdevice_currentloginprofile),
                    new SqlParameter("@logintime", logintime));
        }

        public static int update(Guid pkid, Guid fkdevice, Guid fkdevice_currentloginprofile, int logintime)
        {
            return DBTools.executeScalar(Configuration.sqlConnectString, 
                        "update extensionmobilitydynamic " + 
                        "set fkDevice=@fkDevice, fkdevice_currentloginprofile=@fkdevice_currentloginprofile, logintime=@logintime " +
                        "where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
                    new SqlParameter("@pkid", pkid),
                    new SqlParameter("@fkdevice", fkdevice),
                    new SqlParameter("@fkdevice_currentloginprofile", fkdevice_currentloginprofile),
                    new SqlParameter("@logintime", logintime));
        }
    }
}
