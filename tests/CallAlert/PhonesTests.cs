/*
 * Drives the Phones page through a logged-in Browser and checks the results against the Device
 * table, which device() reads by name with a parameterized query. Each test starts from phones(),
 * which calls Utils.refreshCMData(true) before logging in and loading the page. The tests share
 * the database and the licence file path with the other classes in the CallAlert collection, which
 * xUnit runs one after another rather than in parallel.
 */
using System.Data;
using System.IO;
using CallAlert;
using Shared.DB;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class PhonesTests
    {
        private static Browser phones()
        {
            Utils.refreshCMData(true);
            Browser browser = new Browser().logIn();
            browser.get("Phones.aspx");
            return browser;
        }

        /// <summary>
        /// Returns the first Device row with that name; Rows[0] throws IndexOutOfRangeException
        /// when no device has the name, so a missing device fails the test here.
        /// </summary>
        private static DataRow device(string name)
        {
            return DBTools.getDataTable(Configuration.sqlConnectionString, "select * from Device where name = @name",
                new System.Data.SqlClient.SqlParameter("@name", name)).Rows[0];
        }

        [Fact]
        public void TheLicenceMessageShowsAndThePhonesStillList()
        {
            // No licence file, then one that reads invalid.
            Browser browser = phones();
            Assert.Contains("Could not find file", browser.page);
            // The licence is written next to the site's configuration and deleted in the finally
            // block, so a failed page load cannot leave it behind for later tests that expect the
            // file to be missing.
            string licence = Path.Combine(Configuration.path, "MeldaLor.license");
            File.WriteAllText(licence, global::Shared.Licensing.CallAlertLicense.license.ToString());
            try
            {
                browser.get("Phones.aspx");
            }
            finally
            {
                File.Delete(licence);
            }
            Assert.Contains("The license is not valid.", browser.page);
            // Each phone is listed as "extension - device name", and a device with two lines
            // appears once per line: SEP001122334455 shows up under both *55 and 1001.
            Assert.Contains(">*55 - SEP001122334455<", browser.page);
            Assert.Contains(">1001 - SEP001122334455<", browser.page);
            Assert.Contains(">1002 - SEPAABBCCDDEEFF<", browser.page);
            Assert.DoesNotContain("CIPCOPERATOR", browser.page);
        }

        [Fact]
        public void TheListIsFilteredByExtension()
        {
            Browser browser = phones();
            // The filter matches partial extensions: 100 keeps 1001 and 1002 and drops *55, while
            // the full 1002 below also drops 1001.
            string page = browser.post("__EVENTTARGET=filterButton", "extensionFilter", "100");
            Assert.Contains(">1001 - SEP001122334455<", page);
            Assert.Contains(">1002 - SEPAABBCCDDEEFF<", page);
            Assert.DoesNotContain("*55", page);

            page = browser.post("__EVENTTARGET=filterButton", "extensionFilter", "1002");
            Assert.Contains(">1002 - SEPAABBCCDDEEFF<", page);
            Assert.DoesNotContain("1001 - ", page);
        }

        [Fact]
        public void APickedPhoneIsSavedShownAgainAndItsFieldsCleared()
        {
            Browser browser = phones();
            // The drop-down's item value is the device's pkid followed by a semicolon, so the
            // lobby phone is picked by posting that same form.
            string lobby = device("SEPAABBCCDDEEFF")["pkid"] + ";";
            browser.post("__EVENTTARGET=cmbPhone", "cmbPhone", lobby);
            browser.post("__EVENTTARGET=savePhoneInfoButton", "txtLocation", "Lobby", "txtManager", "Ann", "txtMedicalInfo", "AED at desk", "txtMiscellaneous", "Night bell");
            DataRow saved = device("SEPAABBCCDDEEFF");
            Assert.Equal("Lobby", saved["location"]);
            Assert.Equal("Ann", saved["manager"]);
            Assert.Equal("AED at desk", saved["medicalInfo"]);
            Assert.Equal("Night bell", saved["miscellaneous"]);
            // Concatenating with an empty string turns a DBNull location into "", so the other
            // phone is checked whether or not it has a location.
            Assert.NotEqual("Lobby", device("SEP001122334455")["location"] + "");

            // Picking another phone and back shows what was saved.
            Assert.DoesNotContain("value=\"Lobby\"", browser.post("__EVENTTARGET=cmbPhone", "cmbPhone", device("SEP001122334455")["pkid"] + ";"));
            string page = browser.post("__EVENTTARGET=cmbPhone", "cmbPhone", lobby);
            Assert.Contains("value=\"Lobby\"", page);
            Assert.Contains("value=\"Night bell\"", page);

            // Clear only empties the boxes; Save then stores them empty.
            page = browser.post("__EVENTTARGET=clearDatafieldsButton");
            Assert.Contains("Please click the \"Save Phone Info\" button", page);
            Assert.DoesNotContain("value=\"Lobby\"", page);
            Assert.Equal("Lobby", device("SEPAABBCCDDEEFF")["location"]);
            // No fields are posted, so the cleared boxes are what gets saved.
            browser.post("__EVENTTARGET=savePhoneInfoButton");
            Assert.Equal("", device("SEPAABBCCDDEEFF")["location"]);
            Assert.Equal("", device("SEPAABBCCDDEEFF")["miscellaneous"]);
        }
    }
}
