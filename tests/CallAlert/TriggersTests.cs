/*
 * Drives the Triggers page and checks triggers and their action links through TriggersDb and
 * TriggerActionsDb. The internal helpers create a message action, create an active trigger from
 * 1001 to 911 linked to given actions, and read back which actions a trigger has selected. Tests
 * use them to set up rows directly and to verify what the page saved. Each row a test creates is
 * deleted in a finally block, since the CallAlert collection shares one database across its test
 * classes.
 */
using System;
using System.Data;
using System.IO;
using CallAlert;
using CallAlert.DataModel;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class TriggersTests
    {
        private static Browser triggers()
        {
            Browser browser = new Browser().logIn();
            browser.get("Triggers.aspx");
            return browser;
        }

        /// <summary>
        /// Returns the id of a new MessagePhone action aimed at 2001; callers delete it with
        /// ActionsDb.delete.
        /// </summary>
        internal static int newAction(string label)
        {
            ActionsDs.ActionsRow action = new ActionsDs().Actions.NewActionsRow();
            action.actionLabel = label;
            action.actionType = "MessagePhone";
            action.phoneNumber = "2001";
            return ActionsDb.insert(action);
        }

        /// <summary>
        /// Each action id is linked after the insert, because the link needs the trigger's id; with
        /// no ids given, the trigger has no actions.
        /// </summary>
        internal static int newTrigger(string name, params int[] actions)
        {
            TriggersDs.TriggersRow trigger = new TriggersDs().Triggers.NewTriggersRow();
            trigger.isActive = true;
            trigger.triggerName = name;
            trigger.sourcePhoneNumber = "1001";
            trigger.targetPhoneNumber = "911";
            int id = TriggersDb.insert(trigger);
            foreach (int action in actions)
                TriggerActionsDb.addTriggerAction(id, action);
            return id;
        }

        internal static string selectedActions(int trigger)
        {
            // Keeps only rows with isSelected = 1, sorted by label, so the result is stable: Fire
            // desk and Guard desk both selected give "Fire desk;Guard desk;", and none gives an
            // empty string.
            DataView view = new DataView(TriggerActionsDb.getByTrigger(trigger), "isSelected = 1", "actionLabel", DataViewRowState.CurrentRows);
            string labels = "";
            foreach (DataRowView row in view)
                labels += row["actionLabel"] + ";";
            return labels;
        }

        /// <summary>
        /// Returns the id of the first trigger with exactly that name, or -1 when none has it,
        /// which the delete test relies on.
        /// </summary>
        private static int idOf(string name)
        {
            foreach (TriggersDs.TriggersRow row in TriggersDb.getAll())
                if (row.triggerName == name)
                    return row.trigger_id;
            return -1;
        }

        [Fact]
        public void TheLicenceMessageShowsAndThePageStillWorks()
        {
            // A trigger is created first so the list is not empty and the first entry can be
            // checked as selected.
            int trigger = newTrigger("Licence check");
            try
            {
                // No licence file: the check fails on reading it.
                Browser browser = triggers();
                Assert.Contains("Could not find file", browser.page);
                // The first trigger from TriggersDb.getAll is the one the page selects on load.
                Assert.Contains("<option selected=\"selected\" value=\"" + TriggersDb.getAll()[0].trigger_id + "\">", browser.page);

                File.WriteAllText(Path.Combine(Configuration.path, "MeldaLor.license"), global::Shared.Licensing.CallAlertLicense.license.ToString());
                try
                {
                    browser.get("Triggers.aspx");
                    Assert.Contains("The license is not valid.", browser.page);
                    // With the licence message shown, the selected trigger's name still fills the
                    // name box.
                    Assert.Contains("value=\"" + TriggersDb.getAll()[0].triggerName + "\"", browser.page);
                }
                finally
                {
                    File.Delete(Path.Combine(Configuration.path, "MeldaLor.license"));
                }
            }
            finally
            {
                TriggersDb.delete(trigger);
            }
        }

        [Fact]
        public void ATriggerIsCreatedWithTheActionsMovedIntoIt()
        {
            int fire = newAction("Fire desk"), guard = newAction("Guard desk");
            try
            {
                Browser browser = triggers();
                browser.post("__EVENTTARGET=newTriggerButton");
                Assert.Contains("New Trigger Name", browser.page);
                Assert.Contains(">Fire desk - Message a Phone</option>", browser.page);

                // The form is cancelled and opened again before any moves, so the trigger is built
                // from a second new-trigger form.
                browser.post("__EVENTTARGET=cancelAddButton");
                browser.post("__EVENTTARGET=newTriggerButton");
                // Moves add to and remove from the right list: Fire desk and Guard desk go in,
                // then Guard desk comes out, so only Fire desk should be saved.
                browser.post("__EVENTTARGET=addItemButton", "lbLeft", fire.ToString());
                browser.post("__EVENTTARGET=addItemButton", "lbLeft", guard.ToString());
                browser.post("__EVENTTARGET=removeItemButton", "lbRight", guard.ToString());
                browser.post("__EVENTTARGET=addTriggerButton", "triggerName", "Emergency call", "sourcePhoneNumber", "1001", "targetPhoneNumber", "911");
                Assert.Contains("Please restart the service after adding a Trigger.", browser.page);

                // The new trigger's id is looked up by its name, then checked as the selected
                // option.
                int trigger = idOf("Emergency call");
                Assert.Contains("<option selected=\"selected\" value=\"" + trigger + "\">Emergency call</option>", browser.page);
                Assert.Equal("911", TriggersDb.getById(trigger).targetPhoneNumber);
                Assert.Equal("Fire desk;", selectedActions(trigger));
                TriggersDb.delete(trigger);
            }
            finally
            {
                ActionsDb.delete(fire);
                ActionsDb.delete(guard);
            }
        }

        [Fact]
        public void ATriggerIsPickedAndSavedWithActionsMovedInAndOut()
        {
            int fire = newAction("Fire desk"), guard = newAction("Guard desk");
            // Both triggers link Fire desk, so the test can check that editing the second one
            // leaves the first alone.
            int first = newTrigger("A first trigger", fire), second = newTrigger("Second trigger", fire);
            try
            {
                Browser browser = triggers();
                browser.post("__EVENTTARGET=triggersList", "triggersList", second.ToString());
                Assert.Contains("value=\"Second trigger\"", browser.page);

                browser.post("__EVENTTARGET=addItemButton", "lbLeft", guard.ToString());
                browser.post("__EVENTTARGET=removeItemButton", "lbRight", fire.ToString());
                // Moving Guard desk in and Fire desk out before saving must leave the second
                // trigger with only Guard desk, while the first keeps Fire desk.
                browser.post("__EVENTTARGET=saveTriggerButton", "triggerName", "Night trigger", "sourcePhoneNumber", "1002");
                Assert.Contains("Please restart the service after updating a Trigger.", browser.page);
                Assert.Contains("<option selected=\"selected\" value=\"" + second + "\">Night trigger</option>", browser.page);
                Assert.Equal("1002", TriggersDb.getById(second).sourcePhoneNumber);
                Assert.Equal("Guard desk;", selectedActions(second));
                Assert.Equal("Fire desk;", selectedActions(first));
            }
            finally
            {
                TriggersDb.delete(first);
                TriggersDb.delete(second);
                ActionsDb.delete(fire);
                ActionsDb.delete(guard);
            }
        }

        [Fact]
        public void ATriggerIsCopiedAndDeleted()
        {
            int fire = newAction("Fire desk");
            int trigger = newTrigger("Lobby", fire);
            try
            {
                Browser browser = triggers();
                browser.post("__EVENTTARGET=triggersList", "triggersList", trigger.ToString());
                browser.post("__EVENTTARGET=copyTriggerButton");
                // The copy is named "Copy of" followed by the original name and is selected after
                // copying.
                int copy = idOf("Copy of Lobby");
                Assert.Contains("<option selected=\"selected\" value=\"" + copy + "\">Copy of Lobby</option>", browser.page);
                Assert.Equal("Fire desk;", selectedActions(copy));

                browser.post("__EVENTTARGET=deleteTriggerButton");
                Assert.Contains("Please restart the service after deleting a Trigger.", browser.page);
                Assert.DoesNotContain("Copy of Lobby", browser.page);
                Assert.Equal(-1, idOf("Copy of Lobby"));
                // Deleting the trigger also drops its action links, so none remain selected for
                // its id.
                Assert.Equal("", selectedActions(copy));
            }
            finally
            {
                TriggersDb.delete(trigger);
                ActionsDb.delete(fire);
            }
        }
    }
}
