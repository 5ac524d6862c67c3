// Part of the stand-in for TAPI (Windows telephony, which can't be had here): reads the line
// devices from linedevices.txt beside the assembly that holds this code (Melrono.Tapi.dll or
// enumtapi.exe), skipping blank lines and lines starting with #.
using System;
using System.Collections.Generic;
using System.IO;

namespace Melrono.Tapi
{
    internal static class LineDevices
    {
        public const string FileName = "linedevices.txt";

        public static string[] read()
        {
            // CodeBase, not Location: ASP.NET may run a shadow copy of the assembly.
            string assembly = new Uri(typeof(LineDevices).Assembly.CodeBase).LocalPath;
            string file = Path.Combine(Path.GetDirectoryName(assembly), FileName);
            List<string> devices = new List<string>();
            foreach (string line in File.ReadAllLines(file))
            {
                string device = line.Trim();
                if (device.Length > 0 && !device.StartsWith("#"))
                    devices.Add(device);
            }
            return devices.ToArray();
        }
    }
}
