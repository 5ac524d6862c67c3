/*
 * Tests the RemoteUpdate updater against a local python3 HTTP server. The server serves a copy of
 * the product manifest and the Setup program from a fixture folder. The tests cover refusing
 * manifests of another format version, and finding the latest version within a maintenance date.
 * They also cover downloading into a target folder, starting the setup, downloading over HTTPS,
 * cancelling, and the main form's licence refusal. A finished setup is detected by polling for the
 * Setup.log it writes beside itself. The "CallAlert" collection keeps these tests from running in
 * parallel with others in that collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Tests.AVVID;
using Tests.Shared;
using Xunit;

namespace Tests.Updater
{
    /// <summary>
    /// The update server stand-in as 006_RemoteUpdate/start.sh starts it: python3's http.server on
    /// 127.0.0.6:80 over a folder holding the manifest and the harmless setup.
    /// </summary>
    public class UpdateServer : IDisposable
    {
        /// <summary>
        /// The served root; tests add extra manifests and certificate files to it.
        /// </summary>
        public readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly Process server_;

        public UpdateServer()
        {
            Directory.CreateDirectory(folder);
            // The manifest is copied from the source tree under CallManagerHost.root(), and
            // Setup.exe from the test output folder.
            File.Copy(Path.Combine(CallManagerHost.root(), "tests/UpdateServer/Product.manifest"), Path.Combine(folder, "Product.manifest"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.exe"), Path.Combine(folder, "Setup.exe"));
            server_ = Process.Start(new ProcessStartInfo("python3", "-m http.server 80 --bind 127.0.0.6 --directory " + folder) { UseShellExecute = false, RedirectStandardError = true });
            // Process.Start returns before the server listens, so requests wait until a connection
            // succeeds.
            waitFor(80);
        }

        public static void waitFor(int port)
        {
            // Up to 50 attempts, 100 ms apart, about five seconds in all. If they all fail, the
            // method returns quietly and the later requests fail instead.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("127.0.0.6", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // Killing the python process frees the address for later runs.
            server_.Kill();
        }
    }

    [Collection("CallAlert")]
    public class RemoteUpdateTests : IClassFixture<UpdateServer>
    {
        private readonly UpdateServer server_;
        /// <summary>
        /// Collects every status text the updater reports through its callback.
        /// </summary>
        private readonly List<string> status_ = new List<string>();
        /// <summary>
        /// Read by the updater through a delegate, so setting it before a call takes effect at
        /// once.
        /// </summary>
        private bool cancelling_;

        public RemoteUpdateTests(UpdateServer server)
        {
            server_ = server;
        }

        private global::RemoteUpdate.RemoteUpdate open(string target, string manifest = "Product.manifest")
        {
            // The installed version is 2.0.0. The manifest is fetched from the server root, and
            // downloads go to the target folder.
            return new global::RemoteUpdate.RemoteUpdate(s => status_.Add(s), () => cancelling_, "CallAlert", "Setup", new Version("2.0.0"),
                new Uri("http://127.0.0.6/" + manifest), target);
        }

        [Fact]
        public void TheUpdaterShowsItsErrorAndRefusesWithoutAValidLicence()
        {
            // The licence is placed in CallAlert's configuration folder. It is the same licence
            // that LicensingTests shows is refused as not valid.
            string licence = Path.Combine(global::CallAlert.Configuration.path, "MeldaLor.license");
            File.WriteAllText(licence, global::Shared.Licensing.CallAlertLicense.license.ToString());
            try
            {
                using (Dialogs user = new Dialogs())
                {
                    // Run returns only when MainForm closes; meanwhile Dialogs records and closes
                    // its error box.
                    Application.Run(new global::RemoteUpdate.MainForm());
                    Assert.StartsWith("An error has occured: \"System.Exception: The license is not valid.", user.shown.Single());
                }
            }
            finally
            {
                // Removing the licence in finally keeps it from affecting other tests, even when
                // an assertion fails.
                File.Delete(licence);
            }
        }

        [Fact]
        public void AManifestOfAnotherVersionIsRefused()
        {
            string manifest = File.ReadAllText(Path.Combine(server_.folder, "Product.manifest"));
            // The served manifest's format version is 1.1. Lowered to 1.0 it is called obsolete,
            // and raised to 1.2 it is beyond this updater. The constructor reads the manifest, so
            // it throws there.
            File.WriteAllText(Path.Combine(server_.folder, "old.manifest"), manifest.Replace("version=\"1.1\"", "version=\"1.0\""));
            File.WriteAllText(Path.Combine(server_.folder, "new.manifest"), manifest.Replace("version=\"1.1\"", "version=\"1.2\""));
            Assert.Contains("obsolete", Assert.Throws<Exception>(() => open("/tmp", "old.manifest")).Message);
            Assert.Contains("higher than the current utility can understand", Assert.Throws<Exception>(() => open("/tmp", "new.manifest")).Message);
        }

        [Fact]
        public void TheLatestVersionWithinMaintenanceIsFoundAndACustomOneDownloadedAndStarted()
        {
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            global::RemoteUpdate.RemoteUpdate update = open(target);
            // With the earlier maintenance date, the latest stable version is the installed 2.0.0.
            // With the later date, 2.1.0 is within reach.
            Assert.Equal(new Version("2.0.0"), update.getLatestVersion("stable", new DateTime(2026, 3, 1)));
            Assert.Equal(new Version("2.1.0"), update.getLatestVersion("stable", new DateTime(2026, 12, 31)));

            // The setup runs apart from this call, so the test polls for Setup.log for up to about
            // ten seconds.
            update.updateToVersion("beta", new Version("3.0.0"));
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(target, "Setup.log")); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal("setup ran", File.ReadAllText(Path.Combine(target, "Setup.log")));
            // The status callback must have reported the patch step.
            Assert.Contains("Applying patch...", status_);
        }

        [Fact]
        public void AnUpdateAtAnAbsoluteHttpsAddressIsDownloadedIntoTheTargetFolderAndStarted()
        {
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string key = Path.Combine(server_.folder, "key.pem"), cert = Path.Combine(server_.folder, "cert.pem");
            // Setup.exe is given an absolute https address on port 8443, served by a second server
            // below.
            File.WriteAllText(Path.Combine(server_.folder, "https.manifest"), File.ReadAllText(Path.Combine(server_.folder, "Product.manifest")).Replace("url=\"Setup.exe\"", "url=\"https://127.0.0.6:8443/Setup.exe\""));
            Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.6 -days 1 -keyout " + key + " -out " + cert) { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            // A TLS server on port 8443 serves the same folder as the plain HTTP server.
            Process https = Process.Start(new ProcessStartInfo("python3", "-c \"import functools, http.server, ssl; s = http.server.HTTPServer(('127.0.0.6', 8443), functools.partial(http.server.SimpleHTTPRequestHandler, directory='" + server_.folder
                + "')); c = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER); c.load_cert_chain('" + cert + "', '" + key + "'); s.socket = c.wrap_socket(s.socket, server_side=True); s.serve_forever()\"") { UseShellExecute = false, RedirectStandardError = true });
            try
            {
                // This waits for the TLS server the same way the fixture waits for port 80.
                UpdateServer.waitFor(8443);
                open(target, "https.manifest").updateToVersion("stable", new Version("2.1.0"));
                for (int i = 0; i < 100 && !File.Exists(Path.Combine(target, "Setup.log")); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Equal("setup ran", File.ReadAllText(Path.Combine(target, "Setup.log")));
            }
            finally
            {
                // Killing it in finally frees port 8443 even when the test fails.
                https.Kill();
            }
        }

        [Fact]
        public void ACancelledUpdateIsNeitherKeptNorStarted()
        {
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            global::RemoteUpdate.RemoteUpdate update = open(target);
            // The flag is set before the update starts, so the download is not kept in the target
            // and the patch step is never reached.
            cancelling_ = true;
            update.updateToVersion("stable", new Version("2.1.0"));
            Assert.False(File.Exists(Path.Combine(target, "Setup.exe")));
            Assert.DoesNotContain("Applying patch...", status_);
        }
    }
}
