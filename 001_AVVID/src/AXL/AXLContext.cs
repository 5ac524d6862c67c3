/*
 * Holds what every AXLCommand needs to reach a call manager: the ordered server queue that
 * commands rotate on failure, the admin credentials, a logger, and version flags that choose URL
 * forms and message layouts.
 */
using System;
using Shared.Logging;
using System.Collections.Generic;

namespace AVVID.AXL
{
	public class AXLContext
	{
        /// <summary>
        /// Filled in the order of the constructor array; AXLCommand.send and sendRIS dequeue and
        /// re-enqueue entries, so the order shifts as servers fail.
        /// </summary>
        internal Queue<string> axlCallManagers_ = new Queue<string>();
		internal string cmAdminUser_;
		internal string cmAdminPassword_;
		internal Logger logger_;
		internal bool callManagerVer6_;
        internal bool callManagerVer5_;
		internal bool callManagerVerCME_;
        internal bool cucm10OrGreater_;
        internal Guid serverId_;
        internal string axlVersion_;

        /// <summary>
        /// This older form sets serverId but leaves cucm10OrGreater_ false and axlVersion_ null.
        /// </summary>
        [Obsolete]
        public AXLContext(string[] axlCallManagers, string cmAdminUser,string cmAdminPassword, Logger logger, bool callManagerVer5, bool callManagerVerCME, Guid serverId)
		{
			callManagerVerCME_ = callManagerVerCME;
            callManagerVer5_ = callManagerVer5;
			foreach(string axlCallManager in axlCallManagers)
			{
				axlCallManagers_.Enqueue(axlCallManager);
			}
			
			cmAdminUser_ = cmAdminUser;
			cmAdminPassword_ = cmAdminPassword;
			logger_ = logger;
			serverId_ = serverId;
        }

        /// <summary>
        /// serverId_ is set to Guid.Empty here; neither constructor sets callManagerVer6_.
        /// </summary>
        public AXLContext(string[] axlCallManagers, string cmAdminUser, string cmAdminPassword, Logger logger, bool callManagerVer5, bool callManagerVerCME, bool cucm10OrGreater, string axlVersion)
        {
            callManagerVerCME_ = callManagerVerCME;
            callManagerVer5_ = callManagerVer5;
            cucm10OrGreater_ = cucm10OrGreater;
            foreach (string axlCallManager in axlCallManagers)
            {
                axlCallManagers_.Enqueue(axlCallManager);
            }
			
			
            cmAdminUser_ = cmAdminUser;
            cmAdminPassword_ = cmAdminPassword;
            logger_ = logger;
            serverId_ = Guid.Empty;
            axlVersion_ = axlVersion;
        }
	}
}
