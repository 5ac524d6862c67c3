/*
 * Exercises the Templates page, which edits files in the Template folder under Configuration.path,
 * and checks that folder and the Actions table after each step. file() builds paths inside the
 * folder, and newAction() inserts an e-mail action naming a template, so renaming or deleting a
 * template that an action uses can be tested. Each file a test creates is removed in a finally
 * block. File.Delete does nothing for a missing file, so the cleanup works whether the test
 * stopped before or after creating the file.
 */
using System;
using System.IO;
using CallAlert;
using CallAlert.DataModel;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class TemplatesTests
    {
        private static string file(string name)
        {
            // Paths are joined, not normalized, so a name such as ../MeldaLor.license reaches the
            // folder above Template, where the other page tests put the licence file.
            return Path.Combine(Configuration.path, "Template", name);
        }

        private static Browser templates()
        {
            Browser browser = new Browser().logIn();
            browser.get("Templates.aspx");
            return browser;
        }

        private static int newAction(string mailTemplatePath)
        {
            ActionsDs.ActionsRow action = new ActionsDs().Actions.NewActionsRow();
            action.actionLabel = "Mail " + mailTemplatePath;
            action.actionType = "Email";
            action.mailAddress = "ops@example.org";
            action.mailTemplatePath = mailTemplatePath;
            // Returns the new action's id, which the caller must pass to ActionsDb.delete when
            // done.
            return ActionsDb.insert(action);
        }

        [Fact]
        public void TheLicenceMessageShowsAndThePageStillWorks()
        {
            // No licence file: the check fails on reading it.
            Browser browser = templates();
            Assert.Contains("Could not find file", browser.page);
            // Alert.inc is the template selected on first load, and its text is shown alongside
            // the licence message.
            Assert.Contains("<option selected=\"selected\" value=\"Alert.inc\">", browser.page);
            Assert.Contains("Call alert: an alert was triggered.", browser.page);

            File.WriteAllText(file("../MeldaLor.license"), global::Shared.Licensing.CallAlertLicense.license.ToString());
            try
            {
                browser.get("Templates.aspx");
                Assert.Contains("The license is not valid.", browser.page);
                Assert.Contains("Call alert: an alert was triggered.", browser.page);
            }
            finally
            {
                File.Delete(file("../MeldaLor.license"));
            }
        }

        [Fact]
        public void ATemplateIsCreatedPickedAndCopied()
        {
            try
            {
                Browser browser = templates();
                browser.post("__EVENTTARGET=newTemplateButton");
                Assert.Contains("New Template Name: ", browser.page);
                // A name containing a slash is refused with a message.
                Assert.Contains("Invalid template name.", browser.post("__EVENTTARGET=addTemplateButton", "templateName", "a/b.inc"));
                browser.post("__EVENTTARGET=addTemplateButton", "templateName", "Fire drill.inc", "content", "Fire drill at noon.");
                Assert.Contains("Please restart the service after adding new a Template.", browser.page);
                Assert.Contains("<option selected=\"selected\" value=\"Fire drill.inc\">", browser.page);
                // The posted content is written to the file exactly, with nothing added.
                Assert.Equal("Fire drill at noon.", File.ReadAllText(file("Fire drill.inc")));

                // Picking another template loads its text into the editor in place of the new one.
                browser.post("__EVENTTARGET=phoneTemplates", "phoneTemplates", "Alert.inc");
                Assert.Contains("Call alert: an alert was triggered.", browser.page);
                Assert.DoesNotContain("Fire drill at noon.", browser.page);

                browser.post("__EVENTTARGET=copyTemplateButton");
                Assert.Contains("<option selected=\"selected\" value=\"Copy of Alert.inc\">", browser.page);
                // The copy is named "Copy of" plus the picked name and has the same text, which
                // may gain leading whitespace, hence the TrimStart.
                Assert.Equal(File.ReadAllText(file("Alert.inc")), File.ReadAllText(file("Copy of Alert.inc")).TrimStart());
                // A second copy leaves the first, and its edits, in place.
                File.WriteAllText(file("Copy of Alert.inc"), "Edited copy.");
                browser.post("__EVENTTARGET=phoneTemplates", "phoneTemplates", "Alert.inc");
                Assert.Contains("A file aleady exists with that name.", browser.post("__EVENTTARGET=copyTemplateButton"));
                Assert.Equal("Edited copy.", File.ReadAllText(file("Copy of Alert.inc")));

                // The folder lists files unsorted (here: Alert, Fire drill, Copy of Alert).
                browser.post("__EVENTTARGET=newTemplateButton");
                // The existing-name check ignores case: alert.inc collides with Alert.inc, and
                // copy of alert.inc with Copy of Alert.inc, whose content is then left as it was.
                Assert.Contains("A file aleady exists with that name.", browser.post("__EVENTTARGET=addTemplateButton", "templateName", "alert.inc"));
                Assert.Contains("A file aleady exists with that name.", browser.post("__EVENTTARGET=addTemplateButton", "templateName", "copy of alert.inc", "content", "Lost."));
                Assert.NotEqual("Lost.", File.ReadAllText(file("Copy of Alert.inc")));
            }
            finally
            {
                File.Delete(file("Fire drill.inc"));
                File.Delete(file("Copy of Alert.inc"));
            }
        }

        [Fact]
        public void ATemplateIsSavedAndRenamedAndTheActionsUsingItFollow()
        {
            File.WriteAllText(file("Drill.inc"), "Drill.");
            int action = newAction("Drill.inc");
            try
            {
                Browser browser = templates();
                browser.post("__EVENTTARGET=phoneTemplates", "phoneTemplates", "Drill.inc");
                // Saving under the same name rewrites the file with the posted content and asks
                // for a service restart.
                browser.post("__EVENTTARGET=saveTemplateButton", "content", "Drill at noon.");
                Assert.Contains("Please restart the service after modifying a Template.", browser.page);
                Assert.Equal("Drill at noon.", File.ReadAllText(file("Drill.inc")));

                // Posting a new name renames the file and changes the mailTemplatePath of the
                // action that used the old name, so the action follows the rename.
                browser.post("__EVENTTARGET=saveTemplateButton", "templateName", "Noon drill.inc");
                Assert.Contains("<option selected=\"selected\" value=\"Noon drill.inc\">", browser.page);
                Assert.False(File.Exists(file("Drill.inc")));
                // The renamed file may gain leading whitespace, so it is trimmed before comparing.
                Assert.Equal("Drill at noon.", File.ReadAllText(file("Noon drill.inc")).TrimStart());
                Assert.Equal("Noon drill.inc", ActionsDb.getById(action).mailTemplatePath);

                // A rename onto another template's name is refused.
                string alert = File.ReadAllText(file("Alert.inc"));
                Assert.Contains("A file aleady exists with that name.", browser.post("__EVENTTARGET=saveTemplateButton", "templateName", "Alert.inc"));
                // The refused rename leaves both files and the action's path as they were.
                Assert.Equal(alert, File.ReadAllText(file("Alert.inc")));
                Assert.True(File.Exists(file("Noon drill.inc")));
                Assert.Equal("Noon drill.inc", ActionsDb.getById(action).mailTemplatePath);
            }
            finally
            {
                ActionsDb.delete(action);
                File.Delete(file("Drill.inc"));
                // Both names are deleted, because the rename may or may not have happened if a
                // step failed.
                File.Delete(file("Noon drill.inc"));
            }
        }

        [Fact]
        public void ATemplateInUseIsNotDeleted()
        {
            File.WriteAllText(file("Used.inc"), "Used.");
            int action = newAction("Used.inc");
            try
            {
                Browser browser = templates();
                browser.post("__EVENTTARGET=phoneTemplates", "phoneTemplates", "Used.inc");
                // While an action names the template, the delete is refused and the file stays.
                Assert.Contains("This template is used in at least one Action and cannot be deleted.", browser.post("__EVENTTARGET=deleteTemplateButton"));
                Assert.True(File.Exists(file("Used.inc")));

                // Once the only action naming it is gone, the same delete removes both the file
                // and its list entry.
                ActionsDb.delete(action);
                browser.post("__EVENTTARGET=deleteTemplateButton");
                Assert.DoesNotContain("Used.inc", browser.page);
                Assert.False(File.Exists(file("Used.inc")));
            }
            finally
            {
                File.Delete(file("Used.inc"));
            }
        }
    }
}
