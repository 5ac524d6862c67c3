/*
 * Runs the AXL and RIS commands, CallManagerInfo and SelectCMDeviceManager against callmanager.py,
 * a python3 process that CallManagerHost launches on a loopback address and kills on Dispose.
 * xUnit creates one host per test class, and each test's constructor calls start with the class's
 * address. start returns early once a process exists, so the script is launched once per class and
 * reused by all its tests. Most tests build an AXLContext from a list of call manager addresses,
 * wrap a command in once, send it and check the parsed answer. CallManagerChangesTests alters the
 * served data through resets, line removal and IP updates, and its polling tests first clear the
 * shared SelectCMDeviceManager.Instance.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using AVVID.AXL;
using AVVID.AXLManager;
using AVVID.CallManager;
using Shared.Logging;
using Xunit;

namespace Tests.AVVID
{
    /// <summary>
    /// The call manager stand-in on its own loopback address, for one test class.
    /// </summary>
    public class CallManagerHost : IDisposable
    {
        /// <summary>
        /// These credentials go to the script on its command line and into every AXLContext below,
        /// so client and server agree; a test that passes another password expects to get nothing
        /// back.
        /// </summary>
        public const string User = "axladmin", Password = "axlpass";
        /// <summary>
        /// Null until start launches the script. Because each test class gets its own host, each
        /// class has its own process.
        /// </summary>
        private Process process_;

        /// <summary>
        /// Finds the directory that holds CallAlert.sln so the script path can be built relative to
        /// it.
        /// </summary>
        public static string root()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Moves up one parent at a time from the test binaries' directory. TrimEnd('/') drops
            // a trailing slash, so GetDirectoryName really goes up a level rather than only
            // removing the slash. If no ancestor holds the file, the loop ends in an exception
            // instead of returning.
            while (!File.Exists(Path.Combine(dir, "CallAlert.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public void start(string address)
        {
            // Every test in the class constructs the test class again and calls start, so later
            // calls must do nothing.
            if (process_ != null)
                return;
            // The script receives the address, user and password as arguments. With
            // UseShellExecute off, python3 is started directly as a child process.
            process_ = Process.Start(new ProcessStartInfo("python3", Path.Combine(root(), "stubs/CallManager/callmanager.py") + " " + address + " " + User + " " + Password) { UseShellExecute = false });
            // Waits for the script to accept connections: up to 100 tries 100 ms apart, about 10
            // seconds. If the ports never open, the loop simply ends and the tests run anyway.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // Port 8443 is tried first; if it refuses, the SocketException skips the port
                    // 80 check and the loop sleeps and tries again. start returns only when both
                    // ports answer in the same try.
                    new TcpClient(address, 8443).Close();
                    new TcpClient(address, 80).Close();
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
            process_.Kill();
        }
    }

    public class CallManagerTests : IClassFixture<CallManagerHost>
    {
        /// <summary>
        /// Each class has its own loopback address (.13 here, .14 below), so two script processes
        /// can hold ports 80 and 8443 side by side.
        /// </summary>
        private const string CallManager = "127.0.0.13";

        public CallManagerTests(CallManagerHost host)
        {
            host.start(CallManager);
        }

        /// <summary>
        /// The call managers are listed in the order given. ver5 and cme are passed through
        /// unchanged; the last two arguments are always false and null.
        /// </summary>
        private static AXLContext context(bool ver5, bool cme, params string[] callManagers)
        {
            return new AXLContext(callManagers, CallManagerHost.User, CallManagerHost.Password, new NullLogger(), ver5, cme, false, null);
        }

        /// <summary>
        /// Sets retry attempts to 1 and returns the same command, so a command can be built,
        /// limited and sent in one expression.
        /// </summary>
        private static T once<T>(T command) where T : AXLCommand
        {
            command.setRetryAttemps(1);
            return command;
        }

        [Fact]
        public void EveryAxlCommandAnswersAfterFailingOverFromADeadCallManager()
        {
            AXLContext axl = context(true, false, "127.0.0.99", CallManager);

            // With "0", the served data holds one device; devices[0] is reused below as the
            // reception phone.
            Device[] devices = GetDeviceCommand.parseResponse(once(new GetDeviceCommand(axl, "0")).send(), true);
            Assert.Equal("SEP001122334455", devices.Single().name);
            Assert.Equal(7, devices[0].tkModel);
            Assert.Equal(new Guid("2a1b0c9d-8e7f-4a6b-b5c4-d3e2f1a0b201"), devices[0].fkLocation);
            Assert.Equal("CIPCOPERATOR", GetDeviceCommand.parseResponse(once(new GetDeviceCommand(axl, "16")).send(), true).Single().name);
            // Asking again for the same device returns one that EqualsDevice accepts, so two
            // separate responses parse to matching devices.
            Assert.True(devices[0].EqualsDevice(GetDeviceCommand.parseResponse(once(new GetDeviceCommand(axl, "0")).send(), true)[0]));

            Assert.Equal(new[] { "Default", "Lobby" }, GetDevicePoolCommand.parseResponse(once(new GetDevicePoolCommand(axl)).send(), true).Select(p => p.name));
            Assert.Equal("Hub_None", GetLocationCommand.parseResponse(once(new GetLocationCommand(axl)).send(), true).Single().name);
            Assert.Equal("Internal calls", GetCSSCommand.parseResponse(once(new GetCSSCommand(axl)).send()).Single().description);
            Assert.Equal("Internal_PT", GetRoutePartitionCommand.parseResponse(once(new GetRoutePartitionCommand(axl)).send()).Single().name);
            Assert.Equal(new[] { "1001", "1002" }, GetNumPlanCommand.parseResponse(once(new GetNumPlanCommand(axl, "1")).send(), true).Select(n => n.dNOrPattern));
            // The "*" query gives one pattern that has no route partition, which parses to
            // Guid.Empty.
            Assert.Equal(Guid.Empty, GetNumPlanCommand.parseResponse(once(new GetNumPlanCommand(axl, "*")).send(), true).Single().fkRoutePartition);

            // The reception phone's pkid narrows the NPM and EMD queries below to that device.
            Guid reception = devices[0].pkid;
            // Given Guid.Empty, the query returns both entries; given reception's pkid, the entry
            // with numPlanIndex 2 is picked out.
            Assert.Equal(2, GetDeviceNPMCommand.parseResponse(once(new GetDeviceNPMCommand(axl, "e", true, Guid.Empty)).send(), true).Length);
            DeviceNPM paging = GetDeviceNPMCommand.parseResponse(once(new GetDeviceNPMCommand(axl, "e", true, reception)).send(), true).Single(m => m.numPlanIndex == 2);
            Assert.Equal("*55", paging.label);
            Assert.Equal(1765600000, GetEMDCommand.parseResponse(once(new GetEMDCommand(axl, "a", reception)).send()).Single().loginTime);
            Assert.Equal(new[] { "7a8d3f4e-0c1b-4b0e-9a57-3c2d1e0f9a01" }, GetCallManagerGroupCommand.parseResponse(once(new GetCallManagerGroupCommand(axl)).send()));

            // Version 4 lists devices with their addresses over http.
            string report = new DeviceListXCommand().deviceListXCommand(false, CallManager, CallManagerHost.User, CallManagerHost.Password, TimeSpan.FromSeconds(1), 1);
            // The report is plain text from an http request with one attempt and a one-second
            // timeout; parseResponse turns it into named devices with their IP addresses.
            Assert.Equal("127.0.0.2", DeviceListXCommand.parseResponse(report).Single(d => d.name == "SEP001122334455").ip);
        }

        [Fact]
        public void ABlankCallManagerEntryIsPassedOver()
        {
            // A dead address, then an empty string, then the live one: the blank entry must be
            // stepped over and not treated as an address.
            AXLContext axl = context(true, false, "127.0.0.99", "", CallManager);
            Assert.Equal("Hub_None", GetLocationCommand.parseResponse(once(new GetLocationCommand(axl)).send(), true).Single().name);

            // Here the blank entry is a single space, and the RIS path must skip it too.
            SelectCMDeviceCommand ris = once(new SelectCMDeviceCommand(context(true, false, " ", CallManager), new[] { "SEP001122334455" }, true));
            // parseResponse reads currentResponse, so the sendRIS result has to be stored there
            // first.
            ris.currentResponse = ris.sendRIS();
            Assert.Equal("127.0.0.2", ris.parseResponse(true).Cast<CMDevice>().Single().ip);
        }

        [Fact]
        public void TheRisSelectionCriteriaHoldOnlyElements()
        {
            XmlDocument request = new XmlDocument();
            // Builds the RIS SOAP text from the command's ToString and parses it back, so the
            // criteria element can be inspected node by node.
            request.LoadXml(new SOAPMessageRIS(new SelectCMDeviceCommand(context(true, false, CallManager), new[] { "SEP001122334455" }, true).ToString()).ToString());
            XmlNode criteria = request.GetElementsByTagName("tns:CmSelectionCriteria")[0];
            // Every child of CmSelectionCriteria must be an element, with no text or whitespace
            // nodes among them.
            Assert.All(criteria.ChildNodes.Cast<XmlNode>(), n => Assert.Equal(XmlNodeType.Element, n.NodeType));
        }

        [Fact]
        public void AnAxlFaultIsReportedAsAnError()
        {
            AXLContext axl = context(false, false, CallManager);
            // The bad SQL makes the call manager answer with a fault. send throws a plain
            // Exception whose message names the call manager's address and contains the HTTP
            // status 500.
            Exception error = Assert.Throws<Exception>(() => once(new SQLQueryCommand(axl, "select nothing from nowhere")).send());
            Assert.Contains("Error sending AXL to Call Manager " + CallManager, error.Message);
            Assert.Contains("500", error.Message);
        }

        [Fact]
        public void DevicesInfoComesFromGetAllIps()
        {
            // The last argument is 0 here and 1 below; with either value the same two phones come
            // back.
            DeviceInfo[] all = CallManagerInfo.getDevicesInfo(CallManager, CallManagerHost.User, CallManagerHost.Password, TimeSpan.FromSeconds(1), 1, 0);
            Assert.Equal(new[] { "SEP001122334455", "SEPAABBCCDDEEFF" }, all.Select(d => d.name).OrderBy(n => n));
            DeviceInfo[] bySuffix = CallManagerInfo.getDevicesInfo(CallManager, CallManagerHost.User, CallManagerHost.Password, TimeSpan.FromSeconds(1), 1, 1);
            Assert.Equal(2, bySuffix.Length);
            // A wrong password gives an empty array, not an exception.
            Assert.Empty(CallManagerInfo.getDevicesInfo(CallManager, CallManagerHost.User, "wrong", TimeSpan.FromSeconds(1), 1, 0));

            // The admin's name and password go over https: nothing comes to the plain http port.
            TcpListener plain = new TcpListener(IPAddress.Parse("127.0.0.15"), 80);
            plain.Start();
            Task.Run(() => CallManagerInfo.getDevicesInfo("127.0.0.15", CallManagerHost.User, CallManagerHost.Password, TimeSpan.FromSeconds(1), 1, 0)).Wait(TimeSpan.FromSeconds(5));
            // Pending is true only if a connection arrived on port 80 and is waiting to be
            // accepted.
            bool reached = plain.Pending();
            plain.Stop();
            Assert.False(reached);
        }
    }

    /// <summary>
    /// Its own address keeps the data changed here (resets, removed lines, moved IPs) out of reach
    /// of CallManagerTests.
    /// </summary>
    public class CallManagerChangesTests : IClassFixture<CallManagerHost>
    {
        private const string CallManager = "127.0.0.14";

        public CallManagerChangesTests(CallManagerHost host)
        {
            host.start(CallManager);
        }

        private static AXLContext context(bool ver5, bool cme)
        {
            return new AXLContext(new[] { CallManager }, CallManagerHost.User, CallManagerHost.Password, new NullLogger(), ver5, cme, false, null);
        }

        /// <summary>
        /// Returns the raw response text, so tests check the result rows with Contains on their
        /// XML.
        /// </summary>
        private static string query(string sql)
        {
            SQLQueryCommand command = new SQLQueryCommand(context(true, false), sql);
            command.setRetryAttemps(1);
            return command.send();
        }

        [Fact]
        public void ResetAPhoneAndDeleteACmeExtension()
        {
            DoDeviceResetCommand reset = new DoDeviceResetCommand(context(true, false), "SEP001122334455", true);
            reset.setRetryAttemps(1);
            reset.send();
            // After one hard reset, the device row shows resets 1 and lastreset hard.
            Assert.Contains("<row><resets>1</resets><lastreset>hard</lastreset></row>", query("select resets, lastreset from device where name = 'SEP001122334455'"));

            // ver5 off and cme on: the ISgetDevice and ISExecCliLineRem calls below use this
            // context.
            AXLContext cme = context(false, true);
            ISDevice phone = ISgetDevice.parseResponse(new ISgetDevice(cme).send()).Single(d => d.name == "SEP001122334455");
            Assert.Equal(new[] { "1001", "*55" }, phone.line.Select(l => l.dNOrPattern));
            Assert.Equal("127.0.0.2", phone.ip);

            // line[1] is the "*55" line asserted just above; it is removed by its extId, so only
            // "1001" should be left.
            ISExecCliLineRem remove = new ISExecCliLineRem(cme, phone.line[1].extId);
            remove.setRetryAttemps(1);
            remove.send();
            Assert.Equal(new[] { "1001" }, ISgetDevice.parseResponse(new ISgetDevice(cme).send()).Single(d => d.name == "SEP001122334455").line.Select(l => l.dNOrPattern));
        }

        private static void move(string phone, string ip)
        {
            // Posts executeSQLUpdate straight to the AXL V1 URL through Shared.Net.Http.httpPost,
            // without any command class, with one attempt and a one-second timeout.
            SOAPMessage update = new SOAPMessage("<axl:executeSQLUpdate xmlns:axl='http://www.cisco.com/AXL/1.0'><sql>update device set ipaddress = '" + ip + "' where name = '" + phone + "'</sql></axl:executeSQLUpdate>", false, null);
            global::Shared.Net.Http.httpPost("http://" + CallManager + "/CCMApi/AXL/V1/soapisapi.dll", update.ToString(), "text/xml", CallManagerHost.User, CallManagerHost.Password, TimeSpan.FromSeconds(1), 1);
        }

        [Fact]
        public void ANameAddedToAFullBatchIsPolledOnce()
        {
            // The manager is a singleton that remembers earlier polls, so it is cleared to make
            // the first poll below start fresh.
            SelectCMDeviceManager.Instance.ResetCMDeviceManager();
            // 199 names made from "SEP" and twelve upper-case hex digits; for example, i = 10
            // gives "SEP00000000000A". The first poll over them reports nothing.
            ArrayList names = new ArrayList(Enumerable.Range(1, 199).Select(i => "SEP" + i.ToString("X12")).ToArray());
            Assert.Empty(SelectCMDeviceManager.Instance.GetChangedDevices(context(true, false), names, false));

            names.Add("SEPAABBCCDDEEFF");
            // Adding a 200th name, a phone the server knows, reports it on the next poll, and the
            // poll after that reports nothing: the new name is reported once, not again.
            Assert.Equal("SEPAABBCCDDEEFF", SelectCMDeviceManager.Instance.GetChangedDevices(context(true, false), names, false).Single().name);
            Assert.Empty(SelectCMDeviceManager.Instance.GetChangedDevices(context(true, false), names, false));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PollingReportsOnlyWhatChanged(bool ver5)
        {
            SelectCMDeviceManager.Instance.ResetCMDeviceManager();
            ArrayList names = new ArrayList { "SEP001122334455", "SEPAABBCCDDEEFF", "CIPCOPERATOR" };
            move("SEPAABBCCDDEEFF", "127.0.0.2");

            CMDevice[] first = SelectCMDeviceManager.Instance.GetChangedDevices(context(ver5, false), names, true);
            // CIPCOPERATOR is polled but not returned; the two SEP phones are, each from node cm1.
            Assert.Equal(new[] { "SEP001122334455", "SEPAABBCCDDEEFF" }, first.Select(d => d.name).OrderBy(n => n));
            Assert.All(first, d => Assert.Equal("cm1", d.cucmNodeName));
            // Nothing changed since the last poll, so nothing is reported.
            Assert.Empty(SelectCMDeviceManager.Instance.GetChangedDevices(context(ver5, false), names, true));

            move("SEPAABBCCDDEEFF", "127.0.0.12");
            // After the move, only the moved phone comes back, carrying its new address.
            CMDevice moved = SelectCMDeviceManager.Instance.GetChangedDevices(context(ver5, false), names, true).Single();
            Assert.Equal("SEPAABBCCDDEEFF", moved.name);
            Assert.Equal("127.0.0.12", moved.ip);
        }
    }
}
