/*
 * Reads and writes rows of the Actions table through the typed ActionsDs dataset, using the shared
 * connection string from Configuration. Deletion is soft: delete clears isActive, and getAll
 * returns only active rows ordered by actionLabel, yet getById still finds a deactivated row.
 */
using System.Data.SqlClient;
using Shared.DB;
using Shared.Logging;
using NUnit.Framework;
using CallAlert;
using CallAlert.DataModel;

namespace CallAlert {
 public class ActionsDb {

    public static ActionsDs.ActionsDataTable getAll(){
      ActionsDs actions = new ActionsDs();
      SqlDataAdapter adapter = new SqlDataAdapter("select * from Actions where isActive = 1 order by actionLabel ", Configuration.sqlConnectionString);
      adapter.Fill(actions, actions.Actions.TableName);      
      return actions.Actions;
    }

    public static ActionsDs.ActionsRow getById(int action_id){
      ActionsDs actions = new ActionsDs();
      SqlDataAdapter adapter = new SqlDataAdapter("select * from Actions where action_id = @action_id", Configuration.sqlConnectionString);
      adapter.SelectCommand.Parameters.Add ( "@action_id", action_id );
      adapter.Fill(actions, actions.Actions.TableName);      
      // An id with no matching row leaves the table empty, so this indexer throws instead of
      // returning null.
      return actions.Actions[0];
    }

    public static int insert(ActionsDs.ActionsRow action){
      
      return DBTools.executeScalar(Configuration.sqlConnectionString, DbScripts.getInsertSql(action.Table), DbScripts.getSqlParameters(action));
    }

    public static void update(ActionsDs.ActionsRow action){
      int count = DBTools.executeScalar(Configuration.sqlConnectionString, DbScripts.getUpdateSql(action.Table), DbScripts.getSqlParameters(action));
      // Fails through the NUnit assertion unless the scalar returned by the generated update
      // script is exactly 1.
      Assertion.AssertEquals(1, count);
    }

    public static void delete(int action_id){
      // An id of -1 returns at once without any database call.
      if (action_id == -1) return;
      
      int count = DBTools.executeScalar(Configuration.sqlConnectionString, "update Actions set isActive=0 where action_id = @action_id; select @@ROWCOUNT;",
        new SqlParameter("@action_id", action_id)
        );
      Assertion.AssertEquals(1, count);
    }

  }
} 
