/*
 * Static helpers over the TriggerActions link table, which pairs trigger ids with action ids. Each
 * call opens its own command on Configuration.sqlConnectionString through DBTools, with the ids
 * sent as SQL parameters. Reads come from a stored procedure or a count, and writes insert or
 * delete link rows.
 */
using System.Data;
using Shared.DB;
using System.Data.SqlClient;

namespace CallAlert
{
    public class TriggerActionsDb
    {
        /// <summary>
        /// The result's shape is whatever the getActionsForTrigger procedure returns.
        /// </summary>
        public static DataTable getByTrigger(int trigger_id)
        {
            return DBTools.getDataTable(Configuration.sqlConnectionString
              , "execute getActionsForTrigger @trigger_id"
              , new SqlParameter("@trigger_id", trigger_id));

        }
        /// <summary>
        /// True when at least one trigger links to the action, for example a count of 2 gives true
        /// and 0 gives false.
        /// </summary>
        public static bool isActionUsed(int action_id)
        {
            int count = DBTools.executeScalar(Configuration.sqlConnectionString
                , " select count(*) from TriggerActions where action_id = @action_id"
                , new SqlParameter("@action_id", action_id));
            if (count > 0)
                return true;
            else
                return false;

        }
        /// <summary>
        /// Deletes every link for the trigger and leaves the actions themselves in place.
        /// </summary>
        public static void removeActionsForTrigger(int trigger_id)
        {
            DBTools.executeNonQuery(Configuration.sqlConnectionString
              , "delete from TriggerActions where trigger_id = @trigger_id"
              , new SqlParameter("@trigger_id", trigger_id));
 
        }

        /// <summary>
        /// Adds a single link row.
        /// </summary>
        public static void addTriggerAction(int trigger_id,int action_id)
        {
            DBTools.executeNonQuery(Configuration.sqlConnectionString
              , "insert into TriggerActions ( trigger_id, action_id ) values( @trigger_id, @action_id )"
              , new SqlParameter("@trigger_id", trigger_id)
              , new SqlParameter("@action_id", action_id));

 
        }
    }
}
