/*
 * Drives Actions.aspx through a logged-in Browser, posting a postback event through __EVENTTARGET
 * and form fields as name and value pairs. Each test checks both the returned page and the rows in
 * ActionsDb, TriggerActionsDb and SoundsDb. pick stores an action directly, then selects it in the
 * list as a user would. stored reads the table again on each call, so it sees what the page has
 * just written. The class belongs to the CallAlert collection, so xUnit runs it one at a time with
 * the other classes of that collection.
 */
using System;
using System.Linq;
using CallAlert;
using CallAlert.DataModel;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class ActionsTests
    {
        private static ActionsDs.ActionsRow stored(string label)
        {
            // Returns null once no active row has the label. It throws if two rows share one, so
            // each test uses its own labels.
            return ActionsDb.getAll().Cast<ActionsDs.ActionsRow>().SingleOrDefault(a => a.actionLabel == label);
        }

        /// <summary>
        /// An action stored as the page stores one, then the page opened on it as a user picks it.
        /// </summary>
        private static Browser pick(string label, string type)
        {
            // Only the label, type, phone number and sound are set. insert's returned id goes into
            // action_id so the page can be pointed at the row.
            ActionsDs.ActionsRow action = new ActionsDs().Actions.NewActionsRow();
            action.actionLabel = label;
            action.actionType = type;
            action.phoneNumber = "1002";
            action.soundToPlay = "Ring1.raw";
            action.action_id = ActionsDb.insert(action);

            Browser browser = new Browser().logIn();
            browser.get("Actions.aspx");
            // Changing actionsList to the new id loads that action into the form.
            browser.post("__EVENTTARGET=actionsList", "actionsList", action.action_id.ToString());
            return browser;
        }

        [Fact]
        public void AnActionIsCreatedAndAnEmptyNameIsCaughtByTheValidator()
        {
            Browser browser = new Browser().logIn();
            browser.get("Actions.aspx");
            // The add button only works after newActionButton has opened the empty form.
            browser.post("__EVENTTARGET=newActionButton");
            int count = ActionsDb.getAll().Count;

            // An empty name shows the validator's message and stores nothing, so the count stays
            // the same.
            Assert.Contains("Enter the action name", browser.post("__EVENTTARGET=addActionButton", "actionLabel", ""));
            Assert.Equal(count, ActionsDb.getAll().Count);

            // No type is posted, yet the stored row has type Mail and template Alert.inc.
            browser.post("__EVENTTARGET=addActionButton", "actionLabel", "Mail the desk", "mailAddress", "desk@example.org");
            Assert.Contains("Please restart the service after adding an Action.", browser.page);
            ActionsDs.ActionsRow action = stored("Mail the desk");
            Assert.Equal("Mail", action.actionType);
            Assert.Equal("desk@example.org", action.mailAddress);
            Assert.Equal("Alert.inc", action.mailTemplatePath);
            // After adding, the new action is the selected entry in the list.
            Assert.Contains("<option selected=\"selected\" value=\"" + action.action_id + "\">Mail the desk</option>", browser.page);
        }

        [Fact]
        public void ThePageShowsTheLicenceMessageAndAPickedActionsTypeSetsItsPanels()
        {
            Browser browser = pick("Image the lobby", "PhoneImage");
            browser.get("Actions.aspx");
            // Even a plain GET of the page shows the licence message: a missing-file error that
            // names MeldaLor.license.
            Assert.Contains("Could not find file", browser.page);
            Assert.Contains("MeldaLor.license", browser.page);

            // The GET above dropped the selection, so the action is picked again.
            browser.post("__EVENTTARGET=actionsList", "actionsList", stored("Image the lobby").action_id.ToString());
            Assert.Contains("value=\"Image the lobby\"", browser.page);
            Assert.Contains("<option selected=\"selected\" value=\"PhoneImage\">", browser.page);
            Assert.Contains("imageURL", browser.page);
            Assert.Contains("soundToPlay", browser.page);
            // A PhoneImage action shows the image and sound fields but not the mail field;
            // switching the type to Mail below reverses that.
            Assert.DoesNotContain("mailAddress", browser.page);

            browser.post("__EVENTTARGET=actionType", "actionType", "Mail");
            Assert.Contains("mailAddress", browser.page);
            Assert.DoesNotContain("imageURL", browser.page);
            Assert.DoesNotContain("soundToPlay", browser.page);
        }

        [Fact]
        public void AnActionIsSavedAndCopied()
        {
            Browser browser = pick("Message the guard", "MessagePhone");
            // Saving changes only the posted fields, and the new values are read back from the
            // table.
            browser.post("__EVENTTARGET=saveActionButton", "phoneNumber", "2001", "soundToPlay", "Vibe.raw");
            Assert.Contains("Please restart the service after modifying an Action.", browser.page);
            Assert.Equal("2001", stored("Message the guard").phoneNumber);
            Assert.Equal("Vibe.raw", stored("Message the guard").soundToPlay);

            // The copy takes the label "Copy of " plus the original's, keeps the type and phone
            // number, and is shown in the form.
            browser.post("__EVENTTARGET=copyActionButton");
            ActionsDs.ActionsRow copy = stored("Copy of Message the guard");
            Assert.Equal("MessagePhone", copy.actionType);
            Assert.Equal("2001", copy.phoneNumber);
            Assert.Contains("value=\"Copy of Message the guard\"", browser.page);
        }

        [Fact]
        public void AnActionATriggerUsesIsNotDeleted()
        {
            Browser browser = pick("Mail the porter", "Mail");
            int id = stored("Mail the porter").action_id;
            // Links the action to trigger 4242, so the delete below is refused and the row stays.
            TriggerActionsDb.addTriggerAction(4242, id);
            Assert.Contains("Cannot delete action because it's assigned to a Trigger.", browser.post("__EVENTTARGET=deleteActionButton"));
            Assert.NotNull(stored("Mail the porter"));

            // Once the link is removed, the delete succeeds.
            TriggerActionsDb.removeActionsForTrigger(4242);
            Assert.Contains("Please restart the service after deleting an Action.", browser.post("__EVENTTARGET=deleteActionButton"));
            Assert.Null(stored("Mail the porter"));
            // getAll no longer lists the action, but getById still returns it with isActive false.
            Assert.False(ActionsDb.getById(id).isActive);
            Assert.DoesNotContain(">Mail the porter</option>", browser.page);
        }

        [Fact]
        public void ASoundIsAddedAndDeletedButAStandardOneIsNot()
        {
            Browser browser = pick("Ring the porter", "MessageTargetPhone");
            // The new sound is listed on the page and defined in SoundsDb.
            browser.post("__EVENTTARGET=addSoundButton", "soundText", "Gong.raw");
            Assert.Contains("Reminder: The .raw sound file must be manually placed", browser.page);
            Assert.Contains("<option value=\"Gong.raw\">", browser.page);
            Assert.True(SoundsDb.isSoundDefined("Gong.raw"));

            browser.post("__EVENTTARGET=deleteSoundButton", "soundToPlay", "Gong.raw");
            Assert.DoesNotContain("Gong.raw", browser.page);
            Assert.False(SoundsDb.isSoundDefined("Gong.raw"));

            // Ring2.raw is a standard sound: deleting it is refused and it stays defined.
            Assert.Contains("Cannot delete standard sounds.", browser.post("__EVENTTARGET=deleteSoundButton", "soundToPlay", "Ring2.raw"));
            Assert.True(SoundsDb.isSoundDefined("Ring2.raw"));

            // A new action's unsaved input stays while a sound is added.
            browser.post("__EVENTTARGET=newActionButton");
            // The type is set before the sound is added, so the form shows the sound field.
            browser.post("__EVENTTARGET=actionType", "actionType", "MessagePhone");
            // The unsaved name travels in the same post as the new sound and must still be in the
            // form afterwards, with the form still in new-action mode.
            browser.post("__EVENTTARGET=addSoundButton", "actionLabel", "Ring the yard", "soundText", "Bell.raw");
            Assert.Contains("Reminder: The .raw sound file must be manually placed", browser.page);
            Assert.Contains("value=\"Ring the yard\"", browser.page);
            Assert.Contains("New Action Name:", browser.page);
            // Deleting the sound also leaves the unsaved name in place.
            browser.post("__EVENTTARGET=deleteSoundButton", "soundToPlay", "Bell.raw");
            Assert.False(SoundsDb.isSoundDefined("Bell.raw"));
            Assert.Contains("value=\"Ring the yard\"", browser.page);
        }
    }
}
