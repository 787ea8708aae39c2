using System;
using System.Collections;
using Microsoft.Win32;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Registry reads and writes under HKEY_LOCAL_MACHINE in the view the caller asks for
    /// (sam 512 = KEY_WOW64_32KEY, the 32-bit view where the agent keeps its keys).
    /// </summary>
    static class NativeRegistryInterop
    {
        public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        private const uint KEY_WOW64_32KEY = 0x0200;

        /// <summary>
        /// In the 32-bit view SOFTWARE\WOW6432Node\X and SOFTWARE\X are the same key; callers
        /// spell it both ways, so the 32-bit spelling is reduced to the plain one.
        /// </summary>
        private static RegistryKey OpenKey(IntPtr hive, string key, uint sam, bool writable, bool create = false)
        {
            RegistryView view = (sam & KEY_WOW64_32KEY) != 0 ? RegistryView.Registry32 : RegistryView.Default;
            if (view == RegistryView.Registry32 && key.StartsWith(@"SOFTWARE\WOW6432Node\", StringComparison.OrdinalIgnoreCase))
            {
                key = @"SOFTWARE\" + key.Substring(@"SOFTWARE\WOW6432Node\".Length);
            }
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
            return create ? baseKey.CreateSubKey(key) : baseKey.OpenSubKey(key, writable);
        }

        public static string ReadValueAsString(IntPtr hive, string key, string name, uint sam)
        {
            return ReadValueAsString(hive, key, name, null, sam);
        }

        /// <summary>
        /// The value as text, defaultValue when the key or the value is absent.
        /// </summary>
        public static string ReadValueAsString(IntPtr hive, string key, string name, string defaultValue, uint sam)
        {
            using (RegistryKey registryKey = OpenKey(hive, key, sam, false))
            {
                object value = registryKey == null ? null : registryKey.GetValue(name);
                return value == null ? defaultValue : value.ToString();
            }
        }

        public static Hashtable EnumerateValues(IntPtr hive, string key, uint sam)
        {
            return EnumerateValues(hive, key, string.Empty, sam);
        }

        /// <summary>
        /// The key's values whose names contain nameFilter; empty when the key is absent.
        /// </summary>
        public static Hashtable EnumerateValues(IntPtr hive, string key, string nameFilter, uint sam)
        {
            Hashtable values = new Hashtable();
            using (RegistryKey registryKey = OpenKey(hive, key, sam, false))
            {
                if (registryKey != null)
                {
                    foreach (string name in registryKey.GetValueNames())
                    {
                        if (name.Contains(nameFilter))
                        {
                            values[name] = registryKey.GetValue(name);
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// 0 when written, else an error code.
        /// </summary>
        public static uint WriteDword(IntPtr hive, string key, string name, uint value, uint sam)
        {
            try
            {
                using (RegistryKey registryKey = OpenKey(hive, key, sam, true, true))
                {
                    registryKey.SetValue(name, unchecked((int)value), RegistryValueKind.DWord);
                }
                return 0;
            }
            catch (Exception ex)
            {
                return (uint)(ex.HResult & 0xFFFF);
            }
        }

        public static bool IsKeyPresent(IntPtr hive, string key, uint sam)
        {
            using (RegistryKey registryKey = OpenKey(hive, key, sam, false))
            {
                return registryKey != null;
            }
        }

        public static void DeleteValue(IntPtr hive, string key, string name, uint sam)
        {
            using (RegistryKey registryKey = OpenKey(hive, key, sam, true))
            {
                registryKey?.DeleteValue(name, false);
            }
        }
    }
}
