// Stand-in for SA-Announce's web service (SAAnnounceAPI.asmx under /SA-Announce/api/ of this
// machine's web server; SA-Announce can't be had here), compiled by ASP.NET from App_Code and
// served beside the site by the same mono-fastcgi-server4. It answers the two SOAP calls CallAlert
// makes: GetGroupsiPhone lists the groups of groups.xml in the application's folder, and
// DispatchEAOverride runs an emergency alert of one of those groups, given its security code, by
// appending a line (group id, start, override text) to alerts.txt there. The credentials are not
// checked.
using System.IO;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;

namespace SAAnnounce
{
    public class Group
    {
        public int groupId;
        public string name;
        public string type;
        public string securityCode;
    }

    [WebService(Namespace = "http://meldalor.com/SA-Announce/")]
    public class SAAnnounceAPI : WebService
    {
        private static Group[] groups()
        {
            using (StreamReader reader = new StreamReader(HttpRuntime.AppDomainAppPath + "groups.xml"))
            {
                return (Group[])new XmlSerializer(typeof(Group[]), new XmlRootAttribute("groups")).Deserialize(reader);
            }
        }

        [WebMethod]
        public Group[] GetGroupsiPhone(string userName, string password)
        {
            return groups();
        }

        [WebMethod]
        public string DispatchEAOverride(int id, string securityCode, string userName, string password, string start, string overrideText)
        {
            foreach (Group group in groups())
            {
                if (group.groupId == id && group.type == "EmergencyAlert" && group.securityCode == securityCode)
                {
                    File.AppendAllText(HttpRuntime.AppDomainAppPath + "alerts.txt", id + "\t" + start + "\t" + overrideText + "\n");
                    return "Success";
                }
            }
            return "Error: no emergency alert group " + id + " with that security code";
        }
    }
}
