using System;

namespace Shared
{
    public class Win32Utility
    {
        /// <summary>
        /// True for a 32-bit process on a 64-bit system, whose registry view is under Wow6432Node.
        /// </summary>
        public static bool isWow6432()
        {
            return !Environment.Is64BitProcess && Environment.Is64BitOperatingSystem;
        }
    }
}
