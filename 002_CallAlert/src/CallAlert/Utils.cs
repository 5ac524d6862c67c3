/*
 * Keeps a local SQL copy of the call manager's phone configuration in step with the server, and
 * provides helpers used by the phone-service pages. refreshCMData pulls devices, device pools,
 * locations, calling search spaces, number plans, line maps and route partitions over AXL. It
 * reconciles each set against the rows already stored: new records are inserted, changed ones
 * updated and unseen ones deleted. It then refreshes phone IP addresses. refreshDynamicCMDataCisco
 * reruns only the line-map and extension-mobility parts on a background thread, and it takes the
 * same named mutex as refreshCMData. Several public entry points throttle themselves through
 * timestamps kept in HttpContext application state, while other members check the license file,
 * build phone images and their URLs, and post SOAP requests to an announcement web service.
 */
namespace CallAlert
{
	using ComponentArt.Web.UI;
	using System;
	using System.Data;
	using System.Configuration;
	using System.Linq;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Collections;
	using System.IO;
	using Microsoft.Win32;
	using System.Net.Mail;
	using System.Xml;
	using AVVID.AXLManager;
	using System.Threading;
	using System.Data.SqlClient;
	using AVVID.CallManager;
	using AVVID.CiscoXML;
	using Shared.Net;
	using Shared.IO;
	using WebShared.Controls;
	using Shared.DB;
	using CallAlert.DataModel;
	using AVVID.AXL;
	using Shared.Licensing;
	
	/// <summary>
	/// Utils itself has only static members; any state shared between requests lives in
	/// Configuration, HttpContext application state, the named mutex or the database. The two
	/// nested classes are small SOAP envelope builders.
	/// </summary>
	public class Utils
	{
		/// <summary>
		/// Process-wide static stream shared by every caller; saveImage declares its own local
		/// stream of the same name in its using block, so that method never touches this field.
		/// </summary>
		public static Stream response;

		/// <summary>
		/// Throws on any license problem and returns normally when the license is accepted. With
		/// productInstalled false, only license.check and the major-version test run. A license of
		/// type "Production Requiring Activation" always ends in an exception:
		/// ActivationRequiredException while inside the grace period, and a plain Exception after
		/// it. Callers that want to keep running during the grace period must therefore catch
		/// ActivationRequiredException separately.
		/// </summary>
		public static void checkApplicationLicense(bool productInstalled)
		{
			// The license file is read from the application folder in Configuration.path; a
			// missing or unreadable file surfaces as whatever FileUtils.readFile or
			// readXmlAsLicense throws.
			string licensePath = Path.Combine(Configuration.path, "MeldaLor.license");
			Shared.Licensing.License license = Shared.Licensing.License.readXmlAsLicense(Shared.IO.FileUtils.readFile(licensePath));
			license.check( "CallAlert", true );
			
			// Accepted major versions are: parameter absent, parameter empty, or exactly "1". Any
			// other value, for example "2", stops the check here, before the hardware binding is
			// looked at.
			if( license.xmlParameters["majorApplicationVersion"] != null
				&& license.xmlParameters["majorApplicationVersion"].value != ""
				&& license.xmlParameters["majorApplicationVersion"].value != "1" )
			{
				throw new Exception("Your license does not apply to this application version. Please contact MeldaLor to obtain a new license.");
			}
			
			if( productInstalled )
			{
				// Only "Production" licenses are bound to hardware. They must carry both a
				// macAddress and a callManagerID parameter, or they are rejected outright.
				if( license.xmlParameters["Type"].value == "Production" )
				{
					if( license.xmlParameters["macAddress"] == null
						|| license.xmlParameters["callManagerID"] == null )
					{
						throw new Exception("Your license does not apply to this application version. Please contact MeldaLor to obtain a new license.");
					}
					
					// The binding passes when either the licensed server id equals one of
					// Configuration.callManagerIds or the licensed MAC equals one of
					// Configuration.localMACs. The license is rejected only when both comparisons
					// miss, so a moved server with the same MAC still passes.
					string macAddress = license.xmlParameters["macAddress"].value;
					string serverID = license.xmlParameters["callManagerID"].value;
					bool isMacError = true;
					foreach(string localServerID in Configuration.callManagerIds)
					{
						if(localServerID.ToString() == serverID)
							isMacError = false;
					}
					bool isHostnameError = true;
					foreach(string localmacAddress in Configuration.localMACs)
					{
						if(localmacAddress == macAddress)
							isHostnameError = false;
					}
						
					if( isHostnameError == true && isMacError == true )
					{
						throw new Exception("This production license is not registered for your local environment. Please run License Utility to request another license.");
					}
				}
				int numberOfPhonesLicense;
				// Without a phoneCount parameter, the application default for "CallAlert" is used.
				// int.Parse throws FormatException if either value is not a whole number.
				if( license.xmlParameters["phoneCount"] == null )
				{
					numberOfPhonesLicense = int.Parse(
						Shared.Licensing.ApplicationLicenses.getParameterDefault("CallAlert", "phoneCount"));
				}
				else
				{
					numberOfPhonesLicense = int.Parse(license.xmlParameters["phoneCount"].value);
				}
				
				int numberOfPhonesCurrent = Configuration.numberOfPhones;
				// Equal counts pass: 50 configured devices on a 50-device license is allowed,
				// while 51 throws with both numbers in the message.
				if( numberOfPhonesCurrent > numberOfPhonesLicense )
				{
					throw new Exception("The number of registered devices( "
					                    + numberOfPhonesCurrent + " devices ) exceeds your current license ( "
					                    + numberOfPhonesLicense.ToString()
					                    + " devices ). Please contact MeldaLor to obtain a new license.");
				}
				
				DateTime installationDate;
				int daysRemaining;
				if( license.xmlParameters["Type"].value == "Production Requiring Activation" )
				{
					installationDate = DateTime.Parse(license.xmlParameters["date"].value);
					// The grace period is 90 whole days from the license date, because
					// TimeSpan.Days truncates. A date 30 days back gives 60 and the
					// activation-required exception; 95 days back gives -5 and the hard failure.
					// On day 90 itself, daysRemaining is 0 and still counts as inside the period.
					// DateTime.Parse uses the current culture to read the date string.
					daysRemaining = 90 - DateTime.Now.Subtract(installationDate).Days;
					if( daysRemaining < 0 )
					{
						throw new Exception("You have to run License Utility to activate this product.");
					}
					// Thrown even inside the grace period, so the caller receives the message with
					// the remaining days and decides whether to continue.
					throw new ActivationRequiredException("This product is not activated. Please run License Utility in the next " + daysRemaining.ToString() + " days to activate it.");
				}
			}
		}

		
		/// <summary>
		/// Throttled wrapper around doRefreshIPs. Unforced calls return early when refreshing is
		/// disabled, or when the run stamped under "lastRefreshIPs" is younger than
		/// refreshPhoneSettingsMinutes; with 30 minutes configured, a run 20 minutes ago means this
		/// call does nothing. Forced calls always run. Both paths read or write HttpContext.Current
		/// application state, so a current HTTP context is required.
		/// </summary>
		public static void refreshIPs(bool force)
		{
			Configuration.logger.LogInfo("Utils.refreshIPs()");
			
			if( force == false )
			{
				if( Configuration.refreshPhoneSettingsMinutes == Configuration.REFRESH_SETTINGS_DISABLE )
					return;
				
				if (HttpContext.Current.Application["lastRefreshIPs"] != null)
				{
					// The stamp is stored as a DateTime and read back through ToString and
					// DateTime.Parse. This round trip drops fractional seconds and relies on both
					// sides using the same culture.
					DateTime lastTime = DateTime.Parse(HttpContext.Current.Application["lastRefreshIPs"].ToString());
					TimeSpan ts = DateTime.Now.Subtract(lastTime);
					if(ts.TotalMinutes < Configuration.refreshPhoneSettingsMinutes)
					{
						return;
					}
				}
			}
			
			doRefreshIPs();
			// Stamped only after doRefreshIPs returns. If it throws, no stamp is written and the
			// next unforced call tries again.
			HttpContext.Current.Application["lastRefreshIPs"] = DateTime.Now;
		}
		
		/// <summary>
		/// Asks the first call manager address for name/IP pairs and resets every stored device to
		/// 'UNKNOWN'. It then writes back the IP of each reported device. Any device the query does
		/// not return keeps 'UNKNOWN' and so drops out of getPhoneLineList. An exception from
		/// getDevicesInfo happens before the reset, leaving stored IPs untouched.
		/// </summary>
		public static void doRefreshIPs()
		{
			Configuration.logger.LogInfo("Utils.doRefreshIPs()");
			
			DeviceInfo[] deviceInfos;
			deviceInfos = CallManagerInfo.getDevicesInfo(Configuration.callManagerIPAddress1, Configuration.cmAdminUser,
			                                             Configuration.cmAdminPassword, Configuration.httpTimeout, Configuration.httpRetryNumber, Configuration.deviceNameSuffixLen);
			DBTools.executeNonQuery(Configuration.sqlConnectString,
			                        "update Device set ipAddress_ = 'UNKNOWN'");
			for(int i = 0; i < deviceInfos.Length; i++)
			{
				// One parameterised update per reported device; a name that matches no Device row
				// changes nothing.
				DBTools.executeNonQuery(Configuration.sqlConnectString,
				                        "update Device set ipAddress_ = @ipAddress where name = @name", 
				                        new SqlParameter("@name", deviceInfos[i].name), 
				                        new SqlParameter("@ipAddress", deviceInfos[i].ip));
			}
		}
		
		/// <summary>
		/// Same throttle as refreshIPs, but keyed by "lastReloadPhonesFromCallManagerDB".
		/// refreshCMData(bool, bool) uses that same key, so a run of either method postpones
		/// unforced calls of the other.
		/// </summary>
		public static void reloadPhonesFromCallManagerDB(bool force)
		{
			Configuration.logger.LogInfo("Utils.reloadPhonesFromCallManagerDB()");
			
			if( force == false )
			{
				if( Configuration.refreshPhoneSettingsMinutes == Configuration.REFRESH_SETTINGS_DISABLE )
					return;
				
				if (HttpContext.Current.Application["lastReloadPhonesFromCallManagerDB"] != null)
				{
					DateTime lastTime = DateTime.Parse(HttpContext.Current.Application["lastReloadPhonesFromCallManagerDB"].ToString());
					TimeSpan ts = DateTime.Now.Subtract(lastTime);
					if(ts.TotalMinutes < Configuration.refreshPhoneSettingsMinutes)
					{
						return;
					}
				}
			}
			
			doReloadPhonesFromCallManagerDB();
			HttpContext.Current.Application["lastReloadPhonesFromCallManagerDB"] = DateTime.Now;
		}

		/// <summary>
		/// Copies six call-manager tables through a linked SQL server into same-named local tables,
		/// then reapplies the phone-type settings. It has no throttle or mutex of its own;
		/// reloadPhonesFromCallManagerDB provides the throttle.
		/// </summary>
		public static void doReloadPhonesFromCallManagerDB()
		{
			Configuration.logger.LogInfo("Utils.doReloadPhonesFromCallManagerDB()");
			// Builds an integrated-authentication (SSPI) connection string for the configured
			// server and database through DBTools.
			string cmSqlConnectString = DBTools.getSSPIConnectionString(Configuration.sqlFullServerName,
			                                                            Configuration.sqlDBName, 300);

			// Prefix for four-part table names. With cmLinkServer "LINK" and cmSqlDbName "DB" it
			// yields "[LINK].[DB].dbo.", so the Device copy reads from "[LINK].[DB].dbo.Device".
			string topTable = String.Format("[{0}].[{1}].dbo."
			                                , Configuration.cmLinkServer, Configuration.cmSqlDbName);

			Synchronize.synchronizeTables(cmSqlConnectString, topTable+"CallingSearchSpace", "CallingSearchSpace");
			Synchronize.synchronizeTables(cmSqlConnectString, topTable+"Device", "Device");
			Synchronize.synchronizeTables(cmSqlConnectString, topTable+"DeviceNumPlanMap", "DeviceNumPlanMap");
			Synchronize.synchronizeTables(cmSqlConnectString, topTable+"DevicePool", "DevicePool");
			Synchronize.synchronizeTables(cmSqlConnectString, topTable+"NumPlan", "NumPlan");
			Synchronize.synchronizeTables(cmSqlConnectString, topTable+"RoutePartition", "RoutePartition");

			// Called after all six copies have finished, so it works on the freshly copied data.
			PhoneTypeEditor.applyPhoneType(Configuration.sqlConnectString,
			                               @"SOFTWARE\MeldaLor\CallAlert",
			                               Configuration.PHONE_TYPE_XML_ENABLED);
		}
		
		/// <summary>
		/// Reports a failure to the calling phone: it writes the exception message as a phone text
		/// object titled "CallAlert" into the current HTTP response. HttpResponse.Write(object)
		/// writes the object's ToString form. Output already written to the response stays in front
		/// of it.
		/// </summary>
		public static void handlePhoneServiceException(Exception ex)
		{
			CiscoIPPhoneText cipPhoneText = new CiscoIPPhoneText("CallAlert","",ex.Message);
			HttpContext.Current.Response.Write(cipPhoneText);
		}

		/// <summary>
		/// Returns bare file names, without folders, of the *.inc files directly inside the
		/// Template folder; for example, ".../Template/alert.inc" becomes "alert.inc". No match
		/// gives an empty array, while a missing folder makes Directory.GetFiles throw
		/// DirectoryNotFoundException.
		/// </summary>
		public static string[] getTemplates()
		{
			string[] templateFilenames = Directory.GetFiles(
				Configuration.path + "/Template", "*.inc");
			
			for(int i = 0; i < templateFilenames.Length; i++)
			{
				templateFilenames[i] = Path.GetFileName(templateFilenames[i]);
			}
			return templateFilenames;

		}
		
		/// <summary>
		/// Lists phones that have a known IP and xmlEnabled = 1, one row per line, sorted by line
		/// number. The filter goes to SQL LIKE, so the caller supplies the wildcards: "20%" returns
		/// every line starting with 20, whereas "2001" matches only that line.
		/// </summary>
		public static System.Data.DataTable getPhoneLineList(string extensionFilter)
		{
			return DBTools.getDataTable(Configuration.sqlConnectionString,
			    " select Device.pkid, Device.name, Device.ipAddress_ "+
			    ", LineV.lineNumber "+
			    " from Device "+
			    " join LineV on LineV.pkid=Device.pkid "+
			    " where ipAddress_<>'UNKNOWN' and xmlEnabled = 1 and lineNumber like @extensionFilter "+
			    " order by lineNumber ", 
				new SqlParameter("@extensionFilter", extensionFilter));
		}
		
		/// <summary>
		/// Returns every Device column for the given pkid, or an empty table when no device has it.
		/// </summary>
		public static System.Data.DataTable getPhoneById(Guid phoneID)
		{
			return DBTools.getDataTable(Configuration.sqlConnectionString,
			                            "select * from Device where pkid = @pkid",
			                            new SqlParameter("@pkid", phoneID));
		}

		/// <summary>
		/// Throttled entry point for the full refresh. Unforced calls behave like
		/// reloadPhonesFromCallManagerDB and share its timestamp. Forced calls always run, but they
		/// never start sooner than one minute after the previous run's stamp.
		/// </summary>
		public static void refreshCMData(bool force, bool config)
		{
			if(force == false)
			{
				if( Configuration.refreshPhoneSettingsMinutes == Configuration.REFRESH_SETTINGS_DISABLE )
					return;
				
				if(HttpContext.Current.Application["lastReloadPhonesFromCallManagerDB"] != null)
				{
					var lastTime = DateTime.Parse(HttpContext.Current.Application["lastReloadPhonesFromCallManagerDB"].ToString());
					if(DateTime.Now.Subtract(lastTime).TotalMinutes < Configuration.refreshPhoneSettingsMinutes)
					{
						return;
					}
				}
			} else {
				//The delay is based on previous process finished time, not current time.
				if(HttpContext.Current.Application["lastReloadPhonesFromCallManagerDB"] != null)
				{
					var lastTime = DateTime.Parse(HttpContext.Current.Application["lastReloadPhonesFromCallManagerDB"].ToString());
					var ts = DateTime.Now.Subtract(lastTime);
					// Example: a previous stamp 40 seconds old gives ts = 0:40, so the request
					// thread sleeps 20 seconds and the refresh starts one minute after that stamp.
					// A stamp older than a minute means no wait.
					if(ts.TotalMinutes < 1)
						// Need 1 minute delay between force Refresh phone to wait the previous thread complete.
						Thread.Sleep(TimeSpan.FromMinutes(1) - ts);
				}
			}
			
			// Runs synchronously on the request thread. refreshCMData(config) logs its own errors
			// instead of throwing, so the stamp below is written even when the refresh failed
			// part-way.
			refreshCMData(config);
			HttpContext.Current.Application["lastReloadPhonesFromCallManagerDB"] = DateTime.Now;
		}

		/// <summary>
		/// Full reconciliation of the local tables with the call manager. When config is true, the
		/// state-lookup branch also resets the device-state manager, and the non-CME path finishes
		/// by switching the database to simple recovery. The named mutex serialises this method
		/// with refreshDynamicCMDataCisco. Every exception is logged rather than rethrown, and then
		/// the mutex is released.
		/// </summary>
		public static void refreshCMData(bool config)
		{

			bool createdNew;
			// Requested with initial ownership. When a mutex of this name already exists,
			// createdNew is false and ownership is not granted, so the code waits below. Because
			// refreshDynamicCMDataCisco uses the same name, a full refresh and a dynamic refresh
			// do not run at the same time.
			Mutex mutex = new Mutex(true, "CallAlert-refreshCMData", out createdNew);
			
			try
			{
				if(!createdNew)
				{
					Configuration.logger.LogStatus("Waiting for mutex: "+DateTime.Now.ToShortDateString()+":"+DateTime.Now.ToLongTimeString());
					// Blocks with no timeout until the current holder releases the mutex; from
					// here on this thread owns it.
					mutex.WaitOne();
				}
				Configuration.logger.LogStatus("Given mutex: "+DateTime.Now.ToShortDateString()+":"+DateTime.Now.ToLongTimeString());
				
				var deviceCounter = 0;
				var extCounter = 0;
				
				Configuration.logger.LogStatus("refreshCMData started");
				// A fresh AXL context is built from Configuration on each run, and every command
				// below sends through it.
				var axlContext = new AVVID.AXL.AXLContext(Configuration.axlCallManagers, Configuration.cmAdminUser,
				                                          Configuration.cmAdminPassword, Configuration.logger, Configuration.callManagerVer5, Configuration.callManagerVerCME,Configuration.cucm10OrGreater, Configuration.axlVersion);

				var timeout = new TimeSpan(0, 0, 300);
				// bGetChanged is true only for versions starting with "4.1" or "4.2". It is read
				// only by the DeviceListX IP lookup further down.
				var bGetChanged = (Configuration.cmVersion.StartsWith("4.1") || Configuration.cmVersion.StartsWith("4.2"));
				//BEGIN CME

				String responseXml = "";
				// CME mode uses one device query that returns devices together with their lines.
				// Every device is filed under fkCMEDevicePool as pool, calling search space and
				// location, and every line pattern becomes a number plan in that same partition.
				if (Configuration.callManagerVerCME)
				{
					var getDeviceCommand = new AVVID.AXL.ISgetDevice(axlContext);
					responseXml = getDeviceCommand.send();
					var devices = AVVID.AXL.ISgetDevice.parseResponse(responseXml);
					var lineIds = new ArrayList();
					var deviceIds = new ArrayList();
					// Snapshot of stored devices keyed by pkid. Inserted devices are added to it,
					// so a pkid repeated in the response is updated rather than inserted twice.
					var devicesCurrent = getExistingDevices(deviceIds);

					
					foreach (var device in devices)
					{
						
						if (!devicesCurrent.ContainsKey(device.pkid))
						{
							devicesCurrent[device.pkid] = device;
							DeviceDb.insert(
								device.pkid,
								device.name,
								device.description,
								getCmeModel(device.model),
								Configuration.fkCMEDevicePool,
								Configuration.fkCMEDevicePool,
								1,
								device.deviceId,
								Configuration.fkCMEDevicePool,
								Guid.Empty
								);
						}
						else
						{
							DeviceDb.update(
								device.pkid, 
								device.name,
								device.description,
								getCmeModel(device.model),
								Configuration.fkCMEDevicePool,
								Configuration.fkCMEDevicePool,
								1,
								device.deviceId,
								Configuration.fkCMEDevicePool,
								Guid.Empty
								);
						}

						// Quoted ids of every device seen in this run, for example 'id1'. They are
						// joined and passed to DeviceDb.deleteOther at the end.
						deviceIds.Add("'" + device.pkid + "'");
						// Tracks one past the highest deviceId. For ids 3, 9, 5 the counter goes 0
						// → 4 → 10 and stays 10, which becomes Configuration.nextDeviceId.
						if (device.deviceId >= deviceCounter)
						{
							deviceCounter = device.deviceId + 1;
						}
						// update IP addresses from device info
						DeviceDb.updateDeviceIP(device.name, device.ip);
						for (int j = 0; j < device.line.Length; j++)
						{
							// A fresh guid is drawn for every line but kept only when the pattern
							// is new in this run. Otherwise it is replaced by the pkid of the
							// number plan stored for that pattern in the CME partition.
							var extCmeGuid = Guid.NewGuid();
							// lineIds holds only the patterns seen during this run, so two devices
							// sharing an extension point their map rows at one number plan.
							if (!lineIds.Contains(device.line[j].dNOrPattern))
							{
								lineIds.Add(device.line[j].dNOrPattern);
							// now we need to insert this existing extension to temp tables
							NumPlanDb.insert( extCmeGuid, Configuration.fkCMEDevicePool, device.line[j].dNOrPattern, device.line[j].extId, "");
							}
							else
							{
								var cmeExtentions = NumPlanDb.getNumPlan(device.line[j].dNOrPattern, Configuration.fkCMEDevicePool.ToString());
								extCmeGuid = cmeExtentions.pkid;
							}
							// Every line of every device adds a map row with a newly generated
							// pkid on each run.
							DeviceNumPlanMapDb.insert(Guid.NewGuid(),device.pkid , "", extCmeGuid, "", 111, device.line[j].lineId, 11);

							// Same one-past-the-highest rule as deviceCounter, applied to extId;
							// the result becomes Configuration.nextExtId.
							if (device.line[j].extId >= extCounter)
							{
								extCounter = device.line[j].extId + 1;
							}
						}
					}
					// The default calling search space, device pool and route partition all use
					// fkCMEDevicePool as their pkid, matching the keys given to every device and
					// number plan above. They are inserted on every CME run.
					CallingSearchSpaceDb.insert(Configuration.fkCMEDevicePool, "Default", "Default");
					DevicePoolDb.insert(Configuration.fkCMEDevicePool, "Default", Configuration.fkCMEDevicePool);
					RoutePartitionDb.insert(Configuration.fkCMEDevicePool, "Default", "Default");
					PhoneTypeEditor.applyPhoneType(Configuration.sqlConnectString,
					                               @"SOFTWARE\MeldaLor\CallAlert",
					                               Configuration.PHONE_TYPE_XML_ENABLED);
					// Published for later id allocation. With an empty device list, both counters
					// stay 0.
					Configuration.nextDeviceId = deviceCounter;
					Configuration.nextExtId = extCounter;
					var arrayKeys = (string[]) deviceIds.ToArray(typeof(string));
					// Skipped when the response held no devices, so an empty list never reaches
					// deleteOther.
					if (arrayKeys.Length>0)
					{
					DeviceDb.deleteOther(String.Join(", ", arrayKeys));
					}
				}
				else
				{
				//END CME

					var existingDevicesIds = new ArrayList();
					// Each of these lists collects the quoted pkids, for example 'abc', of the
					// records the call manager returned in this run. After all fetches, any stored
					// key missing from its table's list is deleted.
					var existingNamesIds = new ArrayList();
					var existingDevicePoolsIds = new ArrayList();
					var existingLocationsIds = new ArrayList();
					var existingCSSsIds = new ArrayList();
					var existingdeviceNumPlanMapsIds = new ArrayList();
					var existingNumPlansIds = new ArrayList();
					var existingRoutePartitionsIds = new ArrayList();
					
					// Snapshots of the stored rows per table, keyed by pkid. Fetched records are
					// compared against them, and inserted records are added to them.
					var existingDevices = getExistingDevices(existingDevicesIds);
					var existingDevicePools = getExistingDevicePools(existingDevicePoolsIds);
					var existingLocations = getExistingLocations(existingLocationsIds);
					var existingCallingSearchSpaces = getExistingCallingSearchSpaces(existingCSSsIds);
					var existingdeviceNumPlanMaps = getExistingdeviceNumPlanMaps();
					var existingNumPlans = getExistingNumPlans(existingNumPlansIds);
					var existingRoutePartitions = getExistingRoutePartitions(existingRoutePartitionsIds);
				
				
					var hexDigit = "";
					var firstChar = "";
					
					// Devices are fetched in 17 batches keyed by firstChar: "0" to "F" for i = 0
					// to 15, then the literal string "16" for i = 16.
					for (var i = 0; i < 17; i++)
					{
						if (i == 16) //zero is 0x30
						{
							firstChar = "16";
						}
						else
						{
							firstChar = i.ToString("X1");
						}

						responseXml =
							new GetDeviceCommand(axlContext, firstChar).send();
						var responses =
							GetDeviceCommand.parseResponse(responseXml, Configuration.callManagerVer5);
					
						if (responses.Length > 0)
						{
							foreach (var response in responses)
							{
								// A SQL error on one device is logged and the loop moves on. That
								// device's id is then not recorded, so a stored row for it is
								// removed in the cleanup below.
								try
								{
									if (!existingDevices.ContainsKey(response.pkid))
									{
										existingDevices[response.pkid] = response;
										
										DeviceDb.insert(
											response.pkid,
											response.name,
											response.description,
											response.tkModel,
											response.fkDevicePool,
											response.fkCallingSearchSpace,
											response.tkclass,
											response.ctiID,
											response.fkLocation,
											response.ikDevice_DefaultProfile
											);
									}
									else
									{
										var device = existingDevices[response.pkid] as Device;
										// Updated only when EqualsDevice reports a difference, so
										// unchanged devices cost no write.
										if(!response.EqualsDevice(device))
											DeviceDb.update(
											response.pkid, 
											response.name,
											response.description,
											response.tkModel,
											response.fkDevicePool,
											response.fkCallingSearchSpace,
											response.tkclass,
											response.ctiID,
											response.fkLocation,
											response.ikDevice_DefaultProfile
											);
									}
									existingDevicesIds.Add("'" + response.pkid + "'");
									// Names are collected only for the device count logged before
									// the state lookup.
									existingNamesIds.Add(response.name.ToString());
								}
								catch(SqlException sqlException)
								{
									Configuration.logger.LogError(sqlException.ToString());
								}
							}
						}
					}
					
					// Device pools, locations and calling search spaces each come in one request
					// and follow the same insert, update-if-changed and record-id pattern as
					// devices.
					responseXml = new GetDevicePoolCommand(axlContext).send();
					var devicePools = GetDevicePoolCommand.parseResponse(responseXml, Configuration.callManagerVer5);
					
					foreach (var devicePool in devicePools)
					{
						try
						{
							if (!existingDevicePools.ContainsKey(devicePool.pkid))
							{
								existingDevicePools[devicePool.pkid] = devicePool;
								DevicePoolDb.insert(
									devicePool.pkid,
									devicePool.name,
									devicePool.fkRegion
									);
							}
							else
							{
								DevicePool pool =existingDevicePools[devicePool.pkid] as DevicePool;
								// Compared field by field. pool is null when the stored entry is
								// not a DevicePool, and then an update is forced.
								if( pool == null||devicePool.pkid != pool.pkid || devicePool.name != pool.name || devicePool.fkRegion != pool.fkRegion 
								)
									DevicePoolDb.update(
									devicePool.pkid,
									devicePool.name,
									devicePool.fkRegion);
							}
							existingDevicePoolsIds.Add("'" + devicePool.pkid + "'");
						}
						catch(SqlException sqlException)
						{
							Configuration.logger.LogError(sqlException.ToString());
						}
					}
					
					responseXml = new GetLocationCommand(axlContext).send();
					var locations = GetLocationCommand.parseResponse(responseXml, Configuration.callManagerVer5);
					
					foreach (var location in locations)
					{
						try
						{
							if (!existingLocations.ContainsKey(location.pkid))
							{
								existingLocations[location.pkid] = location;
								LocationDb.insert(
									location.pkid,
									location.name
									);
							}
							else
							{
								Location loc =existingLocations[location.pkid] as Location;
								// Same rule as for device pools: a null cast or any differing
								// field triggers the update.
								if( loc == null || location.pkid != loc.pkid || location.name != loc.name )
									LocationDb.update(
									location.pkid,
									location.name);
							}
							existingLocationsIds.Add("'" + location.pkid + "'");
						}
						catch(SqlException sqlException)
						{
							Configuration.logger.LogError(sqlException.ToString());
						}
					}
					
					responseXml = new GetCSSCommand(axlContext).send();
					var csss = GetCSSCommand.parseResponse(responseXml);

					foreach(var css in csss)
					{
						try
						{
							if (!existingCallingSearchSpaces.ContainsKey(css.pkid))
							{
								existingCallingSearchSpaces[css.pkid] = css;
								CallingSearchSpaceDb.insert(
									css.pkid,
									css.name,
									css.description);
							}
							else
							{
								CSS cssOld =existingCallingSearchSpaces[css.pkid] as CSS;
								// Calling search spaces compare pkid, name and description; stored
								// descriptions come from the table as they are.
								if( cssOld == null || css.pkid != cssOld.pkid || css.name != cssOld.name || css.description != cssOld.description  )
									CallingSearchSpaceDb.update(
									css.pkid,
									css.name,
									css.description);
							}
							existingCSSsIds.Add("'" + css.pkid + "'");
						}
						catch(SqlException sqlException)
						{
							Configuration.logger.LogError(sqlException.ToString());
						}
					}

					// Number plans are fetched in 12 batches by leading character: "0" to "9"
					// (one-digit hex of 0–9 is the plain digit), then "*" and "#".
					for (var i = 0; i < 12; i++)
					{
						if(i<10) firstChar = i.ToString("X1");
						if(i==10) firstChar = "*";
						if(i==11) firstChar = "#";
	
						responseXml = new GetNumPlanCommand(axlContext, firstChar).send();
						var numPlans = GetNumPlanCommand.parseResponse(responseXml, Configuration.callManagerVer5);
					
						foreach (var numPlan in numPlans)
						{
							try
							{
								if( !existingNumPlans.ContainsKey(numPlan.pkid))
								{
									existingNumPlans[numPlan.pkid] = numPlan;
									NumPlanDb.insert(
										numPlan.pkid,
										numPlan.fkRoutePartition,
										numPlan.dNOrPattern,
										numPlan.description
										);
								}
								else if(!numPlan.EqualsNumPlan(existingNumPlans[numPlan.pkid] as NumPlan))
								{
									// Stored null descriptions were turned into "" in
									// getExistingNumPlans, so EqualsNumPlan compares strings on
									// both sides.
									NumPlanDb.update(
										numPlan.pkid,
										numPlan.fkRoutePartition,
										numPlan.dNOrPattern,
										numPlan.description
										);
								}
								existingNumPlansIds.Add("'" + numPlan.pkid + "'");
							}
							catch(SqlException sqlException)
							{
								Configuration.logger.LogError(sqlException.ToString());
							}
						}
					}
					
					// Line maps come in 16 batches keyed by a lowercase hex digit "0" to "f", with
					// Guid.Empty as the device. This is the same form that
					// updateDeviceNumPlanMapCUCM uses for its full-table pass.
					for (var i = 0; i < 16; i++)
					{
						hexDigit = i.ToString("X1").ToLower();
						
						responseXml = new GetDeviceNPMCommand(axlContext, hexDigit, Configuration.callManagerVer5, Guid.Empty).send();
						var deviceNumPlanMaps = GetDeviceNPMCommand.parseResponse(responseXml, Configuration.callManagerVer5);
						foreach (var deviceNPM in deviceNumPlanMaps)
						{
							try
							{
								// A map is kept only when its device and its number plan are both
								// in the snapshots, either stored earlier or added in this run.
								// Otherwise its id is not recorded, and a stored copy is deleted
								// in the cleanup.
								if( existingDevices.ContainsKey(deviceNPM.fkDevice)
								   && existingNumPlans.ContainsKey(deviceNPM.fkNumPlan) )
								{
									if(!existingdeviceNumPlanMaps.ContainsKey(deviceNPM.pkid))
									{
										existingdeviceNumPlanMaps[deviceNPM.pkid] = deviceNPM;
										DeviceNumPlanMapDb.insert(
											deviceNPM.pkid,
											deviceNPM.fkDevice,
											deviceNPM.label,
											deviceNPM.fkNumPlan,
											deviceNPM.display,
											deviceNPM.ctiID,
											deviceNPM.numPlanIndex,
											deviceNPM.ringSetting
											);
									}

									else if(!deviceNPM.EqualsDeviceNPM(existingdeviceNumPlanMaps[deviceNPM.pkid] as DeviceNPM))
									{
										DeviceNumPlanMapDb.update(
											deviceNPM.pkid,
											deviceNPM.fkDevice,
											deviceNPM.label,
											deviceNPM.fkNumPlan,
											deviceNPM.display,
											deviceNPM.ctiID,
											deviceNPM.numPlanIndex,
											deviceNPM.ringSetting
											);
									}
									existingdeviceNumPlanMapsIds.Add("'" + deviceNPM.pkid + "'");
								}
							}
							catch(SqlException sqlException)
							{
								Configuration.logger.LogError(sqlException.ToString());
							}
						}
					}

					// Route partitions come in one request and are compared through
					// EqualsRoutePartition; stored null descriptions were turned into "".
					responseXml = new GetRoutePartitionCommand(axlContext).send();
					var routePartitions = GetRoutePartitionCommand.parseResponse(responseXml);

					foreach(var routePartition in routePartitions)
					{
						try
						{
							if (!existingRoutePartitions.ContainsKey(routePartition.pkid))
							{
								existingRoutePartitions[routePartition.pkid] = routePartition;
								RoutePartitionDb.insert(
									routePartition.pkid,
									routePartition.name,
									routePartition.description);
							}
							else if(!routePartition.EqualsRoutePartition(existingRoutePartitions[routePartition.pkid] as RoutePartition))
							{
								RoutePartitionDb.update(
									routePartition.pkid,
									routePartition.name,
									routePartition.description);
							}
							existingRoutePartitionsIds.Add("'" + routePartition.pkid + "'");
						}
						catch(SqlException sqlException)
						{
							Configuration.logger.LogError(sqlException.ToString());
						}
					}
					
					//IP's are not gathered on CUCM 5.x and later, so get web service refresh.
					if ((Configuration.forceWebLookup && !Configuration.callManagerVer5) || (!Configuration.callManagerVer5 && !Configuration.cmVersion.StartsWith("4")))
					{
						// This branch is reached only when callManagerVer5 is false and either
						// forceWebLookup is set or cmVersion does not start with "4". Version 3
						// servers use doRefreshIPs; all others here use the DeviceListX lookup.
						if( Configuration.cmVersion.StartsWith("3") )
						{
							//For callmanager 3.x the methods not discriminate the softphone, so we don't need change anything
							doRefreshIPs();
						}
						else
						{
							Configuration.logger.LogStatus("Updating IPs table (A)...");
							
							// Clears every IP first, so devices absent from the DeviceListX reply
							// keep 'UNKNOWN'.
							DBTools.executeNonQuery(Configuration.sqlConnectString,
				                        "update Device set ipAddress_ = 'UNKNOWN'");
						
							var getDeviceCommand = new DeviceListXCommand();
							// The request carries bGetChanged and the 300-second timeout built
							// above. Its result is turned into a string and parsed into name/IP
							// items.
							responseXml = getDeviceCommand.deviceListXCommand(bGetChanged, Configuration.callManagerIPAddress1, Configuration.cmAdminUser,
				                                             Configuration.cmAdminPassword, timeout, 1).ToString();
							var deviceInfos = DeviceListXCommand.parseResponse(responseXml);
							foreach (DeviceListXItem item in deviceInfos)
							{
								try
								{
									DeviceDb.updateDeviceIP(item.name, item.ip);
								}
								catch (SqlException sqlException)
								{
									Configuration.logger.LogError(sqlException.ToString());
								}
							}
						}
					}
					else
					{
						// Reached for version-5 servers, and for 4.x servers without
						// forceWebLookup. Only devices returned by GetChangedDevices get a new IP,
						// and no address is reset to 'UNKNOWN' on this path, so other devices keep
						// what is stored.
						if (config) { 
							//Reset in case the server only generates one _configuations file per hour.  This will force it to get a new one on next call
							try
							{
								SelectCMDeviceManager.Instance.ResetCMDeviceManager();
							}
							catch(Exception selectCMException)
							{
								Configuration.logger.LogError(selectCMException.ToString());
							}
						}
						//Get changed devices via call to SelectCMDevice using DeviceName list.
						try
						{
							//Load the list of current phone names into an arraylist.
							var phoneNames = new ArrayList();
							// Names come from the Device table after the inserts and updates
							// above, and are uppercased before the request.
							var phones = DeviceDb.get();
							foreach (CallAlert.DataModel.DeviceDs.DeviceRow phone in phones)
							{
								phoneNames.Add(phone.name.ToUpper());
							}

							// The logged count is the number of devices fetched over AXL in this
							// run, which can differ from phoneNames.Count.
							Configuration.logger.LogDebug(string.Format("Requesting IP Addresses from SelectCMDeviceManager for {0} devices.", existingNamesIds.Count));
							var chgDevices = AVVID.AXLManager.SelectCMDeviceManager.Instance.GetChangedDevices(axlContext, phoneNames, Configuration.refreshPhonesUseStateInfo);
							Configuration.logger.LogDebug(AVVID.AXLManager.SelectCMDeviceManager.Instance.Messages);

							Configuration.logger.LogDebug("Changed devices returned: " + chgDevices.Length);
							foreach (CMDevice device in chgDevices)
							{
								try
								{
									DeviceDb.updateDeviceIP(device.name, device.ip);
								}
								catch (SqlException sqlException)
								{
									Configuration.logger.LogError(sqlException.ToString());
								}
							}
						}
						catch (Exception devException)
						{
							// A failure anywhere in the state lookup is logged, and the cleanup
							// below still runs.
							Configuration.logger.LogError(devException.ToString());
						}
					}

					// A SqlException in any delete skips the remaining deletes and the
					// extension-mobility update. Other exception types go to the outer handler,
					// which also skips applyPhoneType and the recovery-mode switch.
					try
					{
						// Deletion pass, one table after another starting with devices. Stored
						// keys whose quoted form is missing from the run's list are passed in one
						// call as a comma-separated string such as 'a', 'b'. An empty result skips
						// the call.
						ArrayList keys = new ArrayList();
						
						foreach (var key in existingDevices.Keys)
						{
							if (!existingDevicesIds.Contains("'" + key + "'"))
							{
								keys.Add("'" + key + "'");
							}
						}

						var arrayKeys = (string[]) keys.ToArray(typeof(string));
						if(arrayKeys.Length != 0)
						{
							DeviceDb.delete(String.Join(", ", arrayKeys));
						}
						
						keys = new ArrayList();
						foreach (var key in existingDevicePools.Keys)
						{
							if (!existingDevicePoolsIds.Contains("'" + key + "'"))
							{
								keys.Add("'" + key + "'");
							}
						}
						arrayKeys = (string[]) keys.ToArray(typeof(string));
						if(arrayKeys.Length != 0)
						{
							DevicePoolDb.delete(String.Join(", ", arrayKeys));
						}
						
						keys = new ArrayList();
						foreach (var key in existingLocations.Keys)
						{
							if (!existingLocationsIds.Contains("'" + key + "'"))
							{
								keys.Add("'" + key + "'");
							}
						}
						arrayKeys = (string[]) keys.ToArray(typeof(string));
						if(arrayKeys.Length != 0)
						{
							LocationDb.delete(String.Join(", ", arrayKeys));
						}
						
						keys = new ArrayList();
						foreach (var key in existingCallingSearchSpaces.Keys)
						{
							if (!existingCSSsIds.Contains("'" + key + "'"))
							{
								keys.Add("'" + key + "'");
							}
						}
						arrayKeys = (string[]) keys.ToArray(typeof(string));
						if(arrayKeys.Length != 0)
						{
							CallingSearchSpaceDb.delete(String.Join(", ", arrayKeys));
						}
						
						keys = new ArrayList();
						foreach (var key in existingdeviceNumPlanMaps.Keys)
						{
							if (!existingdeviceNumPlanMapsIds.Contains("'" + key + "'"))
							{
								keys.Add("'" + key + "'");
							}
						}
						arrayKeys = (string[]) keys.ToArray(typeof(string));
						if(arrayKeys.Length != 0)
						{
							DeviceNumPlanMapDb.delete(String.Join(", ", arrayKeys));
						}
						
						keys = new ArrayList();
						foreach (var key in existingNumPlans.Keys)
						{
							if (!existingNumPlansIds.Contains("'" + key + "'"))
							{
								keys.Add("'" + key + "'");
							}
						}
						arrayKeys = (string[]) keys.ToArray(typeof(string));
						if(arrayKeys.Length != 0)
						{
							NumPlanDb.delete(String.Join(", ", arrayKeys));
						}
						
						keys = new ArrayList();
						foreach (var key in existingRoutePartitions.Keys)
						{
							if (!existingRoutePartitionsIds.Contains("'" + key + "'"))
							{
								keys.Add("'" + key + "'");
							}
						}
						arrayKeys = (string[]) keys.ToArray(typeof(string));
						if(arrayKeys.Length != 0)
						{
							RoutePartitionDb.delete(String.Join(", ", arrayKeys));
						}
						// Update extension mobility.
						updateExtensionMobilityDynamicCUCM(axlContext, Guid.Empty);
					}
					catch(SqlException sqlException)
					{
						Configuration.logger.LogError(sqlException.ToString());
					}
					// Runs after the inserts, updates and deletes, so the phone-type settings see
					// the reconciled Device table.
					PhoneTypeEditor.applyPhoneType(Configuration.sqlConnectString,
				                               @"SOFTWARE\MeldaLor\CallAlert",
				                               Configuration.PHONE_TYPE_XML_ENABLED);
					if(config) {
						// Only full refreshes with config set change the database's recovery mode.
						DBTools.setDatabaseToSimpleRecoveryMode(Configuration.sqlConnectString);
					}
				}
			} catch(Exception ex){
				// Any other failure ends the run here, including an AXL or parse error in an early
				// fetch. Tables written before the failure keep their changes, but no deletes
				// happen.
				Configuration.logger.LogError(ex);
			}
			finally
			{
				// The thread owns the mutex at this point both when it created it and after
				// WaitOne returned.
				mutex.ReleaseMutex();
				mutex.Close();
				Configuration.logger.LogStatus("Releasing mutex: "+DateTime.Now.ToShortDateString()+":"+DateTime.Now.ToLongTimeString());
			}
			Configuration.logger.LogStatus("refreshCMData ended");
		}
		
		/// <summary>
		/// Reconciles the ExtensionMobilityDynamic table with the call manager's current log-ins,
		/// and does nothing unless callManagerVer5 is set. With Guid.Empty it queries all log-ins
		/// in 16 batches and may delete stale rows. With a device pkid it queries only that device,
		/// once, and never deletes.
		/// </summary>
		private static void updateExtensionMobilityDynamicCUCM(AVVID.AXL.AXLContext axlContext, Guid fkDevice)
		{
			if(!Configuration.callManagerVer5) return;
			
			var deviceNumPlanMapDynamicIds = new ArrayList();
			var existingEmds = getExistingemds();

			// Example: Guid.Empty gives 16 queries with prefixes "0" to "f"; a real device pkid
			// gives 1 query with prefix "".
			var maxDevicesToInspect = fkDevice==Guid.Empty?16:1;
			for (var i = 0; i < maxDevicesToInspect; i++)
			{
				String responseXml;
				// One device's log-ins are taken in one query, whatever their pkid starts with.
				var hexDigit = fkDevice==Guid.Empty?i.ToString("X1").ToLower():"";
				// A failing batch is logged and the next batch still runs; records from successful
				// batches count as seen.
				try
				{
					responseXml = new GetEMDCommand(axlContext, hexDigit, fkDevice).send();
					var emds =
						GetEMDCommand.parseResponse(responseXml);
					foreach (var emd in emds)
					{
						try
						{
							if(!existingEmds.ContainsKey(emd.pkid))
							{
								existingEmds[emd.pkid] = emd;
								ExtensionMobilityDynamicDb.insert(
									emd.pkid,
									emd.fkDevice,
									emd.fkDevice_CurrentLoginProfile,
									emd.loginTime
									);
							}
							else if(!emd.EqualsEMD(existingEmds[emd.pkid] as EMD))
							{
								ExtensionMobilityDynamicDb.update(
									emd.pkid,
									emd.fkDevice,
									emd.fkDevice_CurrentLoginProfile,
									emd.loginTime
									);
							}
							// Ids are recorded in the same quoted form used for the stored keys in
							// the comparison below.
							deviceNumPlanMapDynamicIds.Add(String.Format("'{0}'", emd.pkid));
						}
						catch(Exception exception)
						{
							Configuration.logger.LogError(exception.ToString());
						}
					}
				}
				catch(Exception exception)
				{
					Configuration.logger.LogError(exception);
				}
			}
			//only delete all records when fkDevice is Guid.Empty, not to make an unnecessary update from a device based query
			// (call SelectCMDeviceManager)
			if (fkDevice == Guid.Empty)
			{
				try
				{
					var keys = new ArrayList();
					foreach (object key in existingEmds.Keys)
					{
						if (!deviceNumPlanMapDynamicIds.Contains(String.Format("'{0}'", key)))
						{
							keys.Add(String.Format("'{0}'", key));
						}
					}

					var arrayKeys = (string[])keys.ToArray(typeof(string));
					// Deletes only when this run saw at least one log-in. If every batch failed or
					// came back empty, the table is left as it is instead of being emptied.
					if (deviceNumPlanMapDynamicIds.Count != 0 && arrayKeys.Length != 0)
						ExtensionMobilityDynamicDb.delete(String.Join(", ", arrayKeys));
				}
				catch (Exception exception)
				{
					Configuration.logger.LogError(exception);
				}
			}

		}
		
		/// <summary>
		/// Reconciles the DeviceNumPlanMap table alone. Unlike the pass in refreshCMData, it does
		/// not check that the referenced device and number plan exist locally. For a single device,
		/// the one query would use prefix "0" with the device pkid, but the only caller in this
		/// file passes Guid.Empty.
		/// </summary>
		private static void updateDeviceNumPlanMapCUCM(AVVID.AXL.AXLContext axlContext, Guid fkDevice)
		{
			try
			{
				var deviceNumPlanMapDynamicIds = new ArrayList();				
				var existingdeviceNumPlanMaps = getExistingdeviceNumPlanMaps();
				
				var maxDevicesToInspect = fkDevice==Guid.Empty?16:1;
				for (var i = 0; i < maxDevicesToInspect; i++)
				{
					var hexDigit = i.ToString("X1").ToLower();
					try
					{
						String responseXml =
							new GetDeviceNPMCommand(axlContext, hexDigit, Configuration.callManagerVer5,fkDevice).send();
						var deviceNumPlanMaps =
							GetDeviceNPMCommand.parseResponse(responseXml, Configuration.callManagerVer5);
						foreach (var deviceNPM in deviceNumPlanMaps)
						{
							try
							{
								if (!existingdeviceNumPlanMaps.ContainsKey(deviceNPM.pkid))
								{
									existingdeviceNumPlanMaps[deviceNPM.pkid] = deviceNPM;
									DeviceNumPlanMapDb.insert(
										deviceNPM.pkid,
										deviceNPM.fkDevice,
										deviceNPM.label,
										deviceNPM.fkNumPlan,
										deviceNPM.display,
										deviceNPM.ctiID,
										deviceNPM.numPlanIndex,
										deviceNPM.ringSetting
										);
								}
								else if (!deviceNPM.EqualsDeviceNPM(existingdeviceNumPlanMaps[deviceNPM.pkid] as DeviceNPM))
								{
									DeviceNumPlanMapDb.update(
										deviceNPM.pkid,
										deviceNPM.fkDevice,
										deviceNPM.label,
										deviceNPM.fkNumPlan,
										deviceNPM.display,
										deviceNPM.ctiID,
										deviceNPM.numPlanIndex,
										deviceNPM.ringSetting
										);
								}

								deviceNumPlanMapDynamicIds.Add(String.Format("'{0}'", deviceNPM.pkid));
							}
							catch (Exception exception)
							{
								Configuration.logger.LogError(exception.ToString());
							}
						}
					}
					catch (Exception exception)
					{
						Configuration.logger.LogError(exception.ToString());
					}
				}
				//only delete all records when fkDevice is Guid.Empty, not to make an unnecessary update from a device based query
				// (call SelectCMDeviceManager)
				if (fkDevice == Guid.Empty)
				{
					var keys = new ArrayList();
					foreach (var key in existingdeviceNumPlanMaps.Keys)
					{
						if (!deviceNumPlanMapDynamicIds.Contains(String.Format("'{0}'", key)))
						{
							keys.Add(String.Format("'{0}'", key));
						}
					}

					var arrayKeys = (string[]) keys.ToArray(typeof(string));
					// Same guard as for extension mobility: nothing is deleted when no map was
					// seen in this run.
					if (deviceNumPlanMapDynamicIds.Count != 0 && arrayKeys.Length != 0)
						DeviceNumPlanMapDb.delete(String.Join(", ", arrayKeys));
				}

			}
			catch (Exception exception)
			{
				Configuration.logger.LogError(exception.ToString());
			}
		}

		/// <summary>
		/// Looks up the device by name and, when found, starts a background thread that refreshes
		/// that device's extension-mobility log-ins. It returns at once without waiting, and
		/// silently when no row matches. If several rows match, the first one is used.
		/// </summary>
		public static void refreshDynamicCMDataThreaded(string phoneName)
		{
			var device = DeviceDb.get(new SqlParameter("@name", phoneName));
			if(device.Count <= 0)
				return;
			var phoneGuid = device[0].pkid;
			var thread = new Thread(() =>refreshDynamicCMDataCisco(phoneGuid));
			thread.Start();
		}
		
		/// <summary>
		/// Starts a full dynamic refresh (line maps and log-ins) on a new thread and returns
		/// immediately. The caller learns nothing about the result; errors are only logged.
		/// </summary>
		public static void refreshDynamicCMDataThreaded()
		{
			var thread = new Thread(() =>refreshDynamicCMDataCisco(Guid.Empty));
			thread.Start();
		}

		/// <summary>
		/// Runs on the threads started above and takes the same named mutex as refreshCMData,
		/// waiting for a running full refresh. In CME mode it only takes and releases the mutex.
		/// Guid.Empty refreshes line maps and then log-ins; a device pkid refreshes only that
		/// device's log-ins.
		/// </summary>
		private static void refreshDynamicCMDataCisco(Guid fkDevice)
		{
			var createdNew = false;
			Mutex mutex = null;
			try
			{
				mutex = new Mutex(true, "CallAlert-refreshCMData", out createdNew);
			}catch(AbandonedMutexException){
			}
			try
			{
				if(!createdNew)
				{
					Configuration.logger.LogDebug("Waiting for mutex. ");
					mutex.WaitOne();
				}
				Configuration.logger.LogDebug("Given mutex: ");

				Configuration.logger.LogDebug("refreshDynamicCMData started");
				if(!Configuration.callManagerVerCME)
				{
					var axlContext = new AVVID.AXL.AXLContext(Configuration.axlCallManagers, Configuration.cmAdminUser,
				                                          Configuration.cmAdminPassword, Configuration.logger,Configuration.callManagerVer5, Configuration.callManagerVerCME, Configuration.cucm10OrGreater, Configuration.axlVersion);

					if(fkDevice == Guid.Empty)
					{
						updateDeviceNumPlanMapCUCM(axlContext, fkDevice);
					}
					updateExtensionMobilityDynamicCUCM(axlContext, fkDevice);
				}
			}catch(Exception e){
				Configuration.logger.LogError(e);
			}
			finally
			{
				mutex.ReleaseMutex();
				mutex.Close();
				Configuration.logger.LogDebug("Releasing mutex: "); 
			}
			Configuration.logger.LogDebug("refreshDynamicCMData ended");
		}
		
		
		/// <summary>
		/// Snapshot of stored log-ins as EMD objects keyed by pkid, for comparison through
		/// EqualsEMD.
		/// </summary>
		private static Hashtable getExistingemds()
		{
			var existingemds = new Hashtable();
			var existingD = ExtensionMobilityDynamicDb.get();
			for (var i = 0; i < existingD.Count; i++)
			{
				existingemds[existingD[i].pkid] = new EMD(
					existingD[i].pkid,
					existingD[i].fkdevice,
					existingD[i].fkdevice_currentloginprofile,
					existingD[i].logintime);
			}
			return existingemds;
		}
		
		/// <summary>
		/// Snapshot of Device rows as Device objects keyed by pkid. Null foreign keys become
		/// Guid.Empty, while a null description stays null.
		/// </summary>
		private static Hashtable getExistingDevices(ArrayList deviceIds)
		{
			var existingDevices = new Hashtable();
			var existingDT = DeviceDb.get();
			for(var i = 0; i < existingDT.Count; i++)
			{
				var fkCallingSearchSpace = Guid.Empty;
				if(!existingDT[i].IsfkCallingSearchSpaceNull())
				{
					fkCallingSearchSpace = existingDT[i].fkCallingSearchSpace;
				}

				var fkDevicePool = Guid.Empty;
				if(!existingDT[i].IsfkDevicePoolNull())
				{
					fkDevicePool = existingDT[i].fkDevicePool;
				}

				var fkLocation = Guid.Empty;
				if(!existingDT[i].IsfkLocationNull())
				{
					fkLocation = existingDT[i].fkLocation;
				}

				var ikDevice_DefaultProfile = Guid.Empty;
				if(!existingDT[i].IsikDevice_DefaultProfileNull())
				{
					ikDevice_DefaultProfile = existingDT[i].ikDevice_DefaultProfile;
				}
				
				string description = null;
				if(!existingDT[i].IsdescriptionNull())
				{
					description = existingDT[i].description;
				}
				
				existingDevices[existingDT[i].pkid] = new Device(
					existingDT[i].pkid,
					fkCallingSearchSpace,
					fkDevicePool,
					existingDT[i].tkModel,
					existingDT[i].tkclass,
					existingDT[i].ctiID,
					existingDT[i].name,
					description,
					fkLocation,
					ikDevice_DefaultProfile
					);
			}
			return existingDevices;
		}
		
		/// <summary>
		/// Device pools keyed by pkid with name and region as stored.
		/// </summary>
		private static Hashtable getExistingDevicePools(ArrayList devicePoolsIds)
		{
			var existingDevicePools = new Hashtable();
			var existingDPT = DevicePoolDb.get();
			for(var i = 0; i < existingDPT.Count; i++)
			{
				existingDevicePools[existingDPT[i].pkid] = new DevicePool(
					existingDPT[i].pkid,
					existingDPT[i].name,
					existingDPT[i].fkRegion
					);
			}
			return existingDevicePools;
		}
		/// <summary>
		/// Locations keyed by pkid with their names.
		/// </summary>
		private static Hashtable getExistingLocations(ArrayList locationsIds)
		{
			var existingLocations = new Hashtable();
			var existingLT = LocationDb.get();
			for(var i = 0; i < existingLT.Count; i++)
			{
				existingLocations[existingLT[i].pkid] = new Location(
					existingLT[i].pkid,
					existingLT[i].name
					);
			}
			return existingLocations;
		}
		/// <summary>
		/// Calling search spaces keyed by pkid with name and description as stored.
		/// </summary>
		private static Hashtable getExistingCallingSearchSpaces(ArrayList cssIds)
		{
			var existingCSSs = new Hashtable();
			var existingCT = CallingSearchSpaceDb.get();
			for(var i = 0; i < existingCT.Count; i++)
			{
				existingCSSs[existingCT[i].pkid] = new CSS(
					existingCT[i].pkid,
					existingCT[i].name,
					existingCT[i].description
					);
			}
			return existingCSSs;
		}
		
		/// <summary>
		/// Line maps keyed by pkid. A null label or display becomes "", and a null index or ring
		/// setting becomes 0, so fetched maps are compared against plain values.
		/// </summary>
		private static Hashtable getExistingdeviceNumPlanMaps()
		{
			var existingdeviceNumPlanMaps = new Hashtable();
			var existingDNPMs = DeviceNumPlanMapDb.get();
			for(var i = 0; i < existingDNPMs.Count; i++)
			{
				string label = string.Empty;
				if(!existingDNPMs[i].IslabelNull())
				{
					label = existingDNPMs[i].label;
				}
				var numPlanIndex = 0;
				if(!existingDNPMs[i].IsNumPlanIndexNull())
				{
					numPlanIndex = existingDNPMs[i].NumPlanIndex;
				}
				var ringSetting = 0;
				if(!existingDNPMs[i].IstkRingSettingNull())
				{
					ringSetting = existingDNPMs[i].tkRingSetting;
				}
				
				string display = string.Empty;
				if(!existingDNPMs[i].IsdisplayNull())
				{
					display = existingDNPMs[i].display;
				}

				
				existingdeviceNumPlanMaps[existingDNPMs[i].pkid] = new DeviceNPM(
					existingDNPMs[i].pkid,
					existingDNPMs[i].fkNumPlan,
					existingDNPMs[i].fkDevice,
					numPlanIndex,
					existingDNPMs[i].ctiID,
					ringSetting,
					display,
					label
					);
			}
			return existingdeviceNumPlanMaps;
		}
		
		/// <summary>
		/// Number plans keyed by pkid; a null partition becomes Guid.Empty and a null description
		/// becomes "".
		/// </summary>
		private static Hashtable getExistingNumPlans(ArrayList numPlanIds)
		{
			var existingNumPlans = new Hashtable();
			var existingNPTs = NumPlanDb.get();
			for(var i = 0; i < existingNPTs.Count; i++)
			{
				var fkRoutePartition = Guid.Empty;
				if(!existingNPTs[i].IsfkRoutePartitionNull())
				{
					fkRoutePartition = existingNPTs[i].fkRoutePartition;
				}
				
				existingNumPlans[existingNPTs[i].pkid] = new NumPlan(
					existingNPTs[i].pkid,
					fkRoutePartition,
					existingNPTs[i].dNOrPattern,
					existingNPTs[i].IsdescriptionNull() ? "" : existingNPTs[i].description
					);
			}
			return existingNumPlans;
		}
		/// <summary>
		/// Route partitions keyed by pkid; a null description becomes "".
		/// </summary>
		private static Hashtable getExistingRoutePartitions(ArrayList routePartitionIds)
		{
			var existingRoutePartitions = new Hashtable();
			var existingRPTs = RoutePartitionDb.get();
			for(var i = 0; i < existingRPTs.Count; i++)
			{
				string description = string.Empty;
				if(!existingRPTs[i].IsdescriptionNull())
				{
					description = existingRPTs[i].description;
				}

				existingRoutePartitions[existingRPTs[i].pkid] = new RoutePartition(
					existingRPTs[i].pkid,
					existingRPTs[i].name,
					description
					);
			}
			return existingRoutePartitions;
		}
		
		/// <summary>
		/// Maps a model string to a numeric model code by its ending, and returns 0 when no ending
		/// matches. The tests run in order and each match overwrites the previous one. Example:
		/// "CP-7941G_GE" matches only the "7941G_GE" test and returns 309, since leading zeros in a
		/// C# literal don't change its value; "CP-7960" returns 7.
		/// </summary>
		private static int getCmeModel(string model)
		{
			var modelAsInt = 0;
			//cme to cucm conversions  "CP-7960G" -> cme model = CP-7960 <--> CCM =  Cisco 7960
			if (model.EndsWith("7960")) modelAsInt = 000007;
			if (model.EndsWith("7965")) modelAsInt = 000436;
			if (model.EndsWith("7940")) modelAsInt = 000008;
			if (model.EndsWith("7935")) modelAsInt = 000009;

			if (model.EndsWith("7941")) modelAsInt = 000115;
			if (model.EndsWith("7971")) modelAsInt = 000119;
			//Sidecar is no longer an available phone in CCM 9, so it is mapped to the 7914 type
			//so that it can connect
			if (model.EndsWith("SIDECAR")) modelAsInt = 000124;
			if (model.EndsWith("7985")) modelAsInt = 000302;
			if (model.EndsWith("7961G_GE")) modelAsInt = 000308;
			if (model.EndsWith("7941G_GE")) modelAsInt = 000309;
			if (model.EndsWith("7905")) modelAsInt = 020000;
			if (model.EndsWith("7920")) modelAsInt = 030002;

			if (model.EndsWith("7970")) modelAsInt = 030006;
			if (model.EndsWith("7975")) modelAsInt = 000437;
			if (model.EndsWith("7912")) modelAsInt = 030007;
			if (model.EndsWith("SOFTPHONE_SE_M")) modelAsInt = 030016;
			if (model.EndsWith("7961")) modelAsInt = 030018;

			if (model.EndsWith("7936")) modelAsInt = 030019;
			if (model.EndsWith("7921")) modelAsInt = 000365;
			if (model.EndsWith("7925")) modelAsInt = 000484;
			if (model.EndsWith("7914")) modelAsInt = 000124;
			if (model.EndsWith("7945")) modelAsInt = 000435;

			if (model.EndsWith("7906")) modelAsInt = 000369;
			if (model.EndsWith("7942")) modelAsInt = 000434;
			if (model.EndsWith("7962")) modelAsInt = 000404;
			if (model.EndsWith("7931")) modelAsInt = 000348;
			return modelAsInt;
		}
		
		/// <summary>
		/// Throws when no license is found under Configuration.path for "CallAlert"; otherwise
		/// returns the customerName parameter text.
		/// </summary>
		public static string getCustomerName()
		{
			var license = Shared.Licensing.ApplicationLicenses.getLicenseFromPath(Configuration.path, "CallAlert");

			if (license == null)
				throw new Exception("The license file was not found.");

			return license.xmlParameters["customerName"].value;
		}
		
		/// <summary>
		/// Same lookup as getCustomerName, returning the maintenanceEndDate parameter as the raw
		/// string, without parsing.
		/// </summary>
		public static string getMaintEndDate()
		{
			var license = Shared.Licensing.ApplicationLicenses.getLicenseFromPath(Configuration.path, "CallAlert");

			if (license == null)
				throw new Exception("The license file was not found.");

			return license.xmlParameters["maintenanceEndDate"].value;
		}
		
		/// <summary>
		/// Downloads the image at pImageURL, converts it for the named phone and returns a URL the
		/// phone can fetch. It returns "" when the model shows no images, when the phone's IP is
		/// 'UNKNOWN', or when any step throws. PNG-capable phones get a PNG file served by
		/// getPNGImage.aspx. Other phones get a phone image XML file with Update and Exit soft
		/// keys, served by getCIPImage.aspx. Each call names its files after a new GUID.
		/// </summary>
		public static string saveImage(Boolean getImage, string pImageURL, string phoneName, string soundToPlay)
		{
			var guidString = Guid.NewGuid().ToString();
			// Old image files are removed before new ones are added, so the folder does not keep
			// every image ever sent.
			deleteOlderCipFiles();
			try
			{
				var imageUser = Configuration.imageUser;
				var imagePassword = Configuration.imagePassword;
				Directory.CreateDirectory(Configuration.path+"/Images");
				var jpgfileName = guidString + ".jpg";
				var cipfileName = guidString + ".xml";
				if(!File.Exists(Configuration.path+"/Images/" + jpgfileName))
				{
					// Fetched with the configured image credentials and a one-minute timeout. The
					// decoded image is saved into Images under the .jpg name, which is the source
					// for both conversions below.
					using (Stream response = Shared.Net.Http.httpGetImageJpg(pImageURL,imageUser,imagePassword
					                                    , new TimeSpan(0,1,0), 1))
					using (var image = System.Drawing.Image.FromStream(response))
					{
						image.Save(Configuration.path+"/Images/" + jpgfileName, System.Drawing.Imaging.ImageFormat.Gif);
					}
				}
				
				// The stored model number of the named phone selects its phone type and, from
				// that, its screen and image capabilities.
				var device = DeviceDb.getGuidByName(phoneName);
				var fkModel = device.tkModel;
				var phType = AVVID.CiscoXML.PhoneTypeUtils.getPhoneTypeFromModelNumber(fkModel, PhoneType.PhoneType7960);
				var phoneCapabilities = new PhoneCapabilities(phType);
				if(!phoneCapabilities.canDisplayXMLImage && !phoneCapabilities.canDisplayPNGImage)
				{
					Configuration.logger.LogInfo("Phone model does not support images.");
					return "";
				}
				// PNG wins when a phone supports both kinds of image.
				if(phoneCapabilities.canDisplayPNGImage)
				{
					// guidString now holds the PNG file name, for example "<guid>.png", used both
					// for the file on disk and for the pngName query value.
					guidString += ".png";
					if(!File.Exists(Configuration.path+"/Images/" + guidString))
					{
						var messageBinary = CiscoImage.createImage("message", 
						                                           Configuration.path+"/Images/" + jpgfileName, ImageTemplate.ImageOnly,
						                                           phType, true, false, System.Drawing.Imaging.ImageFormat.Png);
	
						FileStream fileStream = new FileStream(Configuration.path+"/Images/" + guidString, FileMode.Create);
						BinaryWriter bw = new BinaryWriter(fileStream);
						bw.Write(messageBinary);
						bw.Flush();
						bw.Close();
					}
					// The URL carries the PNG name, the phone name as given, and the original
					// image URL, which is URL-encoded.
					if(device.ipAddress_ != "UNKNOWN")
					{
						return "http://" + Configuration.localIPAddress+
							"/"+Configuration.virtualDirectory + "/PhoneServices/getPNGImage.aspx?pngName="
							+guidString+"&phoneName="+phoneName+"&jpgURL="+HttpUtility.UrlEncode(pImageURL); 
					}
				}
				else
				{
					var messageBinary = CiscoImage.createImage("message", 
					                                           Configuration.path+"/Images/" + jpgfileName, ImageTemplate.ImageOnly,
					                                           phType,
					                                           true, false, System.Drawing.Imaging.ImageFormat.Gif);
					// The GIF bytes are turned into the phone's image data and wrapped with the
					// screen size and colour depth from the capabilities.
					var gifImagestring = CiscoImage.gifToCip(messageBinary);
					var cipImage = new CiscoIPPhoneImage("Call-Alert","",0,0,phoneCapabilities.screenWidth,phoneCapabilities.screenHeight, phoneCapabilities.colorDepth
					                                    ,gifImagestring);
					// The soft keys let the user fetch a fresh image or leave the screen.
					cipImage.softKeyItemCollection = (getSoftKeys(phoneName, pImageURL));
					FileStream fileStream = new FileStream(Configuration.path+"/Images/" + cipfileName, FileMode.Create);
					StreamWriter sw = new StreamWriter(fileStream);
					sw.Write(cipImage.ToString());
					sw.Flush();
					sw.Close();

					if(device.ipAddress_ != "UNKNOWN")
					{
						// Only the XML file name goes into the URL; the page reads the file from
						// Images.
						return "http://" + 
							Configuration.localIPAddress+
							"/"+Configuration.virtualDirectory + "/PhoneServices/getCIPImage.aspx?jpgName="+cipfileName;
					}
				}
			}
			catch(Exception exception)
			{
				Configuration.logger.LogError(exception);
				
			}
			// Reached after an exception, or when the phone's IP is 'UNKNOWN' in either branch.
			return ("");
		}

		/// <summary>
		/// Deletes the .png, .jpg and .xml files found under Images whose last access is more than
		/// one hour ago. A file that can't be checked or deleted is logged and skipped. The folder
		/// is created first so the search has a folder to look in.
		/// </summary>
		private static void deleteOlderCipFiles()
		{
			Directory.CreateDirectory(Configuration.path+"/Images/");
			string[] pngFiles = FileUtils.recursiveFind(Configuration.path+"/Images/", "*.png");
			foreach(string s in pngFiles)
			{
				try{
					// A strict comparison: a file last accessed 59 minutes ago, or exactly one
					// hour ago, is kept, while one at 61 minutes is deleted.
					if((DateTime.Now - File.GetLastAccessTime(s))
					   >new TimeSpan(1, 0, 0))
					{
						File.Delete(s);
					}
				}catch(Exception exception){
					Configuration.logger.LogError(exception);
				}
			}
			string[] jpgFiles = FileUtils.recursiveFind(Configuration.path+"/Images/", "*.jpg");
			foreach(string s in jpgFiles)
			{
				try{
					if((DateTime.Now - File.GetLastAccessTime(s))
					   >new TimeSpan(1, 0, 0))
					{
						File.Delete(s);
					}
				}catch(Exception exception){
					Configuration.logger.LogError(exception);
				}
			}
			string[] xmlFiles = FileUtils.recursiveFind(Configuration.path+"/Images/", "*.xml");
			foreach(string s in xmlFiles)
			{
				try{
					if((DateTime.Now - File.GetLastAccessTime(s))
					   >new TimeSpan(1, 0, 0))
					{
						File.Delete(s);
					}
				}catch(Exception exception){
					Configuration.logger.LogError(exception);
				}
			}
		}

		
		/// <summary>
		/// Builds two soft keys: Update points at updateCIPImage.aspx with the image URL and phone
		/// name, and Exit uses the phone's own exit action.
		/// </summary>
		private static CiscoIPItemCollection getSoftKeys(string phoneName, string pImageURL)
		{
			var softkeyCollection = new CiscoIPItemCollection();
			
			// The separator between the two query values is written as the entity "&amp;".
			var updateImageString = "http://"+Configuration.localIPAddress+
				"/"+Configuration.virtualDirectory + "/PhoneServices/updateCIPImage.aspx?jpgURL="+pImageURL+"&amp;phoneName="+phoneName;
			
			softkeyCollection.add(new CiscoIPSoftKeyItem("Update", updateImageString,"1"));
			
			softkeyCollection.add(new CiscoIPSoftKeyItem("Exit", "SoftKey:Exit", "3"));
			return softkeyCollection;
		}

		//Include SOAP Message to SAA-api
		public class SOAPMessageGetGroupsiPhone
		{
			private string username;
			private string password;

			public SOAPMessageGetGroupsiPhone(string username_, string password_)
			{
				username = username_;
				password = password_;
			}

			/// <summary>
			/// Renders Envelope &gt; Body &gt; GetGroupsiPhone in the service's namespace, with
			/// userName and password as child elements, indented and with single-quoted attributes.
			/// XmlTextWriter escapes characters such as &lt; and &amp; in the values. Each call
			/// builds a new string.
			/// </summary>
			public override string ToString()
			{
				var writer = new StringWriter();
				XmlTextWriter xml = new XmlTextWriter(writer);
				xml.Formatting = Formatting.Indented;
				xml.QuoteChar = '\'';
				
				xml.WriteStartElement("soap:Envelope");
				xml.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
				xml.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
				xml.WriteAttributeString("xmlns:soap", "http://schemas.xmlsoap.org/soap/envelope/");
				xml.WriteStartElement("soap:Body");

				xml.WriteStartElement("GetGroupsiPhone");
				xml.WriteAttributeString("xmlns", "http://meldalor.com/SA-Announce/");
				xml.WriteStartElement("userName");
				xml.WriteString(username);
				xml.WriteEndElement();
				xml.WriteStartElement("password");
				xml.WriteString(password);
				xml.WriteEndElement();
				xml.WriteEndElement();

				xml.WriteEndElement();
				xml.WriteEndElement();

				return writer.ToString();
			}
		}

		//Include SOAP Message to SAA-api
		public class SOAPMessageEmergencyAlert
		{
			private string id;
			private string securitycode;
			private string username;
			private string password;
			private string start;
			private string overridetext;

			/// <summary>
			/// Stores all six values as strings. ToString writes them as child elements in this
			/// order: id, securityCode, userName, password, start, overrideText.
			/// </summary>
			public SOAPMessageEmergencyAlert(string id_, string securitycode_, string username_, string password_, string start_, string overridetext_)
			{
				id = id_;
				securitycode = securitycode_;
				username = username_;
				password = password_;
				start = start_;
				overridetext = overridetext_;
			}

			/// <summary>
			/// Same envelope layout as the group request, but with a DispatchEAOverride body. A
			/// null value is written as an empty element.
			/// </summary>
			public override string ToString()
			{
				var writer = new StringWriter();
				XmlTextWriter xml = new XmlTextWriter(writer);
				xml.Formatting = Formatting.Indented;
				xml.QuoteChar = '\'';
				
				xml.WriteStartElement("soap:Envelope");
				xml.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
				xml.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
				xml.WriteAttributeString("xmlns:soap", "http://schemas.xmlsoap.org/soap/envelope/");
				xml.WriteStartElement("soap:Body");

				xml.WriteStartElement("DispatchEAOverride");
				xml.WriteAttributeString("xmlns", "http://meldalor.com/SA-Announce/");
				xml.WriteStartElement("id");
				xml.WriteString(id);
				xml.WriteEndElement();
				xml.WriteStartElement("securityCode");
				xml.WriteString(securitycode);
				xml.WriteEndElement();
				xml.WriteStartElement("userName");
				xml.WriteString(username);
				xml.WriteEndElement();
				xml.WriteStartElement("password");
				xml.WriteString(password);
				xml.WriteEndElement();
				xml.WriteStartElement("start");
				xml.WriteString(start);
				xml.WriteEndElement();
				xml.WriteStartElement("overrideText");
				xml.WriteString(overridetext);
				xml.WriteEndElement();
				xml.WriteEndElement();

				xml.WriteEndElement();
				xml.WriteEndElement();

				return writer.ToString();
			}
		}
		
		//Use SAAnnounceEAGroup to activate/Deactivate an Emergency Alert group.
		public static string runSAAnnounceEAGroup(string groupid, string groupsecuritycode, string username, string password, string start, string overridetext)
		{
			// Posts the DispatchEAOverride envelope to the announcement service on
			// webServerAddress, with that operation's SOAP action and a 60-second timeout. The raw
			// reply is returned even when it signals an error; "" is returned when the post
			// throws.
			string webServicesURL = "http://" + Configuration.webServerAddress + "/SA-Announce/api/saannounceapi.asmx";
			
			string result = "";
			
			SOAPMessageEmergencyAlert soapEmergencyAlert = new SOAPMessageEmergencyAlert(groupid,groupsecuritycode,username,password,start,overridetext);
			
			try
			{
				result = Http.httpPostSoapSAAapi(webServicesURL, soapEmergencyAlert.ToString(),"http://meldalor.com/SA-Announce/DispatchEAOverride","text/xml; charset=utf-8",null,null,new TimeSpan(0,0,60),5);
				// The check ignores letter case: a reply containing "Success" is not logged, while
				// a reply such as "Failed" is logged with its full text.
				if(result.ToLower().IndexOf("success") == -1)
				{
					Configuration.logger.LogError("SA-Announce returned an error condition. Return Value: " + result);
				}
			}
			catch(Exception exception)
			{
				Configuration.logger.LogError("SA-Announce Emergency Alert activation failed.");
				Configuration.logger.LogError(exception);
			}
			
			return result;
		}
		
		//Use GetSAAnnounceEAGroup to retreive Emergency Alert groups.
		public static string getSAAnnounceEAGroups(string username, string password)
		{
			// Requests the group list with a 10-second timeout and returns the raw reply XML
			// unparsed, or "" after logging when the post throws.
			string webServicesURL = "http://" + Configuration.webServerAddress + "/SA-Announce/api/SAAnnounceAPI.asmx";
			
			string result = "";
			
			SOAPMessageGetGroupsiPhone soapGetGroups = new SOAPMessageGetGroupsiPhone(username,password);
			
			try
			{
				result = Http.httpPostSoapSAAapi(webServicesURL, soapGetGroups.ToString(),"http://meldalor.com/SA-Announce/GetGroupsiPhone","text/xml; charset=utf-8",null,null,new TimeSpan(0,0,10),1);
				return result;
			}
			catch(Exception exception)
			{
				Configuration.logger.LogError("Unable to retrieve SA-Announce Emergency Alerts Groups.");
				Configuration.logger.LogError(exception);
				return "";
			}

		}
	}
}
