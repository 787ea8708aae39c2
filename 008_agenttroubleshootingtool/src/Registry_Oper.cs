/*
 * Reads and writes registry values under HKEY_LOCAL_MACHINE\SOFTWARE through
 * NativeRegistryInterop, passing the WOW32 flag on every call. Each public method prefixes the
 * caller's subkey with SOFTWARE\, hands it to an interop call, and logs empty results or failures.
 * Exceptions are caught and logged rather than passed to callers.
 */
using System;
using System.Collections;
using System.Management;
using Microsoft.Win32;

namespace agent_troubleshooting_tool
{
    internal class Registry_Oper
    {
        private static readonly IntPtr HKLM = NativeRegistryInterop.HKEY_LOCAL_MACHINE;
        /// <summary>
        /// 0x0200 is the Win32 KEY_WOW64_32KEY access flag, which requests the 32-bit registry
        /// view.
        /// </summary>
        private const uint WOW32 = 0x0200;

        /// <summary>
        /// Returns the key's values as enumerated by the interop and logs when the table is empty.
        /// If the interop throws, the freshly created empty table is returned.
        /// </summary>
        public Hashtable Enumerate_Key(string subkey)
        {
            Hashtable MyHash = new Hashtable();
            try
            {
                string SubkeyPath = @"SOFTWARE\" + subkey;
                MyHash = NativeRegistryInterop.EnumerateValues(HKLM, SubkeyPath, WOW32);
                if (MyHash.Count == 0)
                {
                    Logger.USERMSG("Enumerate_Key : No values found or key not present for subkey : " + subkey);
                }
                return MyHash;
            }
            catch (Exception ex)
            {
                Logger.USERMSG("Exception occured in Enumerate_Key " + ex.Message);
                return MyHash;
            }
        }

        /// <summary>
        /// Same as the one-argument overload, but specific_value is also passed to the interop as a
        /// filter.
        /// </summary>
        public Hashtable Enumerate_Key(string subkey, string specific_value)
        {
            Hashtable MyHash = new Hashtable();
            try
            {
                string SubkeyPath = @"SOFTWARE\" + subkey;
                MyHash = NativeRegistryInterop.EnumerateValues(HKLM, SubkeyPath, specific_value, WOW32);
                if (MyHash.Count == 0)
                {
                    Logger.USERMSG("Enumerate_Key : No matching values found for subkey : " + subkey + " filter : " + specific_value);
                }
                return MyHash;
            }
            catch (Exception ex)
            {
                Logger.USERMSG("Exception occured in Enumerate_Key " + ex.Message);
                return MyHash;
            }
        }

        public int get_intvalue(string subkey, string valueNameToRetrieve)
        {
            int valueToReturn = 0;
            try
            {
                string SubkeyPath = @"SOFTWARE\" + subkey;
                string rawValue   = NativeRegistryInterop.ReadValueAsString(HKLM, SubkeyPath, valueNameToRetrieve, WOW32);
                if (rawValue != null)
                {
                    // TryParse sets the output to 0 on failure. So "42" yields 42, while "abc", a
                    // missing value or a stored 0 all yield 0.
                    int.TryParse(rawValue, out valueToReturn);
                }
                return valueToReturn;
            }
            catch(Exception ex)
            {
                Logger.DEBUGMSG("Exception occured in get_intvalue - " + ex.Message + "Subkey , Value" + subkey + " " + valueToReturn);
                return valueToReturn;
            }
        }

        public void write_intvalue(string subkey, string valueName, int value)
        {
            try
            {
                string SubkeyPath = @"SOFTWARE\" + subkey;
                // In the default unchecked context the cast stores -1 as 0xFFFFFFFF. A nonzero rc
                // is logged as a failure, not thrown.
                uint rc = NativeRegistryInterop.WriteDword(HKLM, SubkeyPath, valueName, (uint)value, WOW32);
                if (rc != 0)
                {
                    Logger.DEBUGMSG("write_intvalue : Failed with error code " + rc + " Subkey: " + subkey + " ValueName: " + valueName);
                }
            }
            catch(Exception ex)
            {
                Logger.DEBUGMSG("Exception occured in write_intvalue - " + ex.Message + "Subkey , Value Name, Value " + subkey + " " + valueName + " " + value);
            }
        }
    }
}
