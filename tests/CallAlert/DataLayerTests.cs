/*
 * Calls the site's data-access classes directly against the database of the site the collection
 * fixture starts, instead of going through pages. Each test writes its own rows, reads them back
 * through the same classes and undoes what it changed: actions and triggers are deleted, history
 * is cleared, the licence file is removed, and the version flags switched for older call managers
 * are put back in a finally block. All tests in the collection share one database and registry and
 * run one after another, so counts such as three devices or 31 sounds hold only while the other
 * tests leave that state as they found it.
 */
using System;
using System.Data;
using System.Linq;
using CallAlert;
using CallAlert.DataModel;
using Shared.Modules.PhoneMessages;
using Shared.DB;
using Xunit;

namespace Tests.CallAlert
{
    /// <summary>
    /// The collection ties this class to CallAlertHost, so the site is started once before the
    /// collection's first test and stopped after its last.
    /// </summary>
    [Collection("CallAlert")]
    public class DataLayerTests
    {
        /// <summary>
        /// Builds an unsaved row in a fresh dataset, filled with what an email action needs; the
        /// caller inserts it and keeps the id that insert returns.
        /// </summary>
        private static ActionsDs.ActionsRow newAction(string label)
        {
            ActionsDs.ActionsRow action = new ActionsDs().Actions.NewActionsRow();
            action.actionLabel = label;
            action.actionType = "Email";
            action.mailAddress = "ops@example.org";
            return action;
        }

        [Fact]
        public void ActionsTriggersTheirLinksAndSoundsAreKept()
        {
            ActionsDs.ActionsRow action = newAction("Page the lobby");
            // insert returns the new id, which is written back into the row so that update and
            // getById address the same record.
            action.action_id = ActionsDb.insert(action);
            action.phoneNumber = "1002";
            ActionsDb.update(action);
            Assert.Equal("1002", ActionsDb.getById(action.action_id).phoneNumber);
            // getAll is expected to list the new action with isActive set, the flag that delete
            // clears further down.
            Assert.Contains(ActionsDb.getAll().Cast<ActionsDs.ActionsRow>(), a => a.actionLabel == "Page the lobby" && a.isActive);

            TriggersDs.TriggersRow trigger = new TriggersDs().Triggers.NewTriggersRow();
            trigger.triggerName = "911 from lobby";
            trigger.sourcePhoneNumber = "1002";
            trigger.targetPhoneNumber = "911";
            trigger.isActive = true;
            trigger.trigger_id = TriggersDb.insert(trigger);
            trigger.targetPhoneNumber = "9911";
            TriggersDb.update(trigger);
            Assert.Equal("9911", TriggersDb.getById(trigger.trigger_id).targetPhoneNumber);

            // The link is expected to make the action count as used, and getByTrigger returns it
            // as a row with isSelected equal to 1.
            TriggerActionsDb.addTriggerAction(trigger.trigger_id, action.action_id);
            Assert.True(TriggerActionsDb.isActionUsed(action.action_id));
            DataRow link = TriggerActionsDb.getByTrigger(trigger.trigger_id).Select("action_id = " + action.action_id)[0];
            Assert.Equal(1, Convert.ToInt32(link["isSelected"]));
            // removeActionsForTrigger drops the trigger's links, so the action is no longer used.
            TriggerActionsDb.removeActionsForTrigger(trigger.trigger_id);
            Assert.False(TriggerActionsDb.isActionUsed(action.action_id));

            // Deleting only marks them inactive; an action or trigger that isn't there is refused.
            ActionsDb.delete(action.action_id);
            TriggersDb.delete(trigger.trigger_id);
            Assert.DoesNotContain(ActionsDb.getAll().Cast<ActionsDs.ActionsRow>(), a => a.action_id == action.action_id);
            // getById still finds the deleted action, with isActive cleared, while getAll leaves
            // it out.
            Assert.False(ActionsDb.getById(action.action_id).isActive);
            Assert.DoesNotContain(TriggersDb.getAll().Cast<TriggersDs.TriggersRow>(), t => t.trigger_id == trigger.trigger_id);
            // ThrowsAny accepts any exception type, so the test does not pin which one delete
            // raises for an id with no row.
            Assert.ThrowsAny<Exception>(() => ActionsDb.delete(99999));
            Assert.ThrowsAny<Exception>(() => TriggersDb.delete(99999));

            // The 31 standard sounds can't be deleted; one a user added can.
            Assert.Equal(31, SoundsDb.getAll().Count);
            // Deleting a standard sound, here by index 5, leaves it defined.
            SoundsDb.delete("KotoEffect.raw", 5);
            Assert.True(SoundsDb.isSoundDefined("KotoEffect.raw"));
            SoundsDb.add("Siren.raw");
            // The 31 standard sounds take indices 0 to 30, so the added sound is the 32nd entry at
            // index 31, the index then passed to delete.
            Assert.Equal("Siren.raw", SoundsDb.getAll()[31].soundFile);
            SoundsDb.delete("Siren.raw", 31);
            Assert.False(SoundsDb.isSoundDefined("Siren.raw"));
        }

        [Fact]
        public void HistoryIsListedNewestFirstAndAMessageIsStoredAndPulled()
        {
            // The earlier time is inserted first, yet getAll returns the later one at index 0,
            // which shows that the list is sorted newest first and not kept in insertion order.
            DBTools.executeNonQuery(Configuration.sqlConnectionString, "insert into History (alertTime) values (@t1); insert into History (alertTime) values (@t2)",
                new System.Data.SqlClient.SqlParameter("@t1", new DateTime(2026, 1, 1)), new System.Data.SqlClient.SqlParameter("@t2", new DateTime(2026, 2, 1)));
            Assert.Equal(new DateTime(2026, 2, 1), HistoryDb.getAll()[0].alertTime);
            HistoryDb.deleteAll();
            Assert.Equal(0, HistoryDb.getAll().Count);

            // getDbUrl stores the text and returns the viewer address for it, built on the base
            // that is passed in.
            string url = MessageFactory.getDbUrl(Configuration.sqlConnectionString, "http://127.0.0.1/CallAlert", "Fire in <lobby> & stairs");
            // The id follows the 11 characters of "message_id="; an address ending in
            // "message_id=42" gives 42.
            int id = int.Parse(url.Substring(url.IndexOf("message_id=") + 11));
            Assert.Equal("http://127.0.0.1/CallAlert/Shared/Modules/PhoneMessages/ViewMessage.aspx?source=db&message_id=" + id, url);
            // The stored XML escapes <, > and & in the message text.
            Assert.Equal("<CiscoIPPhoneText><Text>Fire in &lt;lobby&gt; &amp; stairs</Text></CiscoIPPhoneText>", PhoneMessagesDb.getMessageXml(id));
            // A second message is expected to get a larger id than the first.
            Assert.True(MessageFactory.getMessageId(Configuration.sqlConnectionString, "second") > id);
        }
    
        /// <summary>
        /// Looks a device up by name and takes the first row, so a name with no device fails the
        /// test here.
        /// </summary>
        private static DeviceDs.DeviceRow phone(string name)
        {
            return DeviceDb.get(new System.Data.SqlClient.SqlParameter("@name", name))[0];
        }

        [Fact]
        public void PhonesAreRefreshedFromACm5CallManagerWithTheirLinesAndAddresses()
        {
            // With the default flags the refresh goes to the version 5 call manager the fixture
            // runs.
            Utils.refreshCMData(true);

            Assert.Equal(3, DeviceDb.get().Count);
            DeviceDs.DeviceRow reception = phone("SEP001122334455");
            Assert.Equal("127.0.0.2", reception.ipAddress_);
            // A phone with no address found keeps the literal UNKNOWN.
            Assert.Equal("UNKNOWN", phone("CIPCOPERATOR").ipAddress_);
            Assert.Equal(2, DevicePoolDb.get().Count);
            Assert.Equal("Internal calls", CallingSearchSpaceDb.get()[0].description);
            // The numbers are sorted before they are compared, so the test does not depend on the
            // order NumPlanDb returns them in.
            Assert.Equal(new[] { "*55", "1001", "1002" }, NumPlanDb.get().Cast<NumPlanDs.NumPlanRow>().Select(n => n.dNOrPattern).OrderBy(n => n));
            Assert.Single(ExtensionMobilityDynamicDb.get());
            // The login row for this phone is found by name even though its pkid is null.
            Assert.True(tblPhoneDb.getRowByNameEM("SEP00000000FFFF").IsNull("pkid"));

            // Lines of the phones that take XML and are registered.
            Assert.Equal(new[] { "*55", "1001", "1002" }, Utils.getPhoneLineList("%").Rows.Cast<DataRow>().Select(r => (string)r["lineNumber"]));
            // getPhoneById takes the pkid of the refreshed device row and returns a table of that
            // phone's details.
            DataTable details = Utils.getPhoneById(reception.pkid);
            Assert.Equal("Reception", details.Rows[0]["description"]);
        }
    
        [Fact]
        public void OlderCallManagersAndCmeAreRefreshedThroughTheirOwnRequests()
        {
            // The flags and the registry value are global state shared with the rest of the
            // collection, so the finally block restores them even when an assertion fails; left
            // switched, the next refresh would take an older call manager's path.
            try
            {
                // CM 4.1: AXL over http, addresses from the devicelistx report.
                Configuration.callManagerVer5 = false;
                Configuration.cucm10OrGreater = false;
                Configuration.cmVersion = "4.1";
                // Set to true for this test and written back to false in finally.
                global::Shared.Registry.write(@"SOFTWARE\MeldaLor\CallAlert", "forceWebLookup", "true");
                Utils.refreshCMData(false);
                Assert.Equal("127.0.0.2", phone("SEPAABBCCDDEEFF").ipAddress_);
                Assert.Equal(3, DeviceNumPlanMapDb.get().Count);

                // Addresses alone, from getallips.asp, and the dynamic data on its own thread.
                DBTools.executeNonQuery(Configuration.sqlConnectionString, "update Device set ipAddress_ = 'UNKNOWN'");
                Utils.doRefreshIPs();
                Assert.Equal("127.0.0.2", phone("SEP001122334455").ipAddress_);

                // CME: every ephone with its lines, from the CME interface.
                Configuration.callManagerVerCME = true;
                Utils.refreshCMData(false);
                DeviceDs.DeviceRow cme = phone("SEP001122334455");
                // The phone's pkid is expected to be the Guid whose first field is 1 and whose
                // other bytes are zero.
                Assert.Equal(new Guid(1, 0, 0, new byte[8]), cme.pkid);
                Assert.Equal(4, Configuration.nextExtId);
                // Only the rows of this phone's pkid are kept, and the phone is expected to have
                // two lines.
                Assert.Equal(new[] { "*55", "1001" }, Utils.getPhoneLineList("%").Rows.Cast<DataRow>().Where(r => (Guid)r["pkid"] == cme.pkid).Select(r => (string)r["lineNumber"]));

                // CM 3 copies the call manager's tables through a linked server, which this SQL
                // Server doesn't have.
                Assert.Contains("Could not find server 'CCM CallAlert'", Assert.ThrowsAny<Exception>(() => Utils.doReloadPhonesFromCallManagerDB()).Message);
            }
            finally
            {
                Configuration.callManagerVerCME = false;
                Configuration.callManagerVer5 = true;
                Configuration.cucm10OrGreater = true;
                Configuration.cmVersion = "10.0";
                global::Shared.Registry.write(@"SOFTWARE\MeldaLor\CallAlert", "forceWebLookup", "false");
            }
        }
    
        [Fact]
        public void TemplatesAndSettingsAreReadAndWritten()
        {
            // Alert.inc is expected to be the only template.
            Assert.Equal(new[] { "Alert.inc" }, Utils.getTemplates());
            // install.sh stored the passwords through the setters, encrypted.
            Assert.Equal(Tests.AVVID.CallManagerHost.Password, Configuration.cmAdminPassword);
            // The raw registry value, read with an empty default, must differ from the plain
            // password that the getter returns.
            Assert.NotEqual(Tests.AVVID.CallManagerHost.Password, global::Shared.Registry.read(@"SOFTWARE\MeldaLor\CallAlert", "cmAdminPassword", ""));
            Assert.Equal(new[] { "127.0.0.3" }, Configuration.axlCallManagers);
            Assert.Equal("127.0.0.5", Configuration.sqlFullServerName);
            Configuration.refreshCMDataHours = 6;
            // The setter's value reads back unchanged, while refreshMonitoredPhonesMinutes is
            // expected to stay at 720.
            Assert.Equal(6, Configuration.refreshCMDataHours);
            Assert.Equal(720, Configuration.refreshMonitoredPhonesMinutes);
        }

        [Fact]
        public void TheLicenceCheckRefusesAMissingAndAnUnverifiedLicence()
        {
            // ThrowsAny lets an IOException or any subclass of it pass when there is no licence
            // file.
            Assert.ThrowsAny<System.IO.IOException>(() => Utils.checkApplicationLicense(true));
            string file = System.IO.Path.Combine(Configuration.path, "MeldaLor.license");
            // Writes the licence text to the install path so that the check finds a file.
            System.IO.File.WriteAllText(file, global::Shared.Licensing.CallAlertLicense.license.ToString());
            try
            {
                // Assert.Throws requires the exact type Exception, so a subclass would fail here.
                Assert.Equal("The license is not valid.", Assert.Throws<Exception>(() => Utils.checkApplicationLicense(true)).Message);
                Assert.Equal("", Utils.getCustomerName());
            }
            finally
            {
                // The file is removed in finally so that the next check, and later tests, find no
                // licence.
                System.IO.File.Delete(file);
            }
            Assert.Equal("The license file was not found.", Assert.Throws<Exception>(() => Utils.getMaintEndDate()).Message);
        }
    }
}
