/*
 * Checks the history, change log, settings and trouble-report pages by following the master page's
 * links as a logged-in user, with an anonymous Browser for the access checks. Tests that add rows
 * or files remove them in finally, so the shared database and folders stay as the other tests
 * expect. The report test reads the upload folder and the mail drop folder under the fixture's
 * state path.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using CallAlert;
using Microsoft.Win32;
using Shared.DB;
using Tests.AVVID;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class ModulesTests
    {
        /// <summary>
        /// Kept for its state path, under which the uploads and mails land.
        /// </summary>
        private readonly CallAlertHost host_;

        public ModulesTests(CallAlertHost host)
        {
            host_ = host;
        }

        /// <summary>
        /// Logged in, then the master page's link followed as a user clicks it.
        /// </summary>
        private static Browser follow(string link)
        {
            Browser browser = new Browser().logIn();
            // The link is matched by its exact text in an anchor that has only an href; HtmlDecode
            // turns &amp; in the address back into &.
            browser.get(HttpUtility.HtmlDecode(Regex.Match(browser.page, "<a href=\"(?<h>[^\"]*)\">" + link + "</a>").Groups["h"].Value));
            return browser;
        }

        [Fact]
        public void TheHistoryListsTheStoredAlerts()
        {
            // The row is removed in finally by its description, the only thing that marks it.
            DBTools.executeNonQuery(Configuration.sqlConnectionString, "insert into History (alertTime, description) values (@t, 'Fire in the lobby')",
                new SqlParameter("@t", new DateTime(2026, 3, 1, 10, 30, 0)));
            try
            {
                Browser browser = follow("History");
                // The header row is expected to show the column names as they come from the query.
                Assert.Contains("<tr><th>alertTime</th><th>description</th></tr>", browser.page);
                Assert.Contains("<td>Fire in the lobby</td>", browser.page);
            }
            finally
            {
                DBTools.executeNonQuery(Configuration.sqlConnectionString, "delete from History where description = 'Fire in the lobby'");
            }
        }

        [Fact]
        public void TheChangeLogIsShown()
        {
            Browser browser = follow("Changes");
            Assert.Contains("<tr><th>version</th><th>description</th></tr>", browser.page);
            Assert.Contains("<td>2.0.0</td>", browser.page);
        }

        [Fact]
        public void TheSettingsAreShownToALoggedInUserWithThePasswordsMasked()
        {
            Browser anonymous = new Browser();
            anonymous.get("Shared/Modules/Container.aspx?page=~/DisplayRegistryKey.ascx");
            // Without a login the container shows a placeholder and no setting values.
            Assert.Contains("<td>Please login to view this table.</td>", anonymous.page);
            Assert.DoesNotContain("axladmin", anonymous.page);
            // The container loads only the modules the pages link to.
            foreach (string other in new[] { "", "?page=~/TracingLevel.ascx" })
            {
                // GetResponse throws WebException for a 404, and the status is read from the
                // response that the exception carries.
                WebException refused = Assert.Throws<WebException>(() => anonymous.get("Shared/Modules/Container.aspx" + other));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)refused.Response).StatusCode);
            }

            Browser browser = follow("Settings");
            Assert.Contains("<td>cmAdminUser</td><td>axladmin</td>", browser.page);
            // Password values are masked.
            Assert.Contains("<td>cmAdminNTPassword</td><td>*****</td>", browser.page);
            Assert.Contains("<td>cmAdminPassword</td><td>*****</td>", browser.page);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MeldaLor\CallAlert"))
                Assert.DoesNotContain((string)key.GetValue("cmAdminNTPassword"), browser.page);
        }

        [Fact]
        public void AReportIsBackedUpZippedUploadedAndMailedButNotMailedWithoutTheSendersAddress()
        {
            // The site's folder is the install path: the report zips the licence and logs found there.
            string root = Configuration.path;
            // An array so that the finally block can remove it together with the uploads and
            // mails.
            string[] licences = { Path.Combine(root, "MeldaLor.license") };
            File.WriteAllText(licences[0], global::Shared.Licensing.CallAlertLicense.license.ToString());
            string ftp = Path.Combine(host_.state, "ftp"), mail = Path.Combine(host_.state, "mail", "new");
            try
            {
                Browser browser = follow("Report");
                // The email field is emptied; the page is expected to report the folder of the
                // report in an upload error.
                browser.post("__EVENTTARGET=prepareReportButton", "report", "The lobby phone stays silent", "email", "", "phoneNumber", "1002");
                // The folder is captured up to the full stop that precedes the <br>.
                Match left = Regex.Match(browser.page, "Upload Error: Are you connected to the internet\\? The report was created at (?<d>[^<]*)\\.<br>");
                Assert.True(left.Success, browser.page);
                Assert.True(Directory.GetFiles(left.Groups["d"].Value, "*.zip").Any());
                Assert.Single(Directory.GetFiles(ftp));
                // An upload is still made, but without a sender address no mail goes out.
                Assert.Empty(Directory.GetFiles(mail));
                // Removed so that Single below sees only the second upload.
                File.Delete(Directory.GetFiles(ftp)[0]);

                // Only the address changes; the description and phone number come back from the
                // page's fields.
                browser.post("__EVENTTARGET=prepareReportButton", "email", "admin@localhost");
                Assert.Contains("The report has been sent to MeldaLor Support.", browser.page);
                string upload = Directory.GetFiles(ftp).Single();
                // A zip names its entries in plain text.
                string zip = File.ReadAllText(upload, Encoding.GetEncoding("iso-8859-1"));
                foreach (string entry in new[] { "CallAlert.bak", "Log.txt", "MeldaLor.license", "reportDescription.txt" })
                    Assert.Contains(entry, zip);
                string message = File.ReadAllText(Directory.GetFiles(mail).Single());
                Assert.Contains("To: support@localhost", message);
                Assert.Contains("Subject: CallAlert Trouble Report", message);
                Assert.Contains("The lobby phone stays silent<br><br>Customer Name: <br>", message);
                Assert.Contains("EMAIL: admin@localhost<br>PHONE: 1002<br>Upload File: " + Path.GetFileName(upload), message);
            }
            finally
            {
                // Deletes the licence, the upload and the mail, then the report folder under the
                // install path.
                foreach (string file in licences.Concat(Directory.GetFiles(ftp)).Concat(Directory.GetFiles(mail)))
                    File.Delete(file);
                if (Directory.Exists(Path.Combine(root, "Report")))
                    Directory.Delete(Path.Combine(root, "Report"), true);
            }
        }
    }
}
