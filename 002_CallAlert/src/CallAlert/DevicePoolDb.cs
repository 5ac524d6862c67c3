/*
 * Reads and writes rows of the DevicePool table on the connection string from Configuration. Each
 * read method fills a new DevicePoolDs and returns its DevicePool table. Delete methods pass a
 * comma-separated pkid list through guidParameters, which turns it into numbered GUID parameters
 * for an IN or NOT IN clause. Methods share no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;

using Shared.DB;
using CallAlert.DataModel;

namespace CallAlert
{
    public class DevicePoolDb
   {
     public static DevicePoolDs.DevicePoolDataTable getDevicePools( params SqlParameter[] filters ) 
     {
          var ds = new DevicePoolDs();
		  var adap = DBTools.getAdapter( Configuration.sqlConnectString , ds.DevicePool.TableName , filters );
          adap.Fill( ds , ds.DevicePool.TableName );
	      return ds.DevicePool;
     }
	 
     public static DevicePoolDs.DevicePoolDataTable getGroupDevicePools( int groupID ) 
     {
          var ds = new DevicePoolDs();
		  // Joins devices in the group to their pools. DISTINCT collapses a pool reached through
		  // several of the group's devices into one row. The int groupID is concatenated directly
		  // into the SQL.
		  var adap = new SqlDataAdapter( " select distinct DevicePool.*  from DeviceV  inner join GroupDeviceMap on GroupDeviceMap.deviceFk = DeviceV.pkid  inner join DevicePool on DeviceV.fkdevicepool = DevicePool.pkid  where groupFk = " + groupID.ToString() , Configuration.sqlConnectString );
          adap.Fill( ds , ds.DevicePool.TableName );
	      return ds.DevicePool;
     }
	 

     public static DevicePoolDs.DevicePoolDataTable get( params SqlParameter[] filters ) 
     {
          var ds = new DevicePoolDs();
		  var adap = DBTools.getAdapter( Configuration.sqlConnectString , ds.DevicePool.TableName , filters );
          adap.Fill( ds , ds.DevicePool.TableName );
	      return ds.DevicePool;
     }
	 
	 public static void deleteAll() 
     {
		  // TRUNCATE removes every row without a WHERE clause.
		  DBTools.executeNonQuery( Configuration.sqlConnectString , " truncate table DevicePool " 
		      );
     }
     /// <summary>
     /// Removes every pool whose pkid is absent from the list, leaving only the listed pools.
     /// </summary>
     public static void deleteOther( string pkidList ) 
     {
		  SqlParameter[] parameters;
		  string names = guidParameters( pkidList , out parameters );
		  DBTools.executeNonQuery( Configuration.sqlConnectString , 
		                          string.Format( " delete from DevicePool where pkid not in ( {0} )" , names ) 
		      , parameters );
     }
     public static void delete( string pkidList ) 
     {
		  SqlParameter[] parameters;
		  string names = guidParameters( pkidList , out parameters );
		  DBTools.executeNonQuery( Configuration.sqlConnectString , 
		                          string.Format( " delete from DevicePool where pkid in ( {0} )" , names ) 
		      , parameters );
     }
	 
	 private static string guidParameters( string pkidList , out SqlParameter[] parameters )
	 {
		  var names = new List<string>();
		  var list = new List<SqlParameter>();
		  foreach ( string item in ( pkidList ?? string.Empty ).Split( ',' ) )
		  {
			   // Trims whitespace and single quotes, so entries that were quoted as SQL literals
			   // still parse as GUIDs.
			   string text = item.Trim().Trim( '\'' ).Trim();
			   if ( text.Length == 0 )
				    continue;
			   Guid pkid;
			   if ( !Guid.TryParse( text , out pkid ) )
				    throw new ArgumentException( "Invalid pkid: " + text , "pkidList" );
			   string name = "@pkid" + list.Count.ToString();
			   names.Add( name );
			   list.Add( new SqlParameter( name , pkid ) );
		  }
		  parameters = list.ToArray();
		  return string.Join( ", " , names );
	 }
	 
	 public static void insert( Guid pkid , string name , Guid fkRegion )
     {
		  // Values are positional, so the table's column order must be pkid, name, fkRegion.
		  DBTools.executeNonQuery( Configuration.sqlConnectString , "insert into DevicePool values ( @pkid, @name, @fkRegion )" 
	   	  ,new SqlParameter( "@pkid" , pkid ) 
		  ,new SqlParameter( "@name" , name ) 
		  ,new SqlParameter( "@fkRegion" , fkRegion ) 
		  );
     }
     public static int update( Guid pkid , string name , Guid fkRegion )
     {
		return DBTools.executeScalar( Configuration.sqlConnectString , 
		                                              "update  DevicePool set name=@name, fkRegion=@fkRegion where pkid=@pkid; " +
													   "select cast(@@rowcount as int) updateCount" 
	   	  ,new SqlParameter( "@pkid" , pkid ) 
		  ,new SqlParameter( "@name" , name ) 
		  ,new SqlParameter( "@fkRegion" , fkRegion ) 
		  );
     }
   }
}
