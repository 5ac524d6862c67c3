namespace Shared
{
    /// <summary>
    /// String values under HKEY_LOCAL_MACHINE; key is the path below it.
    /// </summary>
    public class Registry
    {
        /// <summary>
        /// defaultValue when the key or the value is missing.
        /// </summary>
        public static string read(string key, string valueName, string defaultValue)
        {
            using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
            {
                object value = registryKey == null ? null : registryKey.GetValue(valueName);
                return value == null ? defaultValue : value.ToString();
            }
        }

        /// <summary>
        /// The key is created when missing.
        /// </summary>
        public static void write(string key, string valueName, string data)
        {
            using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
            {
                registryKey.SetValue(valueName, data);
            }
        }
    }
}
