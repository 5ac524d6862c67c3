/*
 * Maintains the NumPlan table the same way the device access code does: filtered reads into the
 * typed NumPlanDs dataset, inserts and updates with and without a lineID, and bulk deletes by
 * vetted pkid lists. An empty route partition Guid is written as null by picking a separate SQL
 * text. It also reads ring settings through the getRingSetting and getRingSettings stored
 * procedures and checks a device against Configuration.ringSettingTrigger.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Shared.DB;
using Shared.Logging;
using CallAlert;
using CallAlert.DataModel;

namespace CallAlert {
  /// <summary>
  /// Summary description for NumPlan.
  /// </summary>
  public class NumPlanDb {

    public static NumPlanDs.NumPlanDataTable get(params SqlParameter[] filters){
      NumPlanDs ds = new NumPlanDs();
      
      SqlDataAdapter adapter = DBTools.getAdapter(Configuration.sqlConnectString, ds.NumPlan.TableName, filters);
      adapter.Fill(ds, ds.NumPlan.TableName);
      
      return ds.NumPlan;
    }

    
    public static void deleteAll() {
      DBTools.executeNonQuery(Configuration.sqlConnectString, " truncate table NumPlan ");
    }

    /// <summary>
    /// Deletes every row whose pkid is not in the list, keeping only the listed ones; the list is
    /// pasted into the statement after checkPkidList vets it.
    /// </summary>
    public static void deleteOther(string pkidList) {
      DBTools.executeNonQuery(Configuration.sqlConnectString, string.Format(" delete from NumPlan where pkid not in ( {0} )", checkPkidList(pkidList)));
    }
    
    public static void delete(string pkidList){
      DBTools.executeNonQuery(Configuration.sqlConnectString, string.Format(" delete from NumPlan where pkid in ( {0} )", checkPkidList(pkidList)));
    }

    /// <summary>
    /// Same character filter as for devices: hex digits, dashes, commas, single quotes, braces and
    /// whitespace pass, and anything else throws ArgumentException. A null list comes back as null.
    /// </summary>
    private static string checkPkidList(string pkidList) {
      foreach (char c in pkidList ?? "") {
        if (!(Uri.IsHexDigit(c) || c == '-' || c == ',' || c == '\'' || c == '{' || c == '}' || char.IsWhiteSpace(c)))
          throw new ArgumentException("Invalid pkid list", "pkidList");
      }
      return pkidList;
    }

    [Tracing(IgnoreFirstNParams=4)]
    public static void insert(Guid pkid, Guid/*{~dt:[RoutePartition.pkid]}*/ fkRoutePartition, string dNOrPattern, string description){
      // Guid.Empty means no route partition, stored as null. The parameters are added in a
      // different order from the SQL, which is harmless because SqlClient binds them by name.
      if (fkRoutePartition == Guid.Empty) {
        // This overload names its four columns; the lineID overload fills all five by
        // position, with lineID before description.
        DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into NumPlan (pkid, fkRoutePartition, dNOrPattern, description) values ( @pkid, null, @dNOrPattern, @description)",
          new SqlParameter("@pkid", pkid), 
          new SqlParameter("@description", description),
          new SqlParameter("@dNOrPattern", dNOrPattern)
          );  
        return;
      }
      
      DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into NumPlan (pkid, fkRoutePartition, dNOrPattern, description) values ( @pkid, @fkRoutePartition, @dNOrPattern, @description )",
        new SqlParameter("@pkid", pkid), 
        new SqlParameter("@fkRoutePartition", fkRoutePartition), 
        new SqlParameter("@description", description),
        new SqlParameter("@dNOrPattern", dNOrPattern)
        );  
    }

    [Tracing(IgnoreFirstNParams=5)]
    public static void insert(Guid pkid, Guid/*{~dt:[RoutePartition.pkid]}*/ fkRoutePartition, string dNOrPattern, int lineID, string description){
      if (fkRoutePartition == Guid.Empty) {
        // Adding a column to NumPlan would make this column-less insert fail, while the
        // four-argument overload would keep working.
        DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into NumPlan values ( @pkid, null, @dNOrPattern, @lineID, @description )",
          new SqlParameter("@pkid", pkid), 
          new SqlParameter("@lineID", lineID), 
          new SqlParameter("@description", description),
          new SqlParameter("@dNOrPattern", dNOrPattern)
          );  
        return;
      }
      
      DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into NumPlan values ( @pkid, @fkRoutePartition, @dNOrPattern, @lineID, @description )",
        new SqlParameter("@pkid", pkid), 
        new SqlParameter("@fkRoutePartition", fkRoutePartition), 
        new SqlParameter("@lineID", lineID), 
        new SqlParameter("@description", description),
        new SqlParameter("@dNOrPattern", dNOrPattern)
        );  
    }

    [Tracing(IgnoreFirstNParams=4)]
    public static int update(Guid pkid, Guid/*{~dt:[RoutePartition.pkid]}*/ fkRoutePartition, string dNOrPattern, string description){
      // This overload leaves lineID as it is; only the five-argument one writes it. Guid.Empty
      // again turns into fkRoutePartition=null.
      if (fkRoutePartition == Guid.Empty) {
        // Returns @@rowcount, the number of rows with this pkid, or 0 when none match.
        return DBTools.executeScalar(Configuration.sqlConnectString, "update NumPlan set fkRoutePartition=null, dNOrPattern=@dNOrPattern, "
          + "description=@description where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
          new SqlParameter("@pkid", pkid), 
          new SqlParameter("@description", description),
          new SqlParameter("@dNOrPattern", dNOrPattern)
          );
      }
      
      return DBTools.executeScalar(Configuration.sqlConnectString, "update NumPlan set fkRoutePartition=@fkRoutePartition, dNOrPattern=@dNOrPattern, "
        + "description=@description where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
        new SqlParameter("@pkid", pkid), 
        new SqlParameter("@fkRoutePartition", fkRoutePartition), 
        new SqlParameter("@description", description),
        new SqlParameter("@dNOrPattern", dNOrPattern)
        );
    }

    [Tracing(IgnoreFirstNParams=5)]
    public static int update(Guid pkid, Guid/*{~dt:[RoutePartition.pkid]}*/ fkRoutePartition, string dNOrPattern, int lineID, string description){
      if (fkRoutePartition == Guid.Empty) {
        return DBTools.executeScalar(Configuration.sqlConnectString, "update NumPlan set fkRoutePartition=null, dNOrPattern=@dNOrPattern, lineID=@lineID, "
          + "description=@description where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
          new SqlParameter("@pkid", pkid), 
          new SqlParameter("@lineID", lineID), 
          new SqlParameter("@description", description),
          new SqlParameter("@dNOrPattern", dNOrPattern)
          );
      }
      
      return DBTools.executeScalar(Configuration.sqlConnectString, "update NumPlan set fkRoutePartition=@fkRoutePartition, dNOrPattern=@dNOrPattern, lineID=@lineID, "
        + "description=@description where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
        new SqlParameter("@pkid", pkid), 
        new SqlParameter("@fkRoutePartition", fkRoutePartition), 
        new SqlParameter("@lineID", lineID), 
        new SqlParameter("@description", description),
        new SqlParameter("@dNOrPattern", dNOrPattern)
        );
    }

    [Tracing(IgnoreFirstNParams=1)]
    public static NumPlanDs.NumPlanDataTable getNumPlans(string additionalCondition, params SqlParameter[] filters){
      NumPlanDs ds = new NumPlanDs();
      
      SqlDataAdapter adapter = DBTools.getAdapter(Configuration.sqlConnectString, ds.NumPlan.TableName, additionalCondition, filters);
      adapter.Fill(ds, ds.NumPlan.TableName);
      
      return ds.NumPlan;
    }

    [Tracing(IgnoreFirstNParams=2)]
    public static NumPlanDs.NumPlanRow getNumPlan(string dNOrPattern, string fkRoutePartition){
      NumPlanDs.NumPlanDataTable numPlans;
      // An empty string selects plans with no route partition, so getNumPlan("2001", "") adds "
      // fkRoutePartition is null ". Any other text, null included, is sent as an @fkRoutePartition
      // filter.
      if (fkRoutePartition == "" ) {
        numPlans = getNumPlans( " fkRoutePartition is null ", new SqlParameter("@dNOrPattern", dNOrPattern) );  
      } else {
        numPlans = getNumPlans( null, 
          new SqlParameter("@dNOrPattern", dNOrPattern), 
          new SqlParameter("@fkRoutePartition", fkRoutePartition)
          );  
      }
      // No match returns null instead of throwing, and with several matches only the first row
      // comes back.
      if (numPlans.Count == 0) return null;
      
      return numPlans[0];
    }

    public static int getRingerSetting(Guid device_pkid) {
      int ringerSetting = 0;
      System.Data.DataTable table = Shared.DB.DBTools.getDataTable(Configuration.sqlConnectString,
        "execute getRingSetting @device_pkid",
        new System.Data.SqlClient.SqlParameter("@device_pkid", device_pkid)
      );

      // Every row overwrites the result, so the last row wins: rows with 1 then 3 give 3, and no
      // rows leave the default 0.
      foreach ( System.Data.DataRow row in table.Rows ) {
        ringerSetting = System.Convert.ToInt32 ( row["tkRingSetting"] );
      }

      return ringerSetting;
    }


    public static System.Data.DataTable getRingerSettings(int groupId) {
      return Shared.DB.DBTools.getDataTable(Configuration.sqlConnectString,
        "execute getRingSettings @groupId",
        new System.Data.SqlClient.SqlParameter("@groupId", groupId)
      );
    }

    /// <summary>
    /// Returns true as soon as any row for this device has a tkRingSetting equal to
    /// Configuration.ringSettingTrigger as an int, for example trigger 2 and a row (device, 2).
    /// Rows of other devices are ignored.
    /// </summary>
    public static bool matchRingSetting(System.Data.DataTable ringerSettings, Guid deviceFk) {
      foreach ( System.Data.DataRow row in ringerSettings.Rows ) {
        // Compares text forms, the Guid's ToString against the column value's ToString, so both
        // must print the same way, with the same case and dashes.
        if ( row["deviceFk"].ToString() == deviceFk.ToString() ) {
          if ( Convert.ToInt32(row["tkRingSetting"]) == Convert.ToInt32( Configuration.ringSettingTrigger ) ) return true;
        }
      }
      return false;
    }
  }

}
