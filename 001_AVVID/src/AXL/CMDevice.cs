/*
 * Registration record for one device; its default ip and status match the values
 * SelectCMDeviceCommand writes when it marks a device unregistered.
 */
namespace AVVID.AXL
{
    public class CMDevice
    {
        public string name = "";
        public string ip = "UNKNOWN";
        public string status = "UnRegistered";
        public int timeStamp;
        public string cucmNodeName = "unknown";
        public bool registered;
        public bool returned;

        public CMDevice()
        {
        }
    }
}
