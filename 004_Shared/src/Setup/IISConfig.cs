/*
 * Configures IIS on a named server, localhost by default, through DirectoryServices metabase
 * entries. The constructor binds _iisServer to W3SVC/1, which the virtual-directory methods use.
 * The app-pool methods build W3SVC/AppPools paths from _serverName on each call. The pool setters
 * address the pool by its path, so call createAppPool first.
 */
using System;
using System.DirectoryServices;
using System.IO;

namespace Shared.Setup
{
	/// <summary>
	/// IIS configuration utility class
	/// </summary>
	public class IISConfig
	{
		/// <summary>
		/// Passed as the first argument to both AppCreate2 and AppCreate3.
		/// </summary>
		private const int APP_RUN_MODE_POOL = 2;
		private string _serverName;
		private DirectoryEntry _iisServer;

		public IISConfig(string serverName)
		{
			_serverName = serverName;
			connect();
		}

		public IISConfig()
		{
			_serverName = "localhost";
			connect();
		}

		private void connect()
		{
			try
			{
				_iisServer = new DirectoryEntry("IIS://" + _serverName + "/W3SVC/1");
			}
			catch (Exception ex)
			{
				throw new Exception("Could not connect to: " + _serverName, ex);
			}
		}

		public void createAppPool(string appPoolName)
		{
			DirectoryEntry appPools = new DirectoryEntry("IIS://" + _serverName + "/W3SVC/AppPools");
			DirectoryEntry newPool;
			try
			{
				// Children.Find throws when the pool is absent, and that path creates it. An
				// existing pool is left as it is, so calling twice creates only one pool.
				newPool = appPools.Children.Find(appPoolName, "IIsApplicationPool");
			}
			catch
			{
				newPool = appPools.Children.Add(appPoolName, "IIsApplicationPool");
				newPool.CommitChanges();
			}
			newPool.Close();
			appPools.Close();
		}

		public void setAppPoolIdentityType(string appPoolName, AppPoolIdentity appPoolIdentity)
		{
			DirectoryEntry appPool = new DirectoryEntry("IIS://" + _serverName + "/W3SVC/AppPools/" + appPoolName);
			// Each pool setter replaces the first value of one property and commits it straight
			// away.
			appPool.Properties["AppPoolIdentityType"][0] = (int)appPoolIdentity;
			appPool.CommitChanges();
		}

		public void set32BitAppOn64Bit(string appPoolName)
		{
			DirectoryEntry appPool = new DirectoryEntry("IIS://" + _serverName + "/W3SVC/AppPools/" + appPoolName);
			appPool.Properties["Enable32BitAppOnWin64"][0] = true;
			appPool.CommitChanges();
		}

		public void setAppPoolAspVersion(string appPoolName, string version)
		{
			DirectoryEntry appPool = new DirectoryEntry("IIS://" + _serverName + "/W3SVC/AppPools/" + appPoolName);
			appPool.Properties["managedRuntimeVersion"][0] =  version;
			appPool.CommitChanges();
		}

		public void createVirtualDirectory(string virtualDirName, string realPath)
		{
			createVirtualDirectory(virtualDirName, realPath, null);
		}

		public void createVirtualDirectory(string virtualDirName, string realPath, string appPoolName)
		{
			DirectoryEntry root = _iisServer.Children.Find("Root", "IIsWebVirtualDir");
			root.RefreshCache();
			DirectoryEntry virtualDir;
			try
			{
				// An existing directory is reused, so the property writes below overwrite its path
				// and settings rather than failing.
				virtualDir = root.Children.Find(virtualDirName, "IIsWebVirtualDir");
				virtualDir.RefreshCache();
			}
			catch
			{
				virtualDir = root.Children.Add(virtualDirName, "IIsWebVirtualDir");
				virtualDir.CommitChanges();
			}

			virtualDir.Properties["Path"].Value = realPath;

			virtualDir.Properties["AccessRead"][0] = true;
			virtualDir.Properties["AppFriendlyName"][0] = virtualDirName;
			virtualDir.Properties["EnableDefaultDoc"][0] = true;
			virtualDir.Properties["DefaultDoc"][0] = "default.aspx,default.html,default.htm";

			if (appPoolName!=null)
				virtualDir.Invoke("AppCreate3", new object[3] { APP_RUN_MODE_POOL, appPoolName, false });
			else
				virtualDir.Invoke("AppCreate2", new object[1] { APP_RUN_MODE_POOL });

			// Commits run from the directory up to the site entry, so the new application and its
			// properties are saved at each level.
			virtualDir.CommitChanges();
			root.CommitChanges();
			_iisServer.CommitChanges();
			virtualDir.Close();
			root.Close();
		}

		public void removeVirtualDirectory(string virtualDirName)
		{
			DirectoryEntry root = _iisServer.Children.Find("Root", "IIsWebVirtualDir");
			root.RefreshCache();
			DirectoryEntry virtualDir;
			try
			{
				virtualDir = root.Children.Find(virtualDirName, "IIsWebVirtualDir");
			}
			catch (Exception ex)
			{
				// Not-found is rethrown with only the message text, so the original exception is
				// not attached.
				throw new Exception("The virtual directory " + virtualDirName + " was not found: " + ex.Message);
			}
			try
			{
				virtualDir.RefreshCache();
				// The application is unloaded and its definition deleted before the directory node
				// is removed from Root.
				virtualDir.Invoke("AppUnload");
				virtualDir.Invoke("AppDelete");
				root.Children.Remove(virtualDir);
				root.CommitChanges();
				_iisServer.CommitChanges();
			}
			catch (Exception ex)
			{
				throw new Exception("Cannot remove virtual directory " + virtualDirName + " : " + ex.Message);
			}
			finally
			{
				virtualDir.Close();
				root.Close();
			}
		}


		/// <summary>
		/// Changing the name affects only later calls that build paths from it; _iisServer stays
		/// bound to the server used at construction.
		/// </summary>
		public string serverName
		{
			get
			{
				return _serverName;
			}
			set
			{
				_serverName = value;
			}
		}
	}
}
