using System.IO;

namespace Shared.Licensing
{
    /// <summary>
    /// The license templates of the known applications, and the license file an installation keeps.
    /// </summary>
    public class ApplicationLicenses
    {
        private const string LICENSE_FILE_NAME = "MeldaLor.license";

        /// <summary>
        /// A new evaluation template of the application; an unknown name throws
        /// UnknownLicenseException.
        /// </summary>
        private static License getLicenseTemplate(string applicationName)
        {
            switch (applicationName)
            {
                case AnnounceLicense.applicationName: return AnnounceLicense.license;
                case AppendixLicense.applicationName: return AppendixLicense.license;
                case BroadcastManagerLicense.applicationName: return BroadcastManagerLicense.license;
                case CallAlertLicense.applicationName: return CallAlertLicense.license;
                case ErsLicense.applicationName: return ErsLicense.license;
                case PhoneInventoryLicense.applicationName: return PhoneInventoryLicense.license;
                case QuickDialLicense.applicationName: return QuickDialLicense.license;
                case SAInformLicense.applicationName: return SAInformLicense.license;
            }
            throw new UnknownLicenseException("There is no license for the application " + applicationName);
        }

        /// <summary>
        /// The template's value of the parameter, or null when the template has no such parameter.
        /// </summary>
        public static string getParameterDefault(string applicationName, string parameterName)
        {
            XMLParameter parameter = getLicenseTemplate(applicationName).xmlParameters[parameterName];
            return parameter == null ? null : parameter.value;
        }

        /// <summary>
        /// The license file in installPath, read but not checked; null when there is none, or it is
        /// for another application.
        /// </summary>
        public static License getLicenseFromPath(string installPath, string applicationName)
        {
            string path = Path.Combine(installPath, LICENSE_FILE_NAME);
            if (!File.Exists(path))
                return null;

            License license = License.readXmlAsLicense(File.ReadAllText(path));
            return license.applicationName == applicationName ? license : null;
        }
    }
}
