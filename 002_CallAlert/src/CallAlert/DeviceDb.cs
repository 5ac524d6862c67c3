/*
 * Maintains the Device table with filtered reads into the typed DeviceDs dataset, inserts and
 * updates from loose field values, bulk deletes by lists of pkid text, and an update of the IP
 * address column keyed by name. Reads go through DBTools.getAdapter and writes go through
 * executeNonQuery or executeScalar, all on Configuration.sqlConnectString. An empty calling search
 * space Guid is stored as a database null by choosing a separate SQL text, while the other Guid
 * keys are written as given. The update methods return the row count selected after the statement,
 * so 0 means no row matched.
 */
using System;
using System.Data.SqlClient;
using Shared.DB;
using Shared.Logging;
using CallAlert;
using CallAlert.DataModel;

namespace CallAlert {
 public class DeviceDb {

    public static DeviceDs.DeviceDataTable get(params SqlParameter[] filters){
      DeviceDs device = new DeviceDs();
      
      SqlDataAdapter adapter = DBTools.getAdapter(Configuration.sqlConnectString, device.Device.TableName, filters);
      adapter.Fill(device, device.Device.TableName);
      
      return device.Device;
    }
    
    public static DeviceDs.DeviceRow getGuidByName(string name){
      DeviceDs device = new DeviceDs();
      
      SqlParameter param = new SqlParameter("@name", name); 
      
      SqlDataAdapter adapter = DBTools.getAdapter(Configuration.sqlConnectString, device.Device.TableName, param);
      adapter.Fill(device, device.Device.TableName);
      
      return device.Device[0];
    }
    
    
    public static void deleteAll() {
      DBTools.executeNonQuery(Configuration.sqlConnectString, " truncate table Device ");
    }

    /// <summary>
    /// Keeps only the listed devices: every row whose pkid is not in the list is removed. The list
    /// is SQL text, such as two quoted Guids separated by a comma, pasted inside the parentheses
    /// after checkPkidList has vetted it.
    /// </summary>
    public static void deleteOther(string pkidList) {
      DBTools.executeNonQuery(Configuration.sqlConnectString, string.Format(" delete from Device where pkid not in ( {0} )", checkPkidList(pkidList)));
    }
    
    public static void delete(string pkidList){
      DBTools.executeNonQuery(Configuration.sqlConnectString, string.Format(" delete from Device where pkid in ( {0} )", checkPkidList(pkidList)));
    }

    /// <summary>
    /// Lets through only hex digits, dashes, commas, single quotes, braces and whitespace, so
    /// quoted Guid literals pass while a semicolon or a letter past f throws ArgumentException.
    /// Because the text is formatted into the statement rather than bound as a parameter, this
    /// check is all that limits what reaches the SQL. A null list passes the loop as empty and is
    /// returned as null.
    /// </summary>
    private static string checkPkidList(string pkidList) {
      foreach (char c in pkidList ?? "") {
        if (!(Uri.IsHexDigit(c) || c == '-' || c == ',' || c == '\'' || c == '{' || c == '}' || char.IsWhiteSpace(c)))
          throw new ArgumentException("Invalid pkid list", "pkidList");
      }
      return pkidList;
    }

    [Tracing(IgnoreFirstNParams=10)]
    public static void insert(Guid pkid, 
      string name,
      string description,
      int tkModel,
      Guid/*{~dt:[DevicePool.pkid]}*/ fkDevicePool,
      Guid/*{~dt:[CallingSearchSpace.pkid]}*/ fkCallingSearchSpace, 
      int tkclass,
      int ctiID,
      Guid/*{~dt:[Location.pkid]}*/ fkLocation, 
      Guid/*{~dt:[Profile.pkid]}*/ ikDevice_DefaultProfile
      ){
        // Guid.Empty stands for no calling search space: this branch writes null in the sixth
        // column and omits the @fkCallingSearchSpace parameter.
        if (fkCallingSearchSpace == Guid.Empty) {
          // The values list is positional, so it must follow the Device column order exactly. The
          // fixed null, 'UNKNOWN' and 0 entries fill columns this method does not take, and
          // dbo.getPhoneType derives one column from the device name.
          DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into Device " +
            "values ( @pkid, @name, @description, @tkModel, @fkDevicePool, null, " +
            "@fkLocation, null, null, null, null, @tkclass, 'UNKNOWN', 0, dbo.getPhoneType(@name), 0, @ctiID, @ikDevice_DefaultProfile )",
            new SqlParameter("@pkid", pkid), 
            new SqlParameter("@name", name), 
            new SqlParameter("@description", description), 
            new SqlParameter("@tkModel", tkModel), 
            new SqlParameter("@fkDevicePool", fkDevicePool), 
            new SqlParameter("@tkclass", tkclass),
            new SqlParameter("@fkLocation", fkLocation),
            new SqlParameter("@ikDevice_DefaultProfile", ikDevice_DefaultProfile),
            new SqlParameter("@ctiID", ctiID)
            );
          return;
        }
        
        DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into Device " +
          "values ( @pkid, @name, @description, @tkModel, @fkDevicePool, @fkCallingSearchSpace, " +
            "@fkLocation, null, null, null, null, @tkclass, 'UNKNOWN', 0, dbo.getPhoneType(@name), 0, @ctiID, @ikDevice_DefaultProfile )",
            new SqlParameter("@pkid", pkid), 
            new SqlParameter("@name", name), 
            new SqlParameter("@description", description), 
            new SqlParameter("@tkModel", tkModel), 
            new SqlParameter("@fkDevicePool", fkDevicePool), 
            new SqlParameter("@fkCallingSearchSpace", fkCallingSearchSpace), 
            new SqlParameter("@tkclass", tkclass),
            new SqlParameter("@fkLocation", fkLocation),
            new SqlParameter("@ikDevice_DefaultProfile", ikDevice_DefaultProfile),
            new SqlParameter("@ctiID", ctiID)
            );
    }
    
    [Tracing(IgnoreFirstNParams=10)]
    public static int update(Guid pkid, 
      string name,
      string description,
      int tkModel,
      Guid/*{~dt:[DevicePool.pkid]}*/ fkDevicePool,
      Guid/*{~dt:[CallingSearchSpace.pkid]}*/ fkCallingSearchSpace, 
      int tkclass,
      int ctiID,
      Guid/*{~dt:[Location.pkid]}*/ fkLocation, 
      Guid/*{~dt:[Profile.pkid]}*/ ikDevice_DefaultProfile
      ){
      // Same Guid.Empty rule as insert: the calling search space is set to null instead of being
      // bound.
      if (fkCallingSearchSpace == Guid.Empty) {
          // The trailing select returns @@rowcount cast to int, which is the number of rows whose
          // pkid matched, or 0 when none did.
          return DBTools.executeScalar(Configuration.sqlConnectString, 
            "update Device set " + 
              "name=@name, " + 
              "description=@description, " + 
              "tkModel=@tkModel, " + 
              "fkDevicePool=@fkDevicePool, " + 
              "fkCallingSearchSpace=null, " + 
              "tkclass=@tkclass, " + 
              "ctiID=@ctiID, " + 
              "fkLocation=@fkLocation, " + 
              "ikDevice_DefaultProfile=@ikDevice_DefaultProfile where pkid=@pkid; select cast(@@rowcount as int) updateCount  ",
            new SqlParameter("@pkid", pkid), 
            new SqlParameter("@name", name), 
            new SqlParameter("@description", description), 
            new SqlParameter("@tkModel", tkModel), 
            new SqlParameter("@fkDevicePool", fkDevicePool), 
            new SqlParameter("@tkclass", tkclass),
            new SqlParameter("@fkLocation", fkLocation),
            new SqlParameter("@ikDevice_DefaultProfile", ikDevice_DefaultProfile),
            new SqlParameter("@ctiID", ctiID)
            );
        }
        
        return DBTools.executeScalar(Configuration.sqlConnectString, 
            "update Device set " + 
              "name=@name, " + 
              "description=@description, " + 
              "tkModel=@tkModel, " + 
              "fkDevicePool=@fkDevicePool, " + 
              "fkCallingSearchSpace=@fkCallingSearchSpace, " + 
              "tkclass=@tkclass, " + 
              "ctiID=@ctiID, " + 
              "fkLocation=@fkLocation, " + 
              "ikDevice_DefaultProfile=@ikDevice_DefaultProfile where pkid=@pkid; select cast(@@rowcount as int) updateCount  ",
            new SqlParameter("@pkid", pkid), 
            new SqlParameter("@name", name), 
            new SqlParameter("@description", description), 
            new SqlParameter("@tkModel", tkModel), 
            new SqlParameter("@fkDevicePool", fkDevicePool), 
            new SqlParameter("@fkCallingSearchSpace", fkCallingSearchSpace), 
            new SqlParameter("@tkclass", tkclass),
            new SqlParameter("@fkLocation", fkLocation),
            new SqlParameter("@ikDevice_DefaultProfile", ikDevice_DefaultProfile),
            new SqlParameter("@ctiID", ctiID)
            );
    }
    
    [Tracing(IgnoreFirstNParams=2)]
    public static int updateDeviceIP(string name, string ip) {
      // Matches on name, not pkid, so the returned count is the number of devices sharing that
      // name, or 0 when none do.
      return DBTools.executeScalar(Configuration.sqlConnectString, 
            " update Device set ipAddress_=@ip where name=@name; select cast(@@rowcount as int) updateCount  ",
            new SqlParameter("@name", name), 
            new SqlParameter("@ip", ip)
            );
    }
  }
}
