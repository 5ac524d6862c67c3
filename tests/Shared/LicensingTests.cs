/*
 * Checks the licensing library by serializing licences and version files with their own ToString,
 * then reading them back, then checking them. A licence can be read back from a file in a folder,
 * selected by application name. Its check refuses it, with separate messages for validity, product
 * mismatch and expiry. Per-application defaults come from a template, and a version file is
 * checked the same way as a licence.
 */
using System;
using System.IO;
using Shared.Licensing;
using Xunit;

namespace Tests.Shared
{
    public class LicensingTests
    {
        [Fact]
        public void ALicenseFileReadBackIsRefusedByTheCheck()
        {
            // A fresh GUID-named folder ensures the lookup can only find the file written here.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // The licence is written under the file name that getLicenseFromPath finds in the
            // folder.
            File.WriteAllText(Path.Combine(folder, "MeldaLor.license"), CallAlertLicense.license.ToString());

            License license = ApplicationLicenses.getLicenseFromPath(folder, "CallAlert");
            // A parameter the licence lacks comes back from the indexer as null rather than
            // throwing.
            Assert.Equal("30000", license.xmlParameters["phoneCount"].value);
            Assert.Null(license.xmlParameters["portsCount"]);
            // The read-back licence fails the check even for its own application. Asking for
            // another application gives the product message, which names the application asked
            // for.
            Assert.Equal("The license is not valid.", Assert.Throws<Exception>(() => license.check("CallAlert", true)).Message);
            Assert.Equal("The license is not for SA-ERS", Assert.Throws<Exception>(() => license.check("SA-ERS", true)).Message);

            // A licence for another application, or a folder that does not exist, yields null
            // rather than an exception.
            Assert.Null(ApplicationLicenses.getLicenseFromPath(folder, "QuickDial"));
            Assert.Null(ApplicationLicenses.getLicenseFromPath(Path.GetTempPath() + Guid.NewGuid(), "CallAlert"));
        }

        [Fact]
        public void AnExpiredLicenseIsRefusedOnlyWhenExpiryIsChecked()
        {
            // A licence that expired yesterday is built in memory and round-tripped through its
            // XML.
            License license = License.readXmlAsLicense(new License("CallAlert",
                new XMLParameter("Expiration date", "expirationDate", DateTime.Today.AddDays(-1).ToShortDateString())).ToString());
            // With the second argument true, expiry is refused first. With false, expiry is
            // skipped and the check goes on to the validity refusal.
            Assert.StartsWith("The license expired", Assert.Throws<Exception>(() => license.check("CallAlert", true)).Message);
            Assert.Equal("The license is not valid.", Assert.Throws<Exception>(() => license.check("CallAlert", false)).Message);
        }

        [Fact]
        public void DefaultsComeFromTheApplicationsTemplate()
        {
            // The defaults differ per application, 30000 against 100000, and an unknown name
            // throws UnknownLicenseException.
            Assert.Equal("30000", ApplicationLicenses.getParameterDefault("CallAlert", "phoneCount"));
            Assert.Equal("100000", ApplicationLicenses.getParameterDefault("SA-ERS", "phoneCount"));
            Assert.Throws<UnknownLicenseException>(() => ApplicationLicenses.getParameterDefault("Nothing", "phoneCount"));
        }

        [Fact]
        public void AVersionFileIsCheckedLikeALicense()
        {
            // The version string survives the round trip, but the check refuses the file with its
            // own message.
            VersionFile file = VersionFile.readXmlAsVersionFile(new VersionFile("CallAlert", "1.2.3", "01/02/2026").ToString());
            Assert.Equal("1.2.3", file.versionString);
            Assert.Equal("The version file is not valid.", Assert.Throws<Exception>(() => file.check("CallAlert")).Message);
        }
    }
}
