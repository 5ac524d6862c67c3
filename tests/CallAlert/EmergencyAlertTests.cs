/*
 * Checks the emergency-alert action type through the actions page and the alert runner. A
 * logged-in Browser switches an action's type with auto-postbacks, picks a group from a list whose
 * option values join a group id and its security code, and saves; then both the stored row and the
 * page drawn again are compared. One test swaps groups.xml for a file with only a paging group and
 * restores it in finally. The last test calls the runner in Utils directly and reads the file of
 * alerts that were run.
 */
using System;
using System.IO;
using System.Linq;
using CallAlert;
using CallAlert.DataModel;
using Xunit;

namespace Tests.CallAlert
{
    /// <summary>
    /// SA-Announce's emergency alerts (its stand-in, stubs/SAAnnounce, lists the groups of
    /// www/SA-Announce/groups.xml in the state folder and records the alerts it runs in alerts.txt).
    /// </summary>
    [Collection("CallAlert")]
    public class EmergencyAlertTests
    {
        /// <summary>
        /// The folder that holds groups.xml and alerts.txt under the fixture's state path.
        /// </summary>
        private readonly string saAnnounce_;

        public EmergencyAlertTests(CallAlertHost host)
        {
            saAnnounce_ = Path.Combine(host.state, "www/SA-Announce");
        }

        /// <summary>
        /// SingleOrDefault gives null for a label that isn't found and throws when two listed
        /// actions share it, so each test deletes its action again.
        /// </summary>
        private static ActionsDs.ActionsRow stored(string label)
        {
            return ActionsDb.getAll().Cast<ActionsDs.ActionsRow>().SingleOrDefault(a => a.actionLabel == label);
        }

        [Fact]
        public void AnEmergencyAlertActionIsAddedWithASAAnnounceGroupThenSavedAndShownAgain()
        {
            Browser browser = new Browser().logIn();
            browser.get("Actions.aspx");
            // Both controls post back as __EVENTTARGET; actionType is also set as a field so that
            // the server sees the newly chosen type.
            browser.post("__EVENTTARGET=newActionButton");
            browser.post("__EVENTTARGET=actionType", "actionType", "EmergencyAlert");
            // An option value has the form id:code, so "14:2580" is stored as group 14 with code
            // 2580, as the asserts below expect.
            Assert.Contains("value=\"12:4711\">Evacuate the building</option>", browser.page);
            Assert.Contains("<option value=\"14:2580\">Lock the doors</option>", browser.page);
            Assert.DoesNotContain("All speakers", browser.page);

            // The label and the group are changed; every other field goes back as the page drew
            // it.
            browser.post("__EVENTTARGET=addActionButton", "actionLabel", "Lock down", "emergencyAlerts", "14:2580");
            Assert.Contains("Please restart the service after adding an Action.", browser.page);
            ActionsDs.ActionsRow action = stored("Lock down");
            Assert.Equal("EmergencyAlert", action.actionType);
            Assert.Equal(14, action.saannounceEA_id);
            Assert.Equal("2580", action.saannounceEASecurityCode);
            // The template path is expected to be Alert.inc.
            Assert.Equal("Alert.inc", action.emergencyAlertTemplatePath);
            Assert.Contains("<option selected=\"selected\" value=\"EmergencyAlert\">", browser.page);
            Assert.Contains("<option selected=\"selected\" value=\"14:2580\">Lock the doors</option>", browser.page);

            // Only the group changes; the label and type are posted back from the page.
            browser.post("__EVENTTARGET=saveActionButton", "emergencyAlerts", "12:4711");
            Assert.Contains("Please restart the service after modifying an Action.", browser.page);
            Assert.Equal(12, stored("Lock down").saannounceEA_id);
            Assert.Equal("4711", stored("Lock down").saannounceEASecurityCode);
            Assert.Contains("<option selected=\"selected\" value=\"12:4711\">Evacuate the building</option>", browser.page);
            ActionsDb.delete(action.action_id);
        }

        [Fact]
        public void WithNoEmergencyAlertGroupTheActionIsSavedWithNone()
        {
            string groups = File.ReadAllText(Path.Combine(saAnnounce_, "groups.xml"));
            // The only group here has type Paging, so the list is expected to offer only the
            // placeholder with value 0.
            File.WriteAllText(Path.Combine(saAnnounce_, "groups.xml"), "<groups><Group><groupId>20</groupId><name>All speakers</name><type>Paging</type><securityCode /></Group></groups>");
            ActionsDs.ActionsRow action = new ActionsDs().Actions.NewActionsRow();
            action.actionLabel = "Alert the wardens";
            // Inserted as a Mail action and switched to EmergencyAlert on the page.
            action.actionType = "Mail";
            action.action_id = ActionsDb.insert(action);
            try
            {
                Browser browser = new Browser().logIn();
                browser.get("Actions.aspx");
                // Posting the list with the action's id selects that action.
                browser.post("__EVENTTARGET=actionsList", "actionsList", action.action_id.ToString());
                browser.post("__EVENTTARGET=actionType", "actionType", "EmergencyAlert");
                Assert.Contains("<option selected=\"selected\" value=\"0\">*** No E.A. Groups Found ***</option>", browser.page);
                Assert.Contains("No SA-Announce Emergency Alert Groups found.", browser.page);

                browser.post("__EVENTTARGET=saveActionButton");
                Assert.Contains("Please restart the service after modifying an Action.", browser.page);
                Assert.Equal("EmergencyAlert", stored("Alert the wardens").actionType);
                // Saving with the placeholder stores group 0 and an empty code.
                Assert.Equal(0, stored("Alert the wardens").saannounceEA_id);
                Assert.Equal("", stored("Alert the wardens").saannounceEASecurityCode);
                Assert.Contains("<option selected=\"selected\" value=\"0\">*** No E.A. Groups Found ***</option>", browser.page);
            }
            finally
            {
                File.WriteAllText(Path.Combine(saAnnounce_, "groups.xml"), groups);
                ActionsDb.delete(action.action_id);
            }
        }

        [Fact]
        public void SAAnnounceRunsAnAlertOnlyWithItsGroupsSecurityCode()
        {
            string alerts = Path.Combine(saAnnounce_, "alerts.txt");
            // ToLower makes the check hold for any capitalisation; a wrong code is expected to run
            // nothing and write no alerts file.
            Assert.DoesNotContain("success", Utils.runSAAnnounceEAGroup("12", "1111", "admin", "adminpass", "true", "Fire drill").ToLower());
            Assert.False(File.Exists(alerts));

            Assert.Contains("Success", Utils.runSAAnnounceEAGroup("12", "4711", "admin", "adminpass", "true", "Fire drill"));
            // One line per alert, with the group id, the "true" argument and the message separated
            // by tabs.
            Assert.Equal(new[] { "12\ttrue\tFire drill" }, File.ReadAllLines(alerts));
            // Removed so that the next run's check for no file starts true.
            File.Delete(alerts);
        }
    }
}
