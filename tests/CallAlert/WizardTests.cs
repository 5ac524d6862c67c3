/*
 * Tests the trigger wizard in two ways: through the browser for what the licence check lets
 * through, and by building step controls in-process and calling their methods for what it blocks.
 * build creates each control field a step declares and registers it under the field's name. open
 * then runs bindOnce, picks a list entry and fires that list's _Changed handler, while choose,
 * type, get and call stand in for user input and button events. The tests create their own actions
 * and triggers through TriggersTests and delete them in finally blocks.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using CallAlert;
using CallAlert.DataModel;
using CallAlert.Modules.TriggerWizard;
using Xunit;

namespace Tests.CallAlert
{
    /// <summary>
    /// The wizard's steps 1 and 2 check the licence, and every licence here reads invalid: through
    /// the page they refuse; their jobs are run behind the check, by calling the code that runs
    /// after it in this process as the page would.
    /// </summary>
    [Collection("CallAlert")]
    public class WizardTests
    {
        /// <summary>
        /// Action links are removed before the trigger itself, so none are left pointing at a
        /// deleted trigger.
        /// </summary>
        private static void deleteTrigger(int trigger)
        {
            TriggerActionsDb.removeActionsForTrigger(trigger);
            TriggersDb.delete(trigger);
        }

        private static ActionsDs.ActionsRow stored(string label)
        {
            // SingleOrDefault gives null when no action has the label, which the delete checks
            // rely on, and throws if two actions share the label.
            return ActionsDb.getAll().Cast<ActionsDs.ActionsRow>().SingleOrDefault(a => a.actionLabel == label);
        }

        /// <summary>
        /// The page's list named id, with its options.
        /// </summary>
        private static string list(Browser browser, string id)
        {
            // The name must end in "$" plus id, so only a list whose last name segment is exactly
            // id matches; a missing list fails the test with its id.
            Match select = Regex.Match(browser.page, @"<select name=""[^""]*\$" + id + @""".*?</select>", RegexOptions.Singleline);
            Assert.True(select.Success, id + " is not on the page");
            return select.Value;
        }

        /// <summary>
        /// The step's control with the controls its markup declares, each under its field's name.
        /// </summary>
        private static T build<T>() where T : UserControl, new()
        {
            T step = new T();
            // Only fields declared on T itself are wired, public or not; fields inherited from
            // base classes are left as they are.
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (typeof(Control).IsAssignableFrom(field.FieldType))
                {
                    // Each control is created from the field's own type, so that type needs a
                    // parameterless constructor; its ID is the field name, so FindControl and get
                    // can find it.
                    Control control = (Control)Activator.CreateInstance(field.FieldType);
                    control.ID = field.Name;
                    // Adding the control to step.Controls places it in the step's tree, which
                    // FindControl searches.
                    step.Controls.Add(control);
                    field.SetValue(step, control);
                }
            return step;
        }

        /// <summary>
        /// Calls the step's method (a handler gets no sender and no arguments).
        /// </summary>
        private static void call(Control step, string method)
        {
            MethodInfo m = step.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An array of nulls sized to the parameter count passes (null, null) to an event
            // handler and nothing to a parameterless method. GetMethod returns null for an unknown
            // name and throws when the name is overloaded.
            m.Invoke(step, new object[m.GetParameters().Length]);
        }

        private static T get<T>(Control step, string id) where T : Control
        {
            // FindControl returns null for an unknown id, and the cast then yields null rather
            // than throwing.
            return (T)step.FindControl(id);
        }

        /// <summary>
        /// The user's choice in the step's list, as the browser posts it back.
        /// </summary>
        private static void choose(Control step, string list, string value)
        {
            DropDownList choices = get<DropDownList>(step, list);
            // ClearSelection comes first, since a loaded DropDownList already has a selected item
            // and two selected items fail at render. FindByValue returns null for an unknown
            // value, which throws on the next line.
            choices.ClearSelection();
            choices.Items.FindByValue(value).Selected = true;
        }

        /// <summary>
        /// The step as a request finds it: its lists loaded by the code after the licence check
        /// (bindOnce), then the user's choice in list, with its handler.
        /// </summary>
        private static T open<T>(string list, string value) where T : UserControl, new()
        {
            T step = build<T>();
            // bindOnce must come before choose, because the chosen value has to exist among the
            // loaded items.
            call(step, "bindOnce");
            choose(step, list, value);
            // The handler name is built from the list's name; for example, "triggersList" calls
            // triggersList_Changed.
            call(step, list + "_Changed");
            return step;
        }

        private static void type(Control step, string id, string text)
        {
            get<TextBox>(step, id).Text = text;
        }

        [Fact]
        public void StepsOneAndTwoShowTheLicenceErrorAndLoadNothing()
        {
            // No logIn here, and step 1 still shows the licence message with an empty trigger
            // list.
            Browser browser = new Browser();
            browser.get("CallAlert.aspx");
            Assert.Contains("MeldaLor.license", browser.page);
            Assert.DoesNotContain("<option", list(browser, "triggersList"));

            // Step 2 shows the same message and leaves all three of its lists empty.
            browser.get("CallAlert.aspx?step=2");
            Assert.Contains("MeldaLor.license", browser.page);
            Assert.DoesNotContain("<option", list(browser, "actionsList"));
            Assert.DoesNotContain("<option", list(browser, "actionType"));
            Assert.DoesNotContain("<option", list(browser, "soundToPlay"));
        }

        [Fact]
        public void StepThreeMovesActionsInAndOutAndPreviousSavesThem()
        {
            // Both actions are created before the try block, so the finally block can delete them
            // whatever fails.
            int fire = TriggersTests.newAction("Wizard fire"), guard = TriggersTests.newAction("Wizard guard");
            try
            {
                // No trigger can be picked at step 1, so the session's trigger is none (0).
                Browser browser = new Browser();
                // Step 3 opens directly from its query string, and lbLeft offers each action as
                // its label followed by " - Message a Phone".
                browser.get("CallAlert.aspx?step=3");
                Assert.Contains(">Wizard fire - Message a Phone</option>", list(browser, "lbLeft"));
                Assert.DoesNotContain("<option", list(browser, "lbRight"));

                // Adding fire and guard and then removing fire leaves only guard on the right.
                browser.post("btnAdd", "lbLeft", fire.ToString());
                browser.post("btnAdd", "lbLeft", guard.ToString());
                browser.post("btnRemove", "lbRight", fire.ToString());
                Assert.Contains(">Wizard fire - Message a Phone</option>", list(browser, "lbLeft"));
                Assert.Contains(">Wizard guard - Message a Phone</option>", list(browser, "lbRight"));

                // previousButton saves the right-hand list for trigger 0 and goes to step 2, whose
                // actionsList replaces the step-3 lists. The saved list reads as each label
                // followed by a semicolon.
                browser.post("previousButton");
                Assert.Equal("Wizard guard;", TriggersTests.selectedActions(0));
                Assert.Contains("actionsList", browser.page);
                Assert.DoesNotContain("lbLeft", browser.page);
            }
            finally
            {
                // Trigger 0's links are removed first, then the two actions.
                TriggerActionsDb.removeActionsForTrigger(0);
                ActionsDb.delete(fire);
                ActionsDb.delete(guard);
            }
        }

        [Fact]
        public void BehindTheCheckATriggerIsPickedSavedDeletedAndCreated()
        {
            int fire = TriggersTests.newAction("Wizard fire");
            // created stays -1 until a trigger is made, so the finally block deletes it only when
            // one exists.
            int trigger = TriggersTests.newTrigger("Wizard lobby", fire), created = -1;
            // Gives the step code a current request and an in-process session with a 20-minute
            // timeout, since the test has no real page request.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/CallAlert/CallAlert.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("wizard", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            try
            {
                // Opening the existing trigger sets TriggerStep.trigger_id and fills the edit
                // fields from the stored trigger, including source number 1001.
                TriggerStep step = open<TriggerStep>("triggersList", trigger.ToString());
                Assert.Equal(trigger, TriggerStep.trigger_id);
                Assert.Equal("Wizard lobby", get<TextBox>(step, "triggerName").Text);
                Assert.Equal("1001", get<TextBox>(step, "sourcePhoneNumber").Text);
                type(step, "triggerName", "Wizard hall");
                type(step, "targetPhoneNumber", "912");
                // Saving shows the warning label, renames the trigger's entry in the list and
                // writes the new target number.
                step.save();
                Assert.True(get<Label>(step, "warning").Visible);
                Assert.Equal("Wizard hall", get<DropDownList>(step, "triggersList").SelectedItem.Text);
                Assert.Equal("912", TriggersDb.getById(trigger).targetPhoneNumber);

                step = open<TriggerStep>("triggersList", trigger.ToString());
                // Delete keeps the trigger's row but marks it inactive. It also clears its
                // actions, drops it from the list, resets trigger_id to 0 and hides the edit
                // panel.
                call(step, "delete_onClick");
                Assert.False(TriggersDb.getById(trigger).isActive);
                Assert.Equal("", TriggersTests.selectedActions(trigger));
                Assert.Null(get<DropDownList>(step, "triggersList").Items.FindByValue(trigger.ToString()));
                Assert.Equal(0, TriggerStep.trigger_id);
                Assert.False(get<Panel>(step, "editPanel").Visible);

                // The NEW entry starts a trigger. Saving it stores the typed source number and
                // sets trigger_id to the new id, which the list then selects.
                step = open<TriggerStep>("triggersList", "NEW");
                type(step, "triggerName", "Wizard porch");
                type(step, "sourcePhoneNumber", "1003");
                step.save();
                created = TriggerStep.trigger_id;
                Assert.Equal("1003", TriggersDb.getById(created).sourcePhoneNumber);
                Assert.Equal(created.ToString(), get<DropDownList>(step, "triggersList").SelectedValue);

                // A new trigger (-1) is offered every action.
                TriggerActionsStep.Trig_id = -1;
                // loadActionsForCurrentTrigger reads the static Trig_id, so Trig_id is set before
                // the step is built; the action shows in the same label format as on the page.
                TriggerActionsStep actions = build<TriggerActionsStep>();
                actions.loadActionsForCurrentTrigger();
                Assert.Equal("Wizard fire - Message a Phone", actions.lbLeft.Items.FindByValue(fire.ToString()).Text);
            }
            finally
            {
                // Clearing HttpContext.Current keeps the fake request from reaching later code on
                // this thread.
                HttpContext.Current = null;
                deleteTrigger(trigger);
                if (created > 0)
                    deleteTrigger(created);
                ActionsDb.delete(fire);
            }
        }

        [Fact]
        public void BehindTheCheckAnActionsTypeSetsItsPanelsAndItIsSavedAndDeletedButNotWhileATriggerUsesIt()
        {
            int fire = TriggersTests.newAction("Wizard fire");
            // This trigger links fire, so fire counts as in use for the last delete.
            int trigger = TriggersTests.newTrigger("Wizard guard", fire);
            try
            {
                ActionEditor step = open<ActionEditor>("actionsList", "NEW");
                // Each type change is delivered by setting the list and calling
                // actionType_OnChanged. MessagePhone shows its own panel and the sound panel,
                // while Mail shows the mail panel and hides the sound panel.
                choose(step, "actionType", "MessagePhone");
                call(step, "actionType_OnChanged");
                Assert.True(get<Panel>(step, "messagePhonePanel").Visible);
                Assert.True(get<Panel>(step, "soundToPlayPanel").Visible);
                Assert.False(get<Panel>(step, "mailPanel").Visible);
                choose(step, "actionType", "Mail");
                call(step, "actionType_OnChanged");
                Assert.True(get<Panel>(step, "mailPanel").Visible);
                Assert.False(get<Panel>(step, "soundToPlayPanel").Visible);

                type(step, "actionLabel", "Wizard mail");
                type(step, "mailAddress", "desk@example.org");
                // Saving a new action stores its type and address, selects it in the list and
                // shows the warning.
                step.save();
                ActionsDs.ActionsRow mail = stored("Wizard mail");
                Assert.Equal("Mail", mail.actionType);
                Assert.Equal("desk@example.org", mail.mailAddress);
                Assert.Equal(mail.action_id.ToString(), get<DropDownList>(step, "actionsList").SelectedValue);
                Assert.True(get<Label>(step, "warning").Visible);

                // Reopening by id and saving again updates the existing row; a second row with the
                // same label would make stored throw.
                step = open<ActionEditor>("actionsList", mail.action_id.ToString());
                type(step, "mailAddress", "guard@example.org");
                step.save();
                Assert.Equal("guard@example.org", stored("Wizard mail").mailAddress);

                step = open<ActionEditor>("actionsList", mail.action_id.ToString());
                // Deleting an unused action removes both its row and its list entry.
                call(step, "delete_onClick");
                Assert.Null(stored("Wizard mail"));
                Assert.Null(get<DropDownList>(step, "actionsList").Items.FindByValue(mail.action_id.ToString()));

                step = open<ActionEditor>("actionsList", fire.ToString());
                // The phone number 2001 is loaded from the action that newAction created.
                Assert.Equal("2001", get<TextBox>(step, "phoneNumber").Text);
                // The trigger still uses fire, so delete only sets the error text and the row
                // stays.
                call(step, "delete_onClick");
                Assert.Equal("Cannot delete actions in use", get<Label>(step, "errorMessage").Text);
                Assert.NotNull(stored("Wizard fire"));
            }
            finally
            {
                deleteTrigger(trigger);
                ActionsDb.delete(fire);
            }
        }

        [Fact]
        public void BehindTheCheckASoundIsAddedAndDeletedButAStandardOneIsNot()
        {
            int ring = TriggersTests.newAction("Wizard ring");
            try
            {
                ActionEditor step = open<ActionEditor>("actionsList", ring.ToString());
                // Adding a sound shows a reminder that the .raw file must be placed by hand, adds
                // the sound to the list and defines it in the sound table.
                type(step, "soundText", "Chime.raw");
                call(step, "addSound_OnClick");
                Assert.StartsWith("Reminder: The .raw sound file must be manually placed", get<Label>(step, "errorMessage").Text);
                Assert.NotNull(get<DropDownList>(step, "soundToPlay").Items.FindByValue("Chime.raw"));
                Assert.True(SoundsDb.isSoundDefined("Chime.raw"));

                step = open<ActionEditor>("actionsList", ring.ToString());
                choose(step, "soundToPlay", "Chime.raw");
                // Deleting the chosen added sound removes it from the list and from the sound
                // table.
                call(step, "deleteSound_OnClick");
                Assert.Null(get<DropDownList>(step, "soundToPlay").Items.FindByValue("Chime.raw"));
                Assert.False(SoundsDb.isSoundDefined("Chime.raw"));

                step = open<ActionEditor>("actionsList", ring.ToString());
                // Ring2.raw is a standard sound, so the delete leaves it defined.
                choose(step, "soundToPlay", "Ring2.raw");
                call(step, "deleteSound_OnClick");
                Assert.True(SoundsDb.isSoundDefined("Ring2.raw"));

                // On the new-action entry the unsaved input stays.
                step = open<ActionEditor>("actionsList", "NEW");
                type(step, "actionLabel", "Wizard bell");
                type(step, "soundText", "Bell.raw");
                call(step, "addSound_OnClick");
                Assert.StartsWith("Reminder:", get<Label>(step, "errorMessage").Text);
                Assert.Equal("Wizard bell", get<TextBox>(step, "actionLabel").Text);
                // On the NEW entry, the added sound can also be chosen and deleted, leaving
                // neither the definition nor the list item.
                choose(step, "soundToPlay", "Bell.raw");
                call(step, "deleteSound_OnClick");
                Assert.False(SoundsDb.isSoundDefined("Bell.raw"));
                Assert.Null(get<DropDownList>(step, "soundToPlay").Items.FindByValue("Bell.raw"));
            }
            finally
            {
                // The test itself removes Chime.raw and Bell.raw, so only the action needs
                // deleting here.
                ActionsDb.delete(ring);
            }
        }
    }
}
