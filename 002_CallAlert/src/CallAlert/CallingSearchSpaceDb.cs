/*
 * Keeps the local CallingSearchSpace table in SQL Server: get reads rows through a filtered
 * adapter, and delete, insert and update each run one parameterised statement over
 * Configuration.sqlConnectString.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Shared.DB;

namespace CallAlert
{
    /// <summary>
    /// Local copy of calling search spaces, synced as the route partitions are.
    /// </summary>
    public class CallingSearchSpaceDb
    {
        public static DataModel.CallingSearchSpaceDs.CallingSearchSpaceDataTable get( params SqlParameter[] filters )
        {
            CallAlert.DataModel.CallingSearchSpaceDs ds = new CallAlert.DataModel.CallingSearchSpaceDs();
            SqlDataAdapter ad = Shared.DB.DBTools.getAdapter(Configuration.sqlConnectString, ds.CallingSearchSpace.TableName, filters);
            // Fill opens and closes the adapter's connection itself; a filter such as @name
            // becomes where 1=1 and [name] = @name.
            ad.Fill(ds, ds.CallingSearchSpace.TableName);
            return ds.CallingSearchSpace;
        }

        /// <summary>
        /// Deletes the listed spaces: a comma-separated list of quoted pkids.
        /// </summary>
        public static void delete(String pkidList)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // "'a', 'b'" gives @pkid0 = a and @pkid1 = b, so the statement reads pkid in ( @pkid0,
            // @pkid1 ).
            foreach (String pkid in pkidList.Split(','))
            {
                parameters.Add(new SqlParameter("@pkid" + parameters.Count, pkid.Trim(' ', '\'')));
            }
            DBTools.executeNonQuery(Configuration.sqlConnectString, String.Format(" delete from CallingSearchSpace where pkid in ( {0} )", String.Join(", ", parameters.Select(p => p.ParameterName))), parameters.ToArray());
        }

        public static void insert(Guid pkid, String name, String description)
        {
            // There is no column list, so the values must follow the table's column order: pkid,
            // name, description.
            DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into CallingSearchSpace values ( @pkid, @name, @description )",
                    new SqlParameter("@pkid", pkid),
                    new SqlParameter("@name", name),
                    new SqlParameter("@description", description));
        }

        public static int update(Guid pkid, String name, String description)
        {
            // Returns @@rowcount, which is 0 when no row has the pkid, so a caller can insert
            // instead.
            return DBTools.executeScalar(Configuration.sqlConnectString,
                        "update CallingSearchSpace " +
                        "set name=@name, description=@description " +
                        "where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
                    new SqlParameter("@pkid", pkid),
                    new SqlParameter("@name", name),
                    new SqlParameter("@description", description));
        }
    }
}
