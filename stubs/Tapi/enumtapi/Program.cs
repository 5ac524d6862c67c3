// Stand-in for Utils\enumtapi.exe (it enumerates TAPI line devices; TAPI can't be had here):
// prints the line devices of linedevices.txt, read from beside this program, one a line.
using System;

namespace Melrono.Tapi
{
    internal static class Program
    {
        private static int Main()
        {
            foreach (string device in LineDevices.read())
                Console.WriteLine(device);
            return 0;
        }
    }
}
