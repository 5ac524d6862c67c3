/*
 * Host-network helpers: DNS name and address lookup, MAC addresses of IP-enabled adapters read
 * through WMI, and mapping or removing network drives by running the net command through
 * runApplication.
 */
using System;
using System.Collections;
using System.Management;
using System.Net;
using System.Web;

namespace Shared.Net
{
    public class NetTools
    {
        public static string getHostIP()
        {
            // Returns the first address DNS lists for this host; a machine with several addresses
            // yields only one.
            return Dns.GetHostByName(Dns.GetHostName()).AddressList[0].ToString();
        }

        public static string getHostIP(string hostName)
        {
            return Dns.GetHostByName(hostName).AddressList[0].ToString();
        }

        public static string[] getLocalMACs()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ArrayList macs = new ArrayList();
            foreach (ManagementObject mo in mc.GetInstances())
            {
                // Only adapters with IP enabled contribute their MAC address.
                bool enabled = (bool)mo["IPEnabled"];
                if (enabled)
                {
                    macs.Add((string)mo["MACAddress"]);
                }
            }
            return (string[])macs.ToArray(typeof(string));
        }

        public static string getLocalHostName()
        {
            return Dns.GetHostName();
        }

        public static string safeGetHostIP(string hostName)
        {
            try
            {
                // On any lookup failure the host name is returned unchanged instead of an
                // exception.
                return Dns.GetHostByName(hostName).AddressList[0].ToString();
            }
            catch (Exception)
            {
                return hostName;
            }
        }

        private static string stripQuotes(string value)
        {
            // Double quotes are removed so each value stays inside the quotes placed around it in
            // the net arguments.
            return value == null ? value : value.Replace("\"", "");
        }

        public static string mapNetworkDrive(string path, string user, string password)
        {
            // Drive letters are tried from Z downward; an "error 85" failure moves to the next
            // letter down, any other error is rethrown, and a failure at A ends the search.
            // Example: with Z and Y already mapped, two error-85 failures occur, then X succeeds
            // and "X" is returned.
            char nextDrive = 'Z';
            string arguments;
            while (true)
            {
                try
                {
                    arguments = " use " + nextDrive + ":  \"" + stripQuotes(path) + "\"  \"" + stripQuotes(password) + "\"  /user:\"" + stripQuotes(user) + "\" ";

                    Shared.InterProcess.Tools.runApplication("net", arguments, new TimeSpan(0, 3, 0));
                    // The traced command leaves out the password.
                    System.Diagnostics.Trace.WriteLine("mapNetworkDrive: net use " + nextDrive + ":  \"" + path + "\"  /user:\"" + user + "\" ");

                    return nextDrive.ToString();
                }
                catch (Exception error)
                {
                    if (nextDrive.ToString() == "A")
                        throw new Exception("Unable to find an available drive letter for the network drive");

                    if (error.Message.IndexOf("error 85") != -1)    // already mapped
                        nextDrive--;
                    else
                        throw error;
                }
            }
        }

        public static void disconnectNetworkDrive(string driveLetter)
        {
            string options = " use " + driveLetter + ": /delete /y ";
            Shared.InterProcess.Tools.runApplication("net", options, new TimeSpan(0, 1, 0));
        }



    }
}
