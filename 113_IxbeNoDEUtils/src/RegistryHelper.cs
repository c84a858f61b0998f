using Microsoft.Win32;

namespace IxbeNo.DE.Utils
{
    /// <summary>
    /// Reads values under HKEY_LOCAL_MACHINE (on Mono: the file registry under MONO_REGISTRY_PATH).
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// The value as text; null when the key or the value is missing.
        /// </summary>
        public static string ReadRegistry(string path, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                if (key == null)
                    return null;
                object value = key.GetValue(name);
                return value == null ? null : value.ToString();
            }
        }
    }
}
