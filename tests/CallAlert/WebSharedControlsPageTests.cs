/*
 * Drives the shared controls' example page through a logged-in browser and checks both the
 * rendered HTML and the database behind it. example() refreshes the CM data and opens the page.
 * list and selected cut one drop-down's options and its chosen value out of the raw markup, while
 * analog and xmlEnabled read the Device table directly. Each test that changes a stored setting
 * puts it back afterwards, because later tests read the same database and settings.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CallAlert;
using Shared.DB;
using Xunit;

namespace Tests.CallAlert
{
    /// <summary>
    /// 005's controls on their example page, WebShared/Example.aspx.
    /// </summary>
    [Collection("CallAlert")]
    public class WebSharedControlsPageTests
    {
        /// <summary>
        /// Refreshes the CM data before logging in, so the page is rendered from freshly loaded
        /// data; each test calls this once and reuses the returned browser for all its posts.
        /// </summary>
        private static Browser example()
        {
            Utils.refreshCMData(true);
            Browser browser = new Browser().logIn();
            browser.get("WebShared/Example.aspx");
            return browser;
        }

        /// <summary>
        /// The options of the list whose name ends with id, as the page shows them.
        /// </summary>
        private static string list(Browser browser, string id)
        {
            // Matches the first place where id is followed directly by a closing quote, that is,
            // an attribute value ending in id such as a name ending in "$phonesSelector$lbLeft".
            // It skips the rest of that tag and lazily takes everything up to the first </select>.
            // With no match the result is the empty string.
            return Regex.Match(browser.page, Regex.Escape(id) + @"""[^>]*>(?<o>.*?)</select>", RegexOptions.Singleline).Groups["o"].Value;
        }

        private static string selected(Browser browser, string id)
        {
            // Expects ASP.NET's option rendering, with selected="selected" written before value;
            // returns the first such option's value, or the empty string when no option is marked
            // selected.
            return Regex.Match(list(browser, id), @"selected=""selected"" value=""(?<v>[^""]*)""").Groups["v"].Value;
        }

        private static string[] analog()
        {
            // Names of the analog phones that currently have XML turned off, ordered by name so
            // they compare with a fixed array; the filter tests treat this as the set of phones
            // the filter marked.
            return DBTools.getDataTable(Configuration.sqlConnectString, "select name from Device where phoneType = 'Analog Phone' and xmlEnabled = 0 order by name")
                .Rows.Cast<DataRow>().Select(r => (string)r["name"]).ToArray();
        }

        /// <summary>
        /// The page's view state as anyone who has the page can read it.
        /// </summary>
        private static string viewState(Browser browser)
        {
            // Decodes the hidden __VIEWSTATE field from base64 and reads the bytes as UTF-8, so
            // any plain string the controls stored there appears verbatim and a substring check
            // finds it.
            return Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(browser.page, @"id=""__VIEWSTATE"" value=""(?<v>[^""]*)""").Groups["v"].Value));
        }

        private static bool xmlEnabled(string name)
        {
            // Rows[0] throws when no device has that name; Convert.ToBoolean accepts the column
            // whether it comes back as a bool or as an integer.
            return Convert.ToBoolean(DBTools.getDataTable(Configuration.sqlConnectString, "select xmlEnabled from Device where name = @name",
                new System.Data.SqlClient.SqlParameter("@name", name)).Rows[0]["xmlEnabled"]);
        }

        [Fact]
        public void AnalogPhonesAreMarkedByModelAndNameAndTheFilterIsKept()
        {
            Browser browser = example();
            // The connection string the controls keep for their postbacks is not the browser's to read.
            Assert.DoesNotContain(Configuration.sqlConnectString, viewState(browser));
            // Model 30016 and the pattern SEPAA% together mark CIPCOPERATOR and SEPAABBCCDDEEFF;
            // the direct test marks each phone by one criterion alone, so a phone matching either
            // criterion is marked.
            browser.post("applyAnalogPhoneFilterButton", "analogPhonesModelType", "30016", "analogPhoneNamePattern", "SEPAA%");
            try
            {
                Assert.DoesNotContain(Configuration.sqlConnectString, viewState(browser));
                Assert.Equal(new[] { "CIPCOPERATOR", "SEPAABBCCDDEEFF" }, analog());
                // A fresh GET, not the postback's own response, shows that the model and the
                // pattern were stored and are read back when the page loads.
                browser.get("WebShared/Example.aspx");
                Assert.Equal("30016", selected(browser, "analogPhonesModelType"));
                Assert.Contains("value=\"SEPAA%\"", browser.page);
            }
            finally
            {
                // Model 0 with an empty pattern clears the filter; the assertion after the finally
                // block checks that no analog phone is left with XML turned off.
                browser.post("applyAnalogPhoneFilterButton", "analogPhonesModelType", "0", "analogPhoneNamePattern", "");
            }
            Assert.Empty(analog());
        }

        [Fact]
        public void APhoneTypesModelsArePickedAndAppliedToThePhones()
        {
            Browser browser = example();
            // The option with value 30006 carries this label, and it starts in the right-hand list
            // of models kept for the phone type.
            Assert.Contains(">Cisco 7970<", list(browser, "phoneModelsSelector$lbRight"));
            // Once 30006 is moved out and the type is applied, SEPAABBCCDDEEFF loses XML while
            // SEP001122334455 keeps it.
            browser.post("phoneModelsSelector$btnRemove", "phoneModelsSelector$lbRight", "30006");
            browser.post("phoneTypeEditor$apply");
            Assert.False(xmlEnabled("SEPAABBCCDDEEFF"));
            Assert.True(xmlEnabled("SEP001122334455"));

            // Reloading shows the removal was stored, not just carried in the postback's view
            // state.
            browser.get("WebShared/Example.aspx");
            Assert.Contains(">Cisco 7970<", list(browser, "phoneModelsSelector$lbLeft"));
            Assert.DoesNotContain(">Cisco 7970<", list(browser, "phoneModelsSelector$lbRight"));

            // Back as it was, in its order: 7,30006,30016.
            browser.post("phoneModelsSelector$btnRemove", "phoneModelsSelector$lbRight", "30016");
            // Removing 30016 first and adding it back after 30006 relies on an added model landing
            // at the end of the right-hand list.
            browser.post("phoneModelsSelector$btnAdd", "phoneModelsSelector$lbLeft", "30006");
            browser.post("phoneModelsSelector$btnAdd", "phoneModelsSelector$lbLeft", "30016");
            // This second apply is what restores XML on SEPAABBCCDDEEFF, which the first apply
            // turned off.
            browser.post("phoneTypeEditor$apply");
            Assert.True(xmlEnabled("SEPAABBCCDDEEFF"));
        }

        [Fact]
        public void PhonesAreMovedBetweenTheLists()
        {
            Browser browser = example();
            // The option's value is not the device name, so it is read from the markup and then
            // posted to pick that phone.
            string lobby = Regex.Match(list(browser, "phonesSelector$lbLeft"), @"value=""(?<v>[^""]+)"">SEPAABBCCDDEEFF<").Groups["v"].Value;
            browser.post("phonesSelector$btnAdd", "phonesSelector$lbLeft", lobby);
            Assert.Contains(">SEPAABBCCDDEEFF<", list(browser, "phonesSelector$lbRight"));
            Assert.DoesNotContain(">SEPAABBCCDDEEFF<", list(browser, "phonesSelector$lbLeft"));
            Assert.Contains(">CIPCOPERATOR<", list(browser, "phonesSelector$lbLeft"));

            browser.post("phonesSelector$btnRemove", "phonesSelector$lbRight", lobby);
            Assert.Contains(">SEPAABBCCDDEEFF<", list(browser, "phonesSelector$lbLeft"));
            // After the phone moves back, the right-hand list has no options at all, which means
            // it started empty.
            Assert.DoesNotContain("<option", list(browser, "phonesSelector$lbRight"));
        }

        [Fact]
        public void TracingLevelsAreKept()
        {
            Browser browser = example();
            // Both current levels are saved before changing them, so the finally block can put
            // back whatever the settings were.
            string console = selected(browser, "consoleMinErrorLevel"), debug = selected(browser, "outputDebugMinErrorLevel");
            // Posting with __EVENTTARGET naming the list stands in for the list's auto-postback,
            // so the change is handled without any button.
            browser.post("__EVENTTARGET=consoleMinErrorLevel", "consoleMinErrorLevel", "ERROR");
            browser.post("__EVENTTARGET=outputDebugMinErrorLevel", "outputDebugMinErrorLevel", "DETAILED");
            try
            {
                // A fresh GET shows that the levels come from stored settings.
                browser.get("WebShared/Example.aspx");
                Assert.Equal("ERROR", selected(browser, "consoleMinErrorLevel"));
                Assert.Equal("DETAILED", selected(browser, "outputDebugMinErrorLevel"));
            }
            finally
            {
                browser.post("__EVENTTARGET=consoleMinErrorLevel", "consoleMinErrorLevel", console);
                browser.post("__EVENTTARGET=outputDebugMinErrorLevel", "outputDebugMinErrorLevel", debug);
            }
        }
    }
}
