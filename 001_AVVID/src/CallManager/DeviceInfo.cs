/*
 * Holds a device name and IP address, stored exactly as passed.
 */
namespace AVVID.CallManager
{
	public class DeviceInfo
	{
		public string name;
		public string ip;
		public DeviceInfo( string name, string ip )
		{
			this.name = name;
			this.ip = ip;
		}
	}
}
