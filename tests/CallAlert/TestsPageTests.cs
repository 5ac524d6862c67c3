/*
 * Drives the Tests page, which lists the phones, filters them by extension and runs a test against
 * the database or the picked phone. tests() calls the same data refresh as the Phones tests before
 * logging in, so the three devices named here are present.
 */
using System.Net;
using CallAlert;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class TestsPageTests
    {
        private static Browser tests()
        {
            Utils.refreshCMData(true);
            Browser browser = new Browser().logIn();
            browser.get("Tests.aspx");
            return browser;
        }

        [Fact]
        public void ThePhonesAreListedAndFilteredByExtension()
        {
            Browser browser = tests();
            Assert.Contains(">SEPAABBCCDDEEFF ( 1002 )</option>", browser.page);
            Assert.Contains("SEP001122334455 ( ", browser.page);
            Assert.DoesNotContain("CIPCOPERATOR (", browser.page);

            string page = browser.post("applyFilter", "extensionFilter", "1002");
            Assert.Contains("<option value=\"127.0.0.2\">SEPAABBCCDDEEFF ( 1002 )</option>", page);
            Assert.DoesNotContain("SEP001122334455 ( ", page);
        }

        [Fact]
        public void TheDatabaseTestReportsTheConnection()
        {
            Assert.Contains("Database Connection successful.", tests().post("btnRunTest"));
        }

        [Fact]
        public void ThePickedPhoneIsToldToShowTheTestPage()
        {
            Browser browser = tests();
            browser.post("applyFilter", "extensionFilter", "1002");
            Assert.Contains("You should see the word \"Test\" displayed on SEPAABBCCDDEEFF ( 1002 ).", browser.post("btnRunTest"));
            // The text served at the picked phone's address must contain the test output request
            // and its XML, showing the page reached that address.
            string record = new WebClient().DownloadString("http://127.0.0.2/");
            Assert.Contains("/CallAlert/PhoneServices/Output.aspx?t=Test <CiscoIPPhoneText><Title>CallAlert</Title><Text>Test</Text></CiscoIPPhoneText>", record);
        }

        [Fact]
        public void TheTapiDevicesTabListsTheLineDevicesAndTheKnownOnesAreCounted()
        {
            Assert.Contains("<li>SEP001122334455</li><li>SEPAABBCCDDEEFF</li><li>CIPCOPERATOR</li>", tests().page);
            // The count includes CIPCOPERATOR, which the phone lists leave out.
            Assert.Equal(3, Configuration.numberOfPhones);
        }
    }
}
