/*
 * Exposes the application's settings as static properties backed by string values under a
 * machine-wide registry key, with each getter falling back to a built-in default when its value is
 * absent. Settings access goes through read and write, or readEncrypted and writeEncrypted for the
 * two admin passwords; these open the key, touch one value and close it again, so no handle is
 * held between calls. Typed properties convert the stored text in different ways: some use
 * "on"/"off", some bool.ToString with Boolean.Parse, and some Int32.Parse. Composite properties
 * build connection strings, URLs and the list of call manager addresses from these raw values. The
 * phone count, local MACs, call manager ids and the logger are computed lazily and kept in static
 * fields.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using System.Data;

using AVVID.AXL;
using AVVID.CallManager;
using Shared.Logging;
using Shared.DB;
using Shared.Net;
using Shared.InterProcess;

namespace CallAlert
{
	public class Configuration
	{
		#region getters & setters
        /// <summary>
        /// A plain static field, not a registry setting, so changes to it last only for the life of
        /// the process.
        /// </summary>
        public static string PHONE_TYPE_XML_ENABLED = "xmlEnabledModels";

		public static string localIPAddress
		{
			// Returns the stored web server address or, when none is stored, the host IP reported
			// by NetTools.
			get { return webServerAddress; }
		}

		public static string setupVersion
		{
			get{return read("setupVersion", "6.9.9");}
		}

		public static string phoneUser
		{
			get{return read("phoneUser", "MeldaLor");}
			set{write("phoneUser",value);}
		}
		
		public static string phonePassword
		{
			get{return read("phonePassword", "PHONE_PASSWORD");}
			set{write("phonePassword",value);}
		}
		
		
		public static string manifestURL
		{
			get{return read("manifestURL", 
                "http://www.meldalor.net/Downloads/trial/CallAlert/Product.manifest");}
			set{write("manifestURL", value);}
		}
		
		public static string supportEmail
		{
			get { return read("supportEmail", "support@meldalor.net"); }
			set { write("supportEmail", value); }
		}
		
		public static string reportEmail
		{
			get { return read("reportEmail", "announcesupport@meldalor.net"); }
			set { write("reportEmail", value); }
		}

		public static string releaseDate
		{
			get{return read("releaseDate", "02/27/2008");}
		}
		
		public static string appVersion
		{
			// Reads the same registry value as setupVersion but defaults to an empty string
			// instead of a version string.
			get{return read("setupVersion", "");}
		}
		
		public static string originalAuthenticatePage
		{
			get
			{
				// The default page depends on two other settings, read on every call even when a
				// stored value exists, because the default argument is built before read is
				// called.
				string protocol = "asp";
				string ip = callManagerIPAddress1;
				if (callManagerVer5)
				{
					// With callManagerVer5 on, the default gains port 8080 and its page extension
					// switches from asp to jsp; otherwise it uses the first address with no port
					// and an asp page.
					ip += ":8080";
					protocol = "jsp";
				}
	
				return read("originalAuthenticatePage", 
					"http://"+ip+"/ccmcip/authenticate."+protocol);
			}
			set{write("originalAuthenticatePage", value);}
		}

		/// <summary>
		/// A new Guid is made each time the process starts and is never stored, so its value
		/// differs between runs.
		/// </summary>
		public static Guid fkCMEDevicePool = Guid.NewGuid();
		
		public static string sqlDatabaseName
		{
			get{return read("sqlDatabaseName", "CallAlert 1.3");}
			set{write("sqlDatabaseName", value);}
		}
		
		public static string cmLinkServer = "CCM CallAlert";
		
		public static string cmSqlDBName
		{
			get{return read("cmSqlDBName", "");}
			set{write("cmSqlDBName", value);}
		}

		public static string emailSubject
		{
			get{return read("emailSubject", "Call Alert - Call Notification");}
			set{write("emailSubject", value);}
		}
		
		public static int refreshPhoneSettingsMinutes
		{
			// Int32.Parse throws on a stored value that is not a whole number; unlike
			// deviceNameSuffixLen, there is no fallback here.
			get{return Int32.Parse(read("refreshPhoneSettingsMinutes", "120"));}
			set{write("refreshPhoneSettingsMinutes", value.ToString());}
		}
		
		public static int refreshDynamicMinutes
		{
			// The default of 0 matches REFRESH_DYNAMIC_DISABLE.
			get{return Int32.Parse(read("refreshDynamicMinutes", "0"));}
			set{write("refreshDynamicMinutes", value.ToString());}
		}
		
		public static bool replaceDescriptionWithPhysical
		{
			// Boolean.Parse accepts "True"/"False" in any case but throws on "on"/"off", so these
			// settings cannot share stored text with the on/off style properties below.
			get{return Boolean.Parse(read("replaceDescriptionWithPhysical", "false"));}
			set{write("replaceDescriptionWithPhysical", value.ToString());}
		}
		
		public static bool refreshPhonesUseStateInfo
		{
			get{return Boolean.Parse(read("refreshPhonesUseStateInfo", "true"));}
			set{write("refreshPhonesUseStateInfo", value.ToString());}
		}
		
		public static bool dbImported
		{
			// The comparison is exact and case-sensitive: any stored text other than "on",
			// including "On", reads as false.
			get{return "on" == read("dbImported", "off");}
			set{write("dbImported", value ? "on":"off");}
		}
		
		public static bool callManagerVerCME
		{
			get{return "on" == read("callManagerVerCME", "off");}
			set{write("callManagerVerCME", value ? "on":"off");}
		}
		
		public static bool callManagerVer3
		{
			get{return "on" == read("callManagerVer3", "off");}
			set{write("callManagerVer3", value ? "on":"off");}
		}

		public static bool callManagerVer4
		{
			get{return "on" == read("callManagerVer4", "off");}
			set{write("callManagerVer4", value ? "on":"off");}
		}

		public static bool callManagerVer5
		{
			get{return "on" == read("callManagerVer5", "off");}
			set{write("callManagerVer5", value ? "on":"off");}
		}
		
		public static bool usingNonLocalDbInstance
		{
			get{return Boolean.Parse(read("usingNonLocalDbInstance", "false"));}
			set{write("usingNonLocalDbInstance", value.ToString());}
		}
		
		public static string path
		{
			// Base directory used by numberOfPhones to locate Utils\enumtapi.exe.
			get{return read("Path", "");}
			set{write("Path",value);}
		}
		
		public static string imageUser
		{
			get{return read("imageUser", "");}
			set{write("imageUser",value);}
		}

		public static string imagePassword
		{
			get{return read("imagePassword", "");}
			set{write("imagePassword",value);}
		}
		
		public static string sqlServerName
		{
			get{return read("sqlServerName", "");}
			set{write("sqlServerName",value);}
		}

		public static string sqlInstanceName
		{
			get{return read("sqlInstanceName", "MeldaLorEnt");}
			set{write("sqlInstanceName",value);}
		}

		public static string webServerAddress
		{
			// NetTools.getHostIP() runs on every read, even when a stored address exists.
			get{return read("webServerAddress", NetTools.getHostIP());}
			set{write("webServerAddress",value);}
		}
		
		public static int webServerPort
		{
			get{return Int32.Parse(read("webServerPort", "80"));}
			set{write("webServerPort",value.ToString());}
		}
		
		public static string sqlFullServerName
		{
			get
			{
				string full = sqlServerName;
				// The instance is appended after a backslash only when it is non-blank. For
				// example, server "DB1" with instance "INST" gives "DB1\INST". Because the
				// instance default is non-empty, a missing registry value still adds a suffix.
				if(sqlInstanceName.Trim() != "")
				{
					full += "\\" + sqlInstanceName;
				}
				return full;
			}
		}
		
		public static string sqlConnectString
		{
			get
			{
                // Builds the same string as sqlConnectionString from the same three arguments.
                return DBTools.getSSPIConnectionString(sqlFullServerName, sqlDBName, 600);
			}
		}

		public static string sqlDBName
		{
			// This registry value is separate from sqlDatabaseName, although both have the same
			// default.
			get{return read("sqlDBName", "CallAlert 1.3");}
			set{write("sqlDBName",value);}
		}
		
		public static string sqlConnectionString
		{
			get
			{
                return DBTools.getSSPIConnectionString(sqlFullServerName, sqlDBName, 600);

			}
		}
		
		public static string sqlMasterConnectionString
		{
			get
			{
                // Same server as sqlConnectionString, but it targets the master database.
                return DBTools.getSSPIConnectionString(sqlFullServerName, "master", 600);

			}
		}
		
		public static string smptServer
		{
			// The registry value name must stay spelled as written, or values that are already
			// stored will no longer be found.
			get{return read("smptServer", "");}
			set{write("smptServer",value);}
		}

		public static string mailerFromAddress
		{
			get{return read("mailerFromAddress", "");}
			set{write("mailerFromAddress",value);}
		}
		
		public static string callManagerIPAddress1
		{
			get{return read("callManagerIPAddress1", "");}
			set{write("callManagerIPAddress1",value);}
		}
		
		public static string callManagerIPAddress2
		{
			get{return read("callManagerIPAddress2", "");}
			set{write("callManagerIPAddress2",value);}
		}
		
		public static string callManagerIPAddress3
		{
			get{return read("callManagerIPAddress3", "");}
			set{write("callManagerIPAddress3",value);}
		}
		
		public static string callManagerIPAddress4
		{
			get{return read("callManagerIPAddress4", "");}
			set{write("callManagerIPAddress4",value);}
		}

		public static string callManagerIPAddress5
		{
			get{return read("callManagerIPAddress5", "");}
			set{write("callManagerIPAddress5",value);}
		}
		
		public static string[] axlCallManagers
		{
			get
			{
				// Adds each of the five addresses in order, skipping empty ones. With only
				// addresses 1 and 3 set, the result is a two-element array holding those two. With
				// none set, it is empty.
				ArrayList mgrs = new ArrayList();
				if (callManagerIPAddress1 != "")
					mgrs.Add(callManagerIPAddress1);
				if (callManagerIPAddress2 != "")
					mgrs.Add(callManagerIPAddress2);
				if (callManagerIPAddress3 != "")
					mgrs.Add(callManagerIPAddress3);
				if (callManagerIPAddress4 != "")
					mgrs.Add(callManagerIPAddress4);
				if (callManagerIPAddress5 != "")
					mgrs.Add(callManagerIPAddress5);
				return (string[]) mgrs.ToArray(typeof(string));
			}
		}

		public static string cmAdminUser
		{
			get{return read("cmAdminUser", "administrator");}
			set{write("cmAdminUser",value);}
		}
	
		public static string cmAdminPassword
		{
			get
			{
				// Stored as base64 ciphertext. A missing value gives an empty string, and a value
				// that cannot be decrypted also comes back empty.
				return readEncrypted("cmAdminPassword", "");
			}
			set
			{
				writeEncrypted("cmAdminPassword",value);
			}
		}
		
		public static string cmAdminNTUser
		{
			get{return read("cmAdminNTUser", "administrator");}
			set{write("cmAdminNTUser",value);}
		}

		public static string cmAdminNTPassword
		{
			get
			{
				return readEncrypted("cmAdminNTPassword", "");
			}
			set
			{
				writeEncrypted("cmAdminNTPassword",value);
			}
		}

		public static string cmSqlDbName
		{
			get{return read("cmSqlDbName", "");}
			set{write("cmSqlDbName",value);}
		}

		public static string cmSqlConnectionString
		{
			get{
                // Treats the first call manager address as the SQL server with no instance name,
                // using the two-argument DBTools overload.
                return DBTools.getSSPIConnectionString(callManagerIPAddress1, cmSqlDbName);
			}
		}

		public static string cmSqlMasterConnectionString
		{
			get{
                return DBTools.getSSPIConnectionString(callManagerIPAddress1, "master");
			}
		}
		
		public static string ftpServerIP
		{
			get{return read("ftpServerIP", "ftp.meldalor.net");}
			set{write("ftpServerIP",value);}
		}
		
		public static string ftpUserID
		{
			get{return read("ftpUserID", "supportdrop");}
			set{write("ftpUserID",value);}
		}
		
		public static string ftpPassword
		{
			get{return read("ftpPassword", "FTP_PASSWORD");}
			set{write("ftpPassword",value);}
		}
		
        [Obsolete("Use AVVID.CallManager.CallManagerProfile instead")]
		public static string cmVersion
		{
			get{return read("cmVersion", "");}
			set{write("cmVersion",value);}
		}
		
        public static string axlVersion
        {
            get { return read("axlVersion", "10.0"); }
            set { write("axlVersion", value); }
        }

        public static bool cucm10OrGreater
        {
            // Passed to AXLContext when the call manager ids are looked up.
            get { return Boolean.Parse(read("cucm10OrGreater", "false")); }
            set { write("cucm10OrGreater", value.ToString()); }
        }

		public static int deviceNameSuffixLen
		{
			get
			{
				string len = read("deviceNameSuffixLen", DEVICE_NAME_SUFFIXLEN_DEFAULT.ToString());
				int i;
				// A stored value that does not parse falls back to DEVICE_NAME_SUFFIXLEN_DEFAULT
				// (1) instead of throwing.
				try
				{
					i = Int32.Parse(len);
				}
				catch 
				{
					i = CallAlert.Configuration.DEVICE_NAME_SUFFIXLEN_DEFAULT;
				}
				return i;
			}

			set{write("deviceNameSuffixLen",value.ToString());}
		}
		
		public static string virtualDirectory
		{
			get{return read("virtualDirectory", "CallAlert");}
			set{write("virtualDirectory",value);}
		}
		
		public static int refreshCMDataHours
		{
			get{return Int32.Parse(read("refreshCMDataHours", "12"));}
			set{write("refreshCMDataHours",value.ToString());}
		}
		
		public static int refreshMonitoredPhonesMinutes
		{
			get{return Int32.Parse(read("refreshMonitoredPhonesMinutes", "720"));}
			set{write("refreshMonitoredPhonesMinutes",value.ToString());}
		}
		
		public static DateTime lastRefreshCMData
		{
			get
			{
				DateTime returnVal;
				try
				{
					// Both the stored text and this parse use the current culture's date format.
					// Text that cannot be parsed reads as DateTime.MinValue.
					returnVal = DateTime.Parse(
						read("lastRefreshCMData", DateTime.MinValue.ToString()));
				}
				catch
				{
					returnVal = DateTime.MinValue;
				}
				return returnVal;
			}
			set{write("lastRefreshCMData",value.ToString());}
		}
		
		public static DateTime lastPhoneCountDate
		{
			// Unlike lastRefreshCMData, there is no catch here, so stored text that cannot be
			// parsed throws to the caller, which is numberOfPhones.
			get{return DateTime.Parse(read("lastPhoneCountDate", 
										  DateTime.MinValue.ToString()));}
			set{write("lastPhoneCountDate", value.ToString());}
		}
		
		/// <summary>
		/// -1 means "not counted yet". The field is internal, so other code in the assembly can set
		/// it back to -1 to force a recount on the next read.
		/// </summary>
		internal static int numberOfPhones_ = -1;
		private static object numPhonesLock = new object();
		public static int numberOfPhones
		{
			get
			{
				// The lock serializes recounts, so at most one thread runs enumtapi at a time;
				// other readers wait, up to the tool's five-minute limit.
				lock(numPhonesLock)
				{
					// Recounts when never counted or when the interval has passed. For example,
					// with the default 720 minutes and a count at 08:00, the next read after 20:00
					// recounts.
					if (numberOfPhones_ == -1 || 
						lastPhoneCountDate.AddMinutes(refreshMonitoredPhonesMinutes) < DateTime.Now)
					{
						// Get the list of real phones.
						string enumtapi = System.IO.Path.Combine(path, "Utils\\enumtapi.exe");
						// Runs the tool with a five-minute limit and treats its output as a single
						// string to search.
						string tapiPhones = Tools.runApplication("\"" + enumtapi + "\"", "", 
                            new TimeSpan(0, 5, 0));
						// Get the list of phones configured in CallAlert.
						// We want to keep track of which of the phones found by enumtapi 
						// are known so we can count only them.
						ArrayList foundPhones = new ArrayList();
						// Exclude phones with all number ids
						DataTable dt = DBTools.getDataTable(
							sqlConnectionString, "select Device.[name] from Device " +
							"where [name] not like 'sepeeee%' " + 
							"and [name] not like 'sepffff%' ");
						// A device counts when its name appears anywhere in the tool output, so a
						// name that is a substring of a longer listed name also matches. Duplicate
						// names in the table are counted once per row.
						for (int i=0; i<dt.Rows.Count; i++)
						{
							if (tapiPhones.IndexOf(dt.Rows[i]["name"].ToString()) != -1)
								foundPhones.Add(dt.Rows[i]["name"].ToString());
						}
						
						numberOfPhones_ = foundPhones.Count;
						// The timestamp goes to the registry, but numberOfPhones_ lives only in
						// memory, so the first read after a restart always recounts.
						lastPhoneCountDate = DateTime.Now;
					}
				
					return numberOfPhones_;
				}
			}
		}

		private static string[] localMACs_ = null;
		
		public static string[] localMACs
		{
			get
			{
				if (localMACs_ == null)
				{
					// Fetched on the first read and kept for the life of the process.
					localMACs_ = NetTools.getLocalMACs();
					if (localMACs_.Length == 0)
						throw new Exception("Unable to get local MAC. Are you sure" +
							" you have network installed?");
				}
				
				return localMACs_;
			}
		}
		
		private static string Encrypt(string strText, string strEncrKey)
		{
			// Uses DES with the first eight characters of the key string, taken as UTF-8 bytes,
			// and a fixed 8-byte IV; the ciphertext is returned as base64.
			byte[] byKey = new byte[8];
			byte[] IV = new byte[]{0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef};
			
			try
			{
				// A key shorter than eight characters makes Substring throw, and non-ASCII
				// characters produce more than eight bytes. Either way, the catch returns an empty
				// string.
				byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
				MemoryStream ms = new MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				return Convert.ToBase64String(ms.ToArray());

			}
			catch (Exception e)
			{
				
				string ss = e.ToString();
				// Any failure produces an empty string rather than an exception, so callers cannot
				// tell a failure from an empty input.
				return "";
			}
		}
		
		
		/// <summary>
		/// Reverses Encrypt with the same key derivation and IV. Invalid base64 or a padding error
		/// during FlushFinalBlock returns an empty string.
		/// </summary>
		private static string Decrypt(string strText, string strEncrKey)
		{
			byte[] byKey = new byte[8];
			byte[] IV = new byte[]{0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef};
			try
			{
				byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] inputByteArray = inputByteArray = Convert.FromBase64String(strText);
				MemoryStream ms = new MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				System.Text.Encoding encoding = System.Text.Encoding.UTF8;
				return encoding.GetString(ms.ToArray());
			}
			catch(Exception e)
			{

				string ss = e.ToString();
				return "";
				
			}
		}

		
		public static string EncryptPass(string pass)
		{

			// EncryptPass and DecryptPass pass the same key string, so their outputs round-trip.
			return Encrypt(pass, "KEY_HERE");
		}
		
		public static string DecryptPass(string pass)
		{
			return Decrypt(pass, "KEY_HERE");
		}
		
		/// <summary>
		/// Stores the base64 ciphertext; when encryption fails, the stored value is an empty
		/// string.
		/// </summary>
		private static void writeEncrypted(string parameter, string val)
		{
			string enc = EncryptPass(val);
			
			RegistryKey key = Registry.LocalMachine.CreateSubKey(APPLICATION_REGISTRY_KEY);
			key.SetValue(parameter, enc);
			key.Close();
		}

		/// <summary>
		/// Opens the key with CreateSubKey, which creates it if it is missing and needs write
		/// access to HKLM even for a read. An absent value returns the default as it is, without
		/// decrypting it.
		/// </summary>
		private static string readEncrypted(string parameter, string defaultValue)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(
				APPLICATION_REGISTRY_KEY);
			object val = key.GetValue(parameter);
			key.Close();

			if (val != null)
			{
				string passDec = DecryptPass(val.ToString());
				return passDec;
			}
			else
			{
				return defaultValue;
			}
		}
		
		public static int nextExtId
		{
			// Reading and storing this counter are separate registry operations, with no lock in
			// this class around them.
			get{return Int32.Parse(read("nextExtId", "1"));}
			set{write("nextExtId",value.ToString());}
		}
		
		public static int nextDeviceId
		{
			get{return Int32.Parse(read("nextDeviceId", "1"));}
			set{write("nextDeviceId",value.ToString());}
		}

		/// <summary>
		/// Cached once a lookup succeeds. It stays null after any failure, so the next read tries
		/// again.
		/// </summary>
		private static string[] callManagerIds_ = null;
		public static string[] callManagerIds
		{
			get
			{
				if (callManagerIds_ == null)
				{
					try
				    {
                        // CME is checked before version 3, so if both flags are on, the CME branch
                        // wins and the first address is returned twice.
                        if (callManagerVerCME)
                        {
                            callManagerIds_ = new string[2];
                            callManagerIds_[0] = callManagerIPAddress1;
                            callManagerIds_[1] = callManagerIPAddress1;
                        }
                        else if (callManagerVer3)
						{
                            callManagerIds_ = CallManagerInfo.getCallManagerIDs(
                                callManagerIPAddress1, cmSqlDbName);
						}
						else
						{
                            // The AXL path sends every configured address together with the admin
                            // credentials and version flags, then parses the group response into
                            // ids.
                            AXLContext context = new AXLContext(axlCallManagers, cmAdminUser, cmAdminPassword, logger,
                                callManagerVer5, callManagerVerCME, cucm10OrGreater, axlVersion);
							AXLCommand listCmCommand = new GetCallManagerGroupCommand(context);
							string response = listCmCommand.send();
                            callManagerIds_ = GetCallManagerGroupCommand.parseResponse(response);
						}
				    }
					catch(Exception e)
					{
                        // The original exception is logged, and callers receive only the generic
                        // message.
                        logger.LogError(e);
						throw new Exception("Unable to get Call Manager data. Please run configuration first.");
					}
					// An empty id list is treated as an error, the same as a failed lookup, and is
					// not kept, so the next read looks the ids up again.
					if (callManagerIds_.Length == 0)
					{
							callManagerIds_ = null;
							throw new Exception("Unable to get Call Manager data.");
					 }
				}
				return callManagerIds_;
			}
		}
		
		public static bool ringSetting
		{
			// Exact, case-sensitive "on" check, like the other on/off flags.
			get{return "on" == read("ringSetting", "off");}
			set{write("ringSetting",value ? "on" : "off");}
		}
		
		public static string ringSettingTrigger
		{
			get{return read("ringSettingTrigger", "1");}
			set{write("ringSettingTrigger",value);}
		}
		
		public static string soundToPlay
		{
			get{return read("soundToPlay", "KotoEffect.raw");}
			set{write("soundToPlay",value);}
		}
		
		public static TimeSpan HTTP_TIMEOUT_DEFAULT = new TimeSpan(0, 0, 300);
		
		public static TimeSpan httpTimeout
		{
			get
			{
				// Stored in whole seconds; the default is stored as "300".
				string val = read("httpTimeout", HTTP_TIMEOUT_DEFAULT.TotalSeconds.ToString());
				TimeSpan httpTimeout;
				try
				{
					// A fractional stored value fails Int32.Parse. For example, a TimeSpan of 1.5
					// seconds is written as "1.5" and read back as the 300-second default.
					httpTimeout = new TimeSpan(0,0,Int32.Parse(val));
				}
				catch 
				{
					httpTimeout = HTTP_TIMEOUT_DEFAULT;
				}
				return httpTimeout;
			}

			set{write("httpTimeout", value.TotalSeconds.ToString());}
		}
		public const int HTTP_RETRY_NUMBER_DEFAULT = 3;
		
		public static int httpRetryNumber
		{
			get
			{
				string val = read("httpRetryNumber", HTTP_RETRY_NUMBER_DEFAULT.ToString());
				int httpRetryNumber;
				try
				{
					httpRetryNumber = Int32.Parse(val);
				}
				catch 
				{
					// A stored value that cannot be parsed falls back to 3 retries.
					httpRetryNumber = CallAlert.Configuration.HTTP_RETRY_NUMBER_DEFAULT;
				}
				return httpRetryNumber;
			}
			
			set{write("httpRetryNumber", value.ToString());}
		}
		
		public static int maxListItems
		{
			get{return Int32.Parse(read("maxListItems", "1000"));}
			set{write("maxListItems",value.ToString());}
		}
		
		public static bool forceWebLookup
		{
			get{return Boolean.Parse(read("forceWebLookup", "false"));}
			set{write("forceWebLookup",value.ToString());}
		}

        public static bool recordTriggeredCalls
        {
            get { return Boolean.Parse(read("recordTriggeredCalls", "false")); }
            set { write("recordTriggeredCalls", value.ToString()); }
        }

        public static string webServerURL
        {
            get
            {
                // No scheme is added, and the port is appended only when it is not 80. For
                // example, address "host" with port 8080 gives "host:8080".
                string url = webServerAddress;
                if (webServerPort != 80)
                    url += ":" + webServerPort;

                return url;
            }
        }

        private static Logger logger_ = null;
        public static Logger logger
        {
            get
            {
                // The severity is read once, when the logger is created, so later changes to
                // siteLogSeverity do not reach a logger that already exists.
                if (logger_ == null) logger_ = LogUtils.createLogger("CallAlert", null, null, siteLogSeverity);
                return logger_;
            }

            set
            {
                logger_ = LogUtils.createLogger("CallAlert", null, null, siteLogSeverity);
            }
        }

        public static LogSeverity siteLogSeverity
        {
            get
            {
                // Matching is exact and case-sensitive. Any other text, such as "debug", maps to
                // Error.
                string severity = read("siteLogSeverity", LogSeverity.Error.ToString());
                switch (severity)
                {
                    case "Debug":
                        return LogSeverity.Debug;
                    case "Info":
                        return LogSeverity.Info;
                    case "Status":
                        return LogSeverity.Status;
                    case "Warning":
                        return LogSeverity.Warning;
                    case "Error":
                        return LogSeverity.Error;
                    case "Critical":
                        return LogSeverity.Critical;
                    case "Fatal":
                        return LogSeverity.Fatal;
                    default:
                        return LogSeverity.Error;
                }
            }
            set
            {
                write("siteLogSeverity", value.ToString());
            }
        }

        /// <summary>
        /// Does SA-Announce exist on this CCM?
        /// </summary>
        public static bool SAAnnounceExists
        {
            get
            {
                string keyStr = @"Software\MeldaLor\SA-Announce";
                // On a WOW6432 process the key is looked for under the explicit Wow6432Node path.
                if (Shared.Win32Utility.isWow6432())
                {
                    keyStr = @"Software\Wow6432Node\MeldaLor\SA-Announce";
                }
                bool foundKey = false;
                using (Microsoft.Win32.RegistryKey saAnnounceKey =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyStr))
                {
                    if (saAnnounceKey != null)
                    {
                        foundKey = true;
                    }
                }

                // Check whether any groups are configured
                if (foundKey)
                {
                    // A key that exists still counts as absent unless the lookup with the NT admin
                    // credentials returns a non-empty group id.
                    string groupId = Utils.getSAAnnounceEAGroups(cmAdminNTUser, cmAdminNTPassword);
                    if (groupId == "")
                    {
                        foundKey = false;
                    }
                }
                return foundKey;
            }
        }
		#endregion getters & setters
		#region private utility methods

        public static string getApplicationRegistryKeyString()
        {
            // On WOW6432 the explicit Wow6432Node path is returned, so every read and write goes
            // through that branch.
            if (Shared.Win32Utility.isWow6432())
            {
                return APPLICATION_REGISTRY_KEY_WOW6432;
            }
            return APPLICATION_REGISTRY_KEY;
        }

		private static void write(string parameter, string val)
		{
			// CreateSubKey creates the key path if it is missing and needs write access to HKLM.
			RegistryKey key = Registry.LocalMachine.CreateSubKey(getApplicationRegistryKeyString());
			key.SetValue(parameter, val);
			key.Close();
		}
		
		private static string read(string parameter, string defaultValue)
		{
			// CreateSubKey is used even for reads, so the key is created if absent, and a missing
			// value then falls back to the default.
			RegistryKey key = Registry.LocalMachine.CreateSubKey(getApplicationRegistryKeyString());
			object val = key.GetValue(parameter);
			key.Close();
			if (val != null)
				return val.ToString();
			else
			{
                // Defaults for any parameter whose name contains "Password", in any case, are
                // logged as "****". Stored values are never logged here.
                string loggedDefault = parameter.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0 ? "****" : defaultValue;
                // Uses the field rather than the logger property, because creating the logger
                // reads siteLogSeverity through this method and would otherwise recurse.
                if (logger_ != null) logger_.Log(LogSeverity.Debug, String.Format("Configuration.read(): Could not read registry string {0} Returning default value {1}", parameter, loggedDefault));
				return defaultValue;
			}
		}

        public static string getTracingRegistryKeyString()
        {
            if (Shared.Win32Utility.isWow6432())
            {
                // The tracing path is the application key followed by the tracing suffix, which
                // begins with a backslash.
                return APPLICATION_REGISTRY_KEY_WOW6432 + APPLICATION_TRACING_REGISTRY_KEY;
            }
            return APPLICATION_REGISTRY_KEY + APPLICATION_TRACING_REGISTRY_KEY;
        }

		#endregion private utility methods

        #region Constants
        public const string APPLICATION_NAME = "CallAlert";
        public const string APPLICATION_REGISTRY_KEY = @"SOFTWARE\MeldaLor\" + APPLICATION_NAME;
        public const string APPLICATION_REGISTRY_KEY_WOW6432 = @"SOFTWARE\Wow6432Node\MeldaLor\" + APPLICATION_NAME;
        public const string APPLICATION_TRACING_REGISTRY_KEY = @"\Broadcaster\Tracing";
        public const string DB_VERSION = "1.3";

        public const string SERVICE_EXECUTABLE_NAME = "CallAlertService.exe";
        public const string SERVICE_NAME = APPLICATION_NAME;
        /// <summary>
        /// Same text as the cmLinkServer field.
        /// </summary>
        public const string LINKED_SERVER = "CCM " + APPLICATION_NAME;

        public const string MAJOR_APPLICATION_VERSION = "1";

        public const string ASPNET_SETREG_EXECUTABLE_NAME = "aspnet_setreg.exe";
        public const int REFRESH_SETTINGS_DISABLE = 1000;
        public const int REFRESH_DYNAMIC_DISABLE = 0;

        public const int DEVICE_NAME_SUFFIXLEN_DEFAULT = 1;
        #endregion Constants
	}
}
