/*
 * Plain data holder for one phone record; fields start empty or at Guid.Empty, except
 * callingSearchSpaceName, which defaults to Default.
 */
using System;

using Shared.Setup;

namespace AVVID.AXL
{
	public class Phone
	{
		#region Attributes
		public int ctiid;
		public System.Guid pkid = System.Guid.Empty;
		public string name = "";
		public string description = "";
		public string model = "";
		public string phoneClass = "";
		public string devicePoolName = "";
		public string callingSearchSpaceName = "Default";
		#endregion

		public Phone()
		{
		}
	}
}
