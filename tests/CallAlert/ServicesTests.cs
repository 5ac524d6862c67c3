/*
 * Drives the Services page while logged in and checks each action against the database, HistoryDb
 * or the page served on a later visit. selected() pulls the chosen value of a drop-down out of raw
 * HTML, so the states of several lists can be compared as sequences. The trace-level test changes
 * settings that outlive the request, so its finally block posts the starting values back before it
 * ends.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CallAlert;
using Shared.DB;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class ServicesTests
    {
        private static Browser services()
        {
            Browser browser = new Browser().logIn();
            browser.get("Services.aspx");
            return browser;
        }

        private static string lobbyDescription()
        {
            return DBTools.getDataTable(Configuration.sqlConnectionString, "select description from Device where name = 'SEPAABBCCDDEEFF'").Rows[0][0].ToString();
        }

        private static string selected(string page, string list)
        {
            // Takes the value of the first option marked selected after the list's name, matching
            // across line breaks because of Singleline; a failed match returns an empty string,
            // not an exception.
            return Regex.Match(page, list + "\"[^>]*>.*?<option selected=\"selected\" value=\"(?<v>[^\"]*)\"", RegexOptions.Singleline).Groups["v"].Value;
        }

        [Fact]
        public void TheServiceStateAndEveryServiceButtonShowTheServiceManagersError()
        {
            // No Windows service manager here: Mono's ServiceController throws, and the page shows its message.
            const string error = "serviceError\">The method or operation is not implemented.</span>";
            Browser browser = services();
            Assert.Contains(error, browser.page);
            Assert.Contains("ctlStartButton\" disabled=\"disabled\"", browser.page);
            Assert.Contains("ctlStopButton\" disabled=\"disabled\"", browser.page);
            foreach (string button in new[] { "ctlStartButton", "ctlStopButton", "ctlRestartButton", "ctlRefreshButton" })
                Assert.Contains(error, browser.post("__EVENTTARGET=" + button));
        }

        [Fact]
        public void PhonesAreReadAgainFromTheCallManager()
        {
            Browser browser = services();
            // The description is overwritten first, so finding Lobby afterwards proves the refresh
            // rewrote it instead of leaving the old value in place.
            DBTools.executeNonQuery(Configuration.sqlConnectionString, "update Device set description = 'Old name' where name = 'SEPAABBCCDDEEFF'");
            Assert.Contains("Phone info successfully read from CallManager.", browser.post("__EVENTTARGET=refreshPhonesButton"));
            Assert.Equal("Lobby", lobbyDescription());
        }

        [Fact]
        public void TheAlertHistoryIsDeleted()
        {
            // One row is inserted so the delete has something to remove; the count of zero that
            // follows then covers every row, not just this one.
            DBTools.executeNonQuery(Configuration.sqlConnectionString, "insert into History (alertTime) values (@t)",
                new System.Data.SqlClient.SqlParameter("@t", new DateTime(2026, 3, 1)));
            services().post("__EVENTTARGET=deleteHistoryButton");
            Assert.Equal(0, HistoryDb.getAll().Count);
        }

        [Fact]
        public void TheTraceLevelsAndTheSiteLogSeverityAreSet()
        {
            string[] lists = { "consoleMinErrorLevel", "fileMinErrorLevel", "outputDebugMinErrorLevel", "webSiteMinErrorLevel" };
            string[] chosen = { "DETAILED", "ALL", "ERROR", "Warning" };
            string[] before = { "SIGNIFICANT", "SIGNIFICANT", "NONE", "Error" };
            Browser browser = services();
            // The starting values are checked first, since they are what the finally block
            // restores.
            Assert.Equal(before, lists.Select(list => selected(browser.page, list)));
            try
            {
                // Each list is posted with itself as the event target, one change per postback,
                // the way a change to that list alone would be posted.
                for (int i = 0; i < lists.Length; i++)
                    browser.post("__EVENTTARGET=" + lists[i], lists[i], chosen[i]);

                // A new visit reads the levels back from the registry and the severity from the settings.
                string page = services().page;
                Assert.Equal(chosen, lists.Select(list => selected(page, list)));
            }
            finally
            {
                for (int i = 0; i < lists.Length; i++)
                    browser.post("__EVENTTARGET=" + lists[i], lists[i], before[i]);
                // Mono writes a changed registry key to disk 3 s later; the levels put back must be what stays.
                System.Threading.Thread.Sleep(3500);
            }
        }
    }
}
