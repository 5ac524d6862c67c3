using Shared.Net;
using Shared.Text;
using System;
using System.Collections;
using System.Data.SqlClient;

namespace AVVID.CallManager
{
	/// <summary>
	/// CallManagerInfo provides information about a CallManager including:
	///   its version
	///   its ID
	///   the information about the IP phones
	/// </summary>
	public class CallManagerInfo
	{
		/// <summary>
		/// Reads the installed component version and returns the three characters starting at index
		/// 3, so the stored string must be at least 6 characters long or Substring throws.
		/// </summary>
		public static string getCallManagerVersion( string cmServerAddress, string cmSqlDBName )
		{
			// Connects to master rather than the named database, so the query must qualify the
			// table with the quoted database name.
			string dbConnectionString = Shared.DB.DBTools.getSSPIConnectionString( cmServerAddress, "master" );

			string callManagerVersion = Shared.DB.DBTools.executeScalarAsString( dbConnectionString,
				" select installationComponent from " + quoteDBName( cmSqlDBName ) + ".dbo.ComponentVersion " +
				" where softwareComponent='Cisco CallManager Administration' ", new SqlParameter[] {} );

			return callManagerVersion.Substring( 3, 3 );
		}

		/// <summary>
		/// Returns every pkid in the CallManager table as a string, or an empty array when the
		/// table has no rows.
		/// </summary>
		public static string[] getCallManagerIDs( string cmServerAddress, string cmSqlDBName )
		{
			ArrayList callManagerIDList = new ArrayList();

			string dbConnectionString = Shared.DB.DBTools.getSSPIConnectionString( cmServerAddress, "master" );

			// The database name cannot be passed as a SqlParameter, so it is bracket-quoted into
			// the SQL text instead.
			string sql = string.Format(" select pkid from {0}.dbo.CallManager ", quoteDBName( cmSqlDBName ) );

			System.Data.DataTable callManagerIDTable = Shared.DB.DBTools.getDataTable( dbConnectionString, sql, new SqlParameter[] {} );

			for( int ii=0; ii < callManagerIDTable.Rows.Count; ii++ )
			{
				callManagerIDList.Add( callManagerIDTable.Rows[ii]["pkid"].ToString() );
			}

			return (string[])callManagerIDList.ToArray( typeof( string ) );
		}

		/// <summary>
		/// getDevicesInfo hits the CallManager's getallips URL. The information is a list of entries
		/// in the form:
		///    name,ipAddress~
		/// ending with a stray ~.
		/// 
		/// deviceNameSuffixLen is 0..3. If 0, the URL is hit once with an empty suffix. Otherwise the
		/// URL is hit once for every hex suffix of that length. If 2, the suffixes are 00 to FF.
		/// 
		/// If the CCM server returns an error for a suffix, the devices of that request are simply
		/// excluded from the list.
		/// </summary>
		public static DeviceInfo[] getDevicesInfo( string callManagerIP, string callManagerAdminUser, string callManagerAdminPassword, TimeSpan httpWaitTime, int retryNumber, int deviceNameSuffixLen )
		{
			// The suffix count grows as 16 to this power, so 3 already means 4096 HTTP requests.
			if( deviceNameSuffixLen < 0 || deviceNameSuffixLen > 3 )
			{
				throw new Exception( "Invalid deviceNameSuffixLen. Must be between 0 and 3" );
			}

            ArrayList deviceInfoList = new ArrayList();

			// With length 0 the bound is 16^0 = 1, so the page is requested once with an empty
			// suffix.
			for( int ii=0; ii < Math.Pow( 16, deviceNameSuffixLen ); ii++ )
			{
				try
				{
					string hexStr = "";

					if( deviceNameSuffixLen > 0 )
					{
						// Pads with leading zeros to the suffix length, e.g. ii=10 with length 2
						// gives "0A".
						hexStr = ii.ToString( "X"+deviceNameSuffixLen.ToString() );
					}

					// will return a string with a bunch of devices. Ending with a stray ~
                    string phoneInfoString = getPhoneInfoString(callManagerIP, 
                                                                callManagerAdminUser, 
                                                                callManagerAdminPassword, 
                                                                httpWaitTime, 
                                                                retryNumber, 
                                                                hexStr );

					string[] phoneInfoSplit = TextUtils.split( phoneInfoString, "~" );

					// The response ends with "~", so the last split element is empty and is
					// skipped.
					for( int jj=0; jj < phoneInfoSplit.Length - 1; jj++ ) // -1 to skip extra ~
					{
						string[] nameIP = TextUtils.split( phoneInfoSplit[jj], "," );

                        // An entry without a comma makes nameIP[1] throw, which drops all devices
                        // from this suffix's response.
                        deviceInfoList.Add(new DeviceInfo(nameIP[0], nameIP[1]));
					}
				} 
				catch( Exception )
				{
				}
			}

			return (DeviceInfo[])deviceInfoList.ToArray( typeof(DeviceInfo) );
		}
		
		private static string getPhoneInfoString( string callManagerIP, 
                                                  string callManagerAdminUser, 
                                                  string callManagerAdminPassword, 
                                                  TimeSpan httpWaitTime, 
                                                  int retryNumber, 
                                                  string deviceNameSuffix )
		{
			// A new GUID on each request keeps caches between here and the server from returning
			// an earlier response.
			string url = string.Format("https://{0}/CCMUser/getallips.asp?deviceNameSuffix={1}&DontCache={2}", 
				callManagerIP, deviceNameSuffix, Guid.NewGuid().ToString() );

            string str = Http.httpGet(url, callManagerAdminUser, callManagerAdminPassword, httpWaitTime, retryNumber);

			// a missing page comes back as a 404 page rather than an error
			if( str.IndexOf("HTTP 404 - File not found") != -1 )
			{
				throw new Exception( string.Format("Error accessing {0}", url ) );
			}

			return str;
		}

		/// <summary>
		/// Doubles any closing bracket so the name stays inside the brackets, e.g. a]b becomes
		/// [a]]b]; null becomes [].
		/// </summary>
		private static string quoteDBName( string dbName )
		{
			return "[" + ( dbName ?? "" ).Replace( "]", "]]" ) + "]";
		}
	}
}
