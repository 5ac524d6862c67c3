/*
 * Process-wide singleton that keeps a SelectCMDeviceCollection, keyed by the AXL admin user name,
 * across polls. GetChangedDevices creates the collection on first use or merges new names into it,
 * then runs its commands and returns the changed devices as an array.
 */
using System;
using System.Collections;

using AVVID.AXL;

namespace AVVID.AXLManager
{
	public class SelectCMDeviceManager
	{
        #region Singleton Implementation
        private static SelectCMDeviceManager instance_ = new SelectCMDeviceManager();

        private SelectCMDeviceManager()
        {
        }

        /// <summary>
        /// An explicit static constructor makes the instance_ initializer run at the first use of
        /// the type rather than at an earlier time chosen by the runtime.
        /// </summary>
        static SelectCMDeviceManager()
        {
        }

        public static SelectCMDeviceManager Instance
        {
            get { return instance_; }
        }

        
        #endregion

        
        Hashtable collections = new Hashtable();

        private string messages = string.Empty;
        public string Messages
        {
            get
            {
                return messages;
            }
        }

        public void ResetCMDeviceManager()
        {
		    collections = new Hashtable();
        }

        public void SetUnknown(string deviceName, string key)
        {
            if (collections.ContainsKey(key))
            {
                ((SelectCMDeviceCollection)collections[key]).SetUnknown(deviceName);
            }
        }

        public CMDevice[] GetChangedDevices(AXLContext axlContext, ArrayList names, bool useStateInfo)
        {	
            ArrayList devicesChanged = new ArrayList();
            messages = String.Empty;

			string cmAdminUserName = axlContext.cmAdminUser_;
			
            // An unseen user name first clears every stored collection, so only one is kept, and
            // switching users discards the previous poll state.
            if (!collections.ContainsKey(cmAdminUserName))
            {
                ResetCMDeviceManager();
                SelectCMDeviceCollection c = new SelectCMDeviceCollection();
                c.SetAXLContext(axlContext);
                c.SetUseStateInfo(useStateInfo);
                c.AddNewCommands(names);
                collections.Add(cmAdminUserName, c);
            }
            else
            {   //Update names
                ((SelectCMDeviceCollection)collections[cmAdminUserName]).UpdateNames(names);
            }

            // For an existing collection, the axlContext and useStateInfo passed in this call are
            // not applied; it keeps those from when it was created.
            devicesChanged = ((SelectCMDeviceCollection)collections[cmAdminUserName]).ExecuteCommands();

            return (CMDevice[])devicesChanged.ToArray(typeof(CMDevice));
        }

        /// <summary>
        /// Polls every stored collection without adding names; because of the reset above, there is
        /// at most one.
        /// </summary>
        public CMDevice[] GetAllChangedDevices()
        {
            ArrayList devicesChanged = new ArrayList();
            foreach (object o in collections.Values)
            {
                SelectCMDeviceCollection collection = o as SelectCMDeviceCollection;
                if (collection != null)
                {
                    devicesChanged.AddRange(collection.ExecuteCommands());
                }
            }

            return (CMDevice[])devicesChanged.ToArray(typeof(CMDevice));

        }



    }
}
