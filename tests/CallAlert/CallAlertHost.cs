using System;
using System.Diagnostics;
using System.IO;
using System.Data.SqlClient;
using SqlServerStandIn;
using Tests.AVVID;
using Xunit;

namespace Tests.CallAlert
{
    /// <summary>
    /// A run of the site's code on this machine: the settings installed by Settings/install.sh,
    /// the database made from Database/CallAlert.sql on the SQL Server stand-in they name, and
    /// the call-manager stand-in they name.
    /// </summary>
    public class CallAlertHost : IDisposable
    {
        public const string AdminPassword = "adminpass";
        public readonly string installPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string data_ = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly TdsServer sql_;
        private readonly CallManagerHost callManager_ = new CallManagerHost();

        public CallAlertHost()
        {
            string root = CallManagerHost.root();
            Environment.SetEnvironmentVariable("NTLM_USER_FILE", Path.Combine(root, "stubs/SqlServer/ntlm_user_file"));
            Directory.CreateDirectory(Path.Combine(installPath, "Template"));
            File.Copy(Path.Combine(root, "002_CallAlert/Install/Template/Alert.inc"), Path.Combine(installPath, "Template/Alert.inc"));
            Process install = Process.Start(new ProcessStartInfo("bash", Path.Combine(root, "002_CallAlert/Settings/install.sh") + " " + installPath + " " + CallManagerHost.Password + " " + AdminPassword) { UseShellExecute = false });
            install.WaitForExit();
            Assert.Equal(0, install.ExitCode);

            sql_ = TdsServer.start("127.0.0.5", 1433, data_);
            TdsServer.runScript("127.0.0.5", Path.Combine(root, "002_CallAlert/Database/CallAlert.sql"));
            callManager_.start("127.0.0.3");
        }

        public void Dispose()
        {
            callManager_.Dispose();
            sql_.stop();
            SqlConnection.ClearAllPools();
        }
    }

    [CollectionDefinition("CallAlert")]
    public class CallAlertCollection : ICollectionFixture<CallAlertHost>
    {
    }
}
