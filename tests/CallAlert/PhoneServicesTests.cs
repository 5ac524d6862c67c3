/*
 * Opens the site's pages by their address with a Browser, mostly without logging in, and checks
 * the results through the database with scalar and execute. When a page starts its work in the
 * background, waitFor polls the database until the expected state appears. Files, folders and
 * registry values that the tests create are removed in finally.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using CallAlert;
using Microsoft.Win32;
using Shared.DB;
using Shared.Modules.PhoneMessages;
using Xunit;

namespace Tests.CallAlert
{
    /// <summary>
    /// The pages a phone, the service or a user opens by their address: the logs, an image's
    /// XML, a message, and the refresh of the phones' settings.
    /// </summary>
    [Collection("CallAlert")]
    public class PhoneServicesTests
    {
        /// <summary>
        /// The first column of the first row; a query that returns no rows throws.
        /// </summary>
        private static object scalar(string sql)
        {
            return DBTools.getDataTable(Configuration.sqlConnectionString, sql).Rows[0][0];
        }

        private static void execute(string sql)
        {
            DBTools.executeNonQuery(Configuration.sqlConnectionString, sql);
        }

        /// <summary>
        /// Polls up to 100 times, 200 ms apart, so about 20 seconds, then asserts once more so that
        /// a timeout fails the test.
        /// </summary>
        private static void waitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(200);
            Assert.True(done());
        }

        [Fact]
        public void EachLogIsShownAndAnUnknownTypeShowsNothing()
        {
            string service = Path.Combine(Configuration.path, "Service"), settings = Path.Combine(Configuration.path, "Configuration");
            Directory.CreateDirectory(service);
            Directory.CreateDirectory(settings);
            File.WriteAllText(Path.Combine(Configuration.path, "Log.txt"), "Site started\r\n<b>Bad</b> request\r\n");
            File.WriteAllText(Path.Combine(settings, "Log.txt"), "Settings saved\r\n");
            // The older trace is given an earlier write time, so the other file is the newest by
            // write time.
            File.WriteAllText(Path.Combine(service, "Trace20260101.txt"), "Old trace");
            File.SetLastWriteTime(Path.Combine(service, "Trace20260101.txt"), new DateTime(2026, 1, 1));
            File.WriteAllText(Path.Combine(service, "Trace20260102.txt"), "Line busy\r\n");
            try
            {
                Browser browser = new Browser().logIn();
                // Each line is followed by <br> and its HTML is escaped.
                Assert.Equal("Site started<br>&lt;b&gt;Bad&lt;/b&gt; request<br>", browser.get("ShowLog.aspx?logType=site"));
                Assert.Equal("Settings saved<br>", browser.get("ShowLog.aspx?logType=Configuration"));
                // The newest trace is shown and, as the next assert expects, copied into
                // TraceLog.txt.
                Assert.Equal("Line busy<br>", browser.get("ShowLog.aspx?logType=service"));
                Assert.Equal("Line busy\r\n", File.ReadAllText(Path.Combine(service, "TraceLog.txt")));
                // An unknown log type returns an empty page.
                Assert.Equal("", browser.get("ShowLog.aspx?logType=debug"));
            }
            finally
            {
                File.Delete(Path.Combine(Configuration.path, "Log.txt"));
                Directory.Delete(service, true);
                Directory.Delete(settings, true);
            }
        }

        [Fact]
        public void APhoneGetsAnImagesXmlWithoutLoggingIn()
        {
            // The picture a camera would give, served by the site; saveImage makes the phone's XML
            // from it, for the reception phone (a 7960: grey, no PNG).
            Utils.refreshCMData(true);
            string images = Path.Combine(Configuration.path, "Images");
            Directory.CreateDirectory(images);
            // Files already there are noted, so that only new ones are deleted.
            string[] before = Directory.GetFiles(images);
            try
            {
                using (Bitmap camera = new Bitmap(40, 20))
                {
                    // A 40 by 20 image whose left half is black.
                    Graphics.FromImage(camera).FillRectangle(Brushes.Black, 0, 0, 20, 20);
                    camera.Save(Path.Combine(images, "camera.gif"), ImageFormat.Gif);
                }
                // The returned address points at getCIPImage.aspx and names the saved file in
                // jpgName.
                string url = Utils.saveImage(true, CallAlertHost.Site + "Images/camera.gif", "SEP001122334455", null);
                Assert.StartsWith("http://" + Configuration.localIPAddress + "/CallAlert/PhoneServices/getCIPImage.aspx?jpgName=", url);
                string xml = new Browser().get(url);
                Assert.StartsWith("<CiscoIPPhoneImage>", xml);
                // The file name is the text after the 8 characters of "jpgName="; the page must
                // return that file unchanged.
                Assert.Equal(File.ReadAllText(Path.Combine(images, url.Substring(url.IndexOf("jpgName=") + 8))), xml);
            }
            finally
            {
                foreach (string file in Directory.GetFiles(images).Except(before))
                    File.Delete(file);
            }
        }

        [Fact]
        public void APhoneReadsAMessageFromTheDatabaseAndOneFromTheUrl()
        {
            Browser phone = new Browser();
            // The base has no trailing slash, since getDbUrl adds the path after it.
            string url = MessageFactory.getDbUrl(Configuration.sqlConnectionString, CallAlertHost.Site.TrimEnd('/'), "Fire in the lobby & stairs");
            try
            {
                Assert.Equal("<CiscoIPPhoneText><Text>Fire in the lobby &amp; stairs</Text></CiscoIPPhoneText>", phone.get(url));
            }
            finally
            {
                // The stored message is deleted by the id taken from the address.
                execute("delete from PhoneMessages where message_id = " + url.Substring(url.IndexOf("message_id=") + 11));
            }
            // With source=url the text is taken from m; its quotes are expected as &quot;.
            Assert.Equal("<CiscoIPPhoneText><Text>Leave by &quot;Exit B&quot;</Text></CiscoIPPhoneText>",
                phone.get("Shared/Modules/PhoneMessages/ViewMessage.aspx?source=url&m=" + Uri.EscapeDataString("Leave by \"Exit B\"")));
        }

        [Fact]
        public void APhonesLoginsOrEveryPhonesLinesAndLoginsAreRefreshedFromTheCallManager()
        {
            Utils.refreshCMData(true);
            const string line = "select label from DeviceNumPlanMap where pkid = 'e5000000-0000-4000-8000-000000000001'", logins = "select count(*) from extensionmobilitydynamic";
            // The label is set to Old and every login removed, so that each refresh shows what it
            // restores.
            execute("update DeviceNumPlanMap set label = 'Old' where pkid = 'e5000000-0000-4000-8000-000000000001'; delete from extensionmobilitydynamic");
            Browser browser = new Browser();

            // One phone: its login comes back, the lines are left as they are.
            Assert.Equal("RefreshDynamicCMData Started async, see base log.txt for details...", browser.get("Shared/Modules/Phones/RefreshPhonesSettings.aspx?phoneName=SEP001122334455"));
            // Polled because the page returns before the refresh finishes.
            waitFor(() => Convert.ToInt32(scalar(logins)) == 1);
            // A refresh of one phone brings back its login but leaves the label as Old.
            Assert.Equal("Old", scalar(line));

            // Every phone: the lines too.
            execute("delete from extensionmobilitydynamic");
            Assert.Equal("RefreshDynamicCMData Started async, see base log.txt for details...", browser.get("Shared/Modules/Phones/RefreshPhonesSettings.aspx?dynamic=true"));
            // With dynamic=true the label is also expected to return to 1001.
            waitFor(() => "1001".Equals(scalar(line)) && Convert.ToInt32(scalar(logins)) == 1);
        }

        [Fact]
        public void ThePhonesAreReloadedFromTheCallManagerWhenTheirSettingsAreDue()
        {
            Utils.refreshCMData(true);
            const string description = "select description from Device where name = 'SEP001122334455'";
            execute("update Device set description = 'Old' where name = 'SEP001122334455'");
            // Due at every call, whichever page refreshed them last.
            Configuration.refreshPhoneSettingsMinutes = 0;
            try
            {
                // The page returns an empty body and reloads the phone, so the description is
                // back.
                Assert.Equal("", new Browser().get("Shared/Modules/Phones/RefreshPhonesSettings.aspx"));
                Assert.Equal("Reception", scalar(description));
            }
            finally
            {
                // Removing the value that the setter wrote leaves the key without it, so later
                // tests are not reloaded at every call.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Configuration.APPLICATION_REGISTRY_KEY, true))
                    key.DeleteValue("refreshPhoneSettingsMinutes");
            }
        }
    }
}
