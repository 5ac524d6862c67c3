/*
 * Drives two setup wizard pages with no person at the screen. The Dialogs helper polls the open
 * forms on a Windows Forms timer. It records and closes each message box and hands any other modal
 * dialog to a callback, which can fill it in. The tests call validateFields on the call manager
 * address page and on the administrator page, then compare the message texts the pages raised.
 * Dialogs must exist before the step that opens a dialog, and disposing it stops the polling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Shared.Setup.Forms;
using Xunit;

namespace Tests.Shared
{
    /// <summary>
    /// A user answering the dialogs a form opens: each message box is read and closed; another
    /// dialog goes to answer, when given.
    /// </summary>
    public class Dialogs : IDisposable
    {
        /// <summary>
        /// Message box texts in the order they were closed; the tests read them with Single or
        /// Last.
        /// </summary>
        public readonly List<string> shown = new List<string>();
        /// <summary>
        /// A Windows Forms timer ticks through the message loop, so it still fires while a modal
        /// dialog runs its own loop, which is exactly when boxes need closing.
        /// </summary>
        private readonly Timer timer_ = new Timer { Interval = 100 };

        public Dialogs(Action<Form> answer = null)
        {
            timer_.Tick += (sender, e) =>
            {
                // The forms are copied to an array first because closing one changes
                // Application.OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // The message box form and its private msgbox_text field are matched by name
                    // through reflection, so this depends on the internals of the runtime's
                    // MessageBox.
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        shown.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                        form.Close();
                    }
                    else if (answer != null && form.Modal)
                        answer(form);
                }
            };
            timer_.Start();
        }

        public void Dispose()
        {
            timer_.Dispose();
        }
    }

    public class SetupFormsTests
    {
        [Fact]
        public void CallManagerAddressesAreResolvedUnknownOnesReportedAndDuplicatesDropped()
        {
            // The page is never shown; validateFields works on its controls directly.
            CMsFormBase page = new CMsFormBase();
            using (Dialogs user = new Dialogs())
            {
                page.Controls["callManager1"].Text = "localhost";
                page.Controls["callManager2"].Text = "no.such.host.invalid";
                page.Controls["callManager3"].Text = "127.0.0.1";
                page.Controls["callManager4"].Text = "127.0.0.7";
                Assert.True(page.validateFields());
                Assert.Equal(new[] { "127.0.0.1", "127.0.0.7", "", "", "" }, Enumerable.Range(1, 5).Select(i => page.Controls["callManager" + i].Text));
                Assert.Equal(new[] { "Unknown address no.such.host.invalid." }, user.shown);

                for (int i = 1; i <= 5; i++)
                    page.Controls["callManager" + i].Text = "";
                // With every field empty, validation fails and shows its own message.
                Assert.False(page.validateFields());
                Assert.Equal("Please enter at least one valid call manager address.", user.shown.Last());
            }
        }

        [Fact]
        public void TheAdministratorMustBeGivenAndThePasswordTypedTwice()
        {
            CallManagerAuthenticationForm page = new CallManagerAuthenticationForm();
            // The callback captures this variable, so changing it later changes what the
            // confirmation dialog receives.
            string typedAgain = "secret";
            using (Dialogs user = new Dialogs(dialog =>
            {
                // Fills the confirmation dialog's password box and confirms it.
                dialog.Controls["passwordBox"].Text = typedAgain;
                ((Button)dialog.Controls["btnOK"]).PerformClick();
            }))
            {
                // The leave handler is private, so it is invoked by reflection to act as focus
                // leaving the password box, which opens the confirmation dialog.
                MethodInfo leave = typeof(CallManagerAuthenticationForm).GetMethod("cmAdminPassword_Leave", BindingFlags.NonPublic | BindingFlags.Instance);
                page.Controls["cmAdminUser"].Text = "admin";
                // A user name without a password is refused with a single message.
                Assert.False(page.validateFields());
                Assert.Equal("Please enter data in all fields before going to the next step.", user.shown.Single());

                page.Controls["cmAdminPassword"].Text = "secret";
                // The confirmation matches, so the password is kept and the page validates.
                leave.Invoke(page, new object[] { null, EventArgs.Empty });
                Assert.Equal("secret", page.Controls["cmAdminPassword"].Text);
                Assert.True(page.validateFields());

                typedAgain = "other";
                page.Controls["cmAdminPassword"].Text = "changed";
                // This time the confirmation differs, so the field is cleared and a mismatch
                // message is shown.
                leave.Invoke(page, new object[] { null, EventArgs.Empty });
                Assert.Equal("", page.Controls["cmAdminPassword"].Text);
                Assert.Equal("The password was not the same. Please try again.", user.shown.Last());
            }
        }
    }
}
