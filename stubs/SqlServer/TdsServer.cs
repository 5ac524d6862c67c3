// Stand-in for SQL Server (which can't be had here): a TDS 7.4 server on a loopback address that
// answers what System.Data.SqlClient sends (PRELOGIN without encryption, LOGIN7 with the NTLM
// exchange of Windows sign-in, which it takes part in without checking, SQL batches, RPC
// sp_executesql) and hands the statements to SQLite, one file a database in its data folder.
//   mono SqlServer.exe 127.0.0.1:1433 <data folder> [<T-SQL script to run at start, as sqlcmd -i does>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        readonly TcpListener listener;
        readonly string folder;
        public int port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        TdsServer(IPAddress address, int port, string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            listener = new TcpListener(address, port);
            listener.Start();
            new Thread(accept) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Listens on the address and port (0: any free port) until stop; returns at once.
        /// </summary>
        public static TdsServer start(string address, int port, string dataFolder)
        {
            return new TdsServer(IPAddress.Parse(address), port, dataFolder);
        }

        public void stop()
        {
            listener.Stop();
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: SqlServer.exe <loopback address>:<port> <data folder> [<script>]");
                Environment.Exit(2);
            }
            string[] at = args[0].Split(':');
            TdsServer server = start(at[0], int.Parse(at[1]), args[1]);
            Console.WriteLine("SQL Server stand-in on " + at[0] + ":" + server.port + ", databases in " + args[1]);
            if (args.Length == 3)
                runScript(at[0] + "," + server.port, args[2]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Runs a T-SQL script through a Windows sign-in connection to master, as sqlcmd -i does:
        /// batch by batch, split on the lines that say GO.
        /// </summary>
        public static void runScript(string server, string scriptPath)
        {
            using (System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection("Data Source=" + server + ";Initial Catalog=master;Integrated Security=SSPI"))
            {
                connection.Open();
                foreach (string batch in System.Text.RegularExpressions.Regex.Split(File.ReadAllText(scriptPath), @"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    if (batch.Trim() != "")
                        new System.Data.SqlClient.SqlCommand(batch, connection).ExecuteNonQuery();
            }
        }

        void accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        static void readFully(Stream s, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = s.Read(buffer, read, count - read)) == 0)
                    throw new EndOfStreamException();
        }

        /// <summary>
        /// One message: the packets up to the one marked end of message.
        /// </summary>
        static byte[] receive(Stream s, out int type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                readFully(s, header, 8);
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                readFully(s, body, body.Length);
                message.Write(body, 0, body.Length);
            } while ((header[1] & 1) == 0);
            type = header[0];
            return message.ToArray();
        }

        static void send(Stream s, byte[] data, int packetSize)
        {
            int id = 1;
            for (int at = 0; at < data.Length || at == 0; id++)
            {
                int n = Math.Min(packetSize - 8, data.Length - at);
                byte[] packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(at + n >= data.Length ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = (byte)id;
                Array.Copy(data, at, packet, 8, n);
                s.Write(packet, 0, packet.Length);
                if ((at += n) >= data.Length)
                    break;
            }
        }

        void serve(TcpClient client)
        {
            Session session = null;
            int packetSize = 4096;
            try
            {
                using (client)
                using (NetworkStream s = client.GetStream())
                    while (true)
                    {
                        int type;
                        byte[] message = receive(s, out type);
                        Tds o = new Tds();
                        if (type == 0x12)
                            preLoginAnswer(o);
                        else if (type == 0x10)
                        {
                            TdsReader r = new TdsReader(message, 8);
                            packetSize = Math.Max(512, Math.Min(32767, r.i32()));
                            string database = field(message, 68) ?? "";
                            byte[] sspi = message.Skip(BitConverter.ToUInt16(message, 78)).Take(BitConverter.ToUInt16(message, 80)).ToArray();
                            if (sspi.Length > 0)
                            {
                                Tds challenge = new Tds();
                                byte[] token = Ntlm.challenge(sspi);
                                challenge.b(0xED);
                                challenge.u16(token.Length);
                                challenge.raw(token);
                                send(s, challenge.bytes(), packetSize);
                                receive(s, out type);
                            }
                            try
                            {
                                session = new Session(folder, database == "" ? "master" : database);
                                o.envChange(1, session.database, "master");
                                o.loginAck();
                                o.envChange(4, packetSize.ToString(), "4096");
                                o.done(0xFD, 0, 0, 0);
                            }
                            catch (SqlError e)
                            {
                                o.error(e.number, e.Message);
                                o.done(0xFD, 0x02, 0, 0);
                            }
                        }
                        else if (type == 0x01 && session != null)
                            session.runBatch(Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0), message.Length - BitConverter.ToInt32(message, 0)),
                                new Dictionary<string, object>(), o, false);
                        else if (type == 0x03 && session != null)
                            rpc(session, message, o);
                        else if (type == 0x06)
                            o.done(0xFD, 0x20, 0, 0);
                        else
                            return;
                        send(s, o.bytes(), packetSize);
                    }
            }
            catch (IOException) { }
            catch (Exception e)
            {
                Console.Error.WriteLine("SQL Server stand-in: " + e);
            }
            finally
            {
                if (session != null)
                    session.Dispose();
            }
        }

        static string field(byte[] login, int at)
        {
            int offset = BitConverter.ToUInt16(login, at), chars = BitConverter.ToUInt16(login, at + 2);
            return chars == 0 ? null : Encoding.Unicode.GetString(login, offset, chars * 2);
        }

        static void preLoginAnswer(Tds o)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT (the instance matches), MARS (off)
            o.raw(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF });
            o.raw(new byte[] { 11, 0, 0x0C, 0x38, 0, 0, 2, 0, 0 });
        }

        /// <summary>
        /// sp_executesql: the statement, the parameters' declarations, then the parameters.
        /// </summary>
        static void rpc(Session session, byte[] message, Tds o)
        {
            TdsReader r = new TdsReader(message, BitConverter.ToInt32(message, 0));
            int nameLength = r.u16();
            string procedure = nameLength == 0xFFFF ? (r.u16() == 10 ? "sp_executesql" : "?") : r.text(nameLength);
            r.u16();
            if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                o.error(2812, "Could not find stored procedure '" + procedure + "'.");
                o.done(0xFE, 0x02, 0, 0);
                return;
            }
            List<object> positional = new List<object>();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            try
            {
                while (r.more && r.d[r.p] != 0xFF && r.d[r.p] != 0x80)
                {
                    string name = r.text(r.u8()).TrimStart('@').ToLowerInvariant();
                    r.u8();
                    object value = r.value();
                    if (positional.Count < 2)
                        positional.Add(value);
                    else
                        parameters[name] = value;
                }
            }
            catch (SqlError e)
            {
                o.error(e.number, e.Message);
                o.done(0xFE, 0x02, 0, 0);
                return;
            }
            session.runBatch(positional[0].ToString(), parameters, o, true);
        }
    }

    /// <summary>
    /// The server's side of NTLM, unchecked: a CHALLENGE to the client's NEGOTIATE, in SPNEGO
    /// when the client spoke SPNEGO.
    /// </summary>
    static class Ntlm
    {
        static readonly byte[] ntlmOid = { 0x06, 0x0A, 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x02, 0x0A };

        static byte[] der(int tag, params byte[][] content)
        {
            byte[] body = content.SelectMany(c => c).ToArray();
            List<byte> result = new List<byte> { (byte)tag };
            if (body.Length < 0x80)
                result.Add((byte)body.Length);
            else
                result.AddRange(new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length });
            result.AddRange(body);
            return result.ToArray();
        }

        static void pair(Tds o, int id, byte[] value)
        {
            o.u16(id);
            o.u16(value.Length);
            o.raw(value);
        }

        public static byte[] challenge(byte[] negotiate)
        {
            string text = Encoding.ASCII.GetString(negotiate);
            int at = text.IndexOf("NTLMSSP\0", StringComparison.Ordinal);
            uint flags = at >= 0 && negotiate.Length >= at + 16 ? BitConverter.ToUInt32(negotiate, at + 12) : 0xE2088297;
            flags = flags & ~0x2u | 0x00800000 | 0x10000;
            byte[] domain = Encoding.Unicode.GetBytes("CALLALERT");
            Tds info = new Tds();
            pair(info, 2, domain);
            pair(info, 1, Encoding.Unicode.GetBytes("SQLSERVER"));
            pair(info, 4, Encoding.Unicode.GetBytes("callalert.local"));
            pair(info, 3, Encoding.Unicode.GetBytes("sqlserver.callalert.local"));
            pair(info, 7, BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc()));
            pair(info, 0, new byte[0]);
            byte[] targetInfo = info.bytes();

            Tds m = new Tds();
            m.raw(Encoding.ASCII.GetBytes("NTLMSSP\0"));
            m.u32(2);
            m.u16(domain.Length);
            m.u16(domain.Length);
            m.u32(56);
            m.u32(flags);
            byte[] serverChallenge = new byte[8];
            new Random().NextBytes(serverChallenge);
            m.raw(serverChallenge);
            m.raw(new byte[8]);
            m.u16(targetInfo.Length);
            m.u16(targetInfo.Length);
            m.u32(56 + domain.Length);
            m.raw(new byte[] { 6, 1, 0xB1, 0x1D, 0, 0, 0, 15 });
            m.raw(domain);
            m.raw(targetInfo);
            byte[] ntlm = m.bytes();
            if (negotiate.Length == 0 || negotiate[0] != 0x60)
                return ntlm;
            // negTokenResp: accept-incomplete, mech NTLMSSP, the CHALLENGE as responseToken
            return der(0xA1, der(0x30, der(0xA0, new byte[] { 0x0A, 0x01, 0x01 }), der(0xA1, ntlmOid), der(0xA2, der(0x04, ntlm))));
        }
    }
}
