/*
 * Wraps the Windows registry in static helpers that turn a RegistryHive and a key path into an
 * opened RegistryKey or a full key name, then delete, list, test, read or write. Each method
 * catches its own exceptions and logs them through LoggerUtil, so callers see failure as null,
 * false, an empty array or a default value, not as an exception. Hive values outside the five
 * handled ones fall back to LocalMachine. Methods taking is32BitCompatible (true by default) strip
 * WOW6432Node from the path first; the listing and existence checks do not. DeleteRegistryValue
 * uses ReadRegistryValue to test for the value before deleting it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security;
using System.Linq;
using System.Text.RegularExpressions;


namespace AgentUtil
{
    class RegistryUtil
    {
        /// <summary>
        /// Opens keyPath with write access and removes keyName with all its subkeys through
        /// DeleteSubKeyTree. keyName is relative to keyPath and is not passed through the
        /// WOW6432Node stripping. A missing keyPath is logged and the method returns; a missing
        /// keyName makes DeleteSubKeyTree throw, which the catch logs. Nothing is returned, so a
        /// caller cannot tell whether anything was deleted.
        /// </summary>
        public static void DeleteRegistryKey(RegistryHive registryHive, string keyPath, string keyName, bool is32BitCompatible = true)
        {
            try
            {
                // Check if the given registry keyPath should be changed to 32 bit reg key.
                if (is32BitCompatible == true)
                {
                    // Removes every occurrence of the text WOW6432Node, in any letter case, and
                    // nothing else; with the default of true, a path containing that segment
                    // cannot be reached through this method.
                    keyPath = Regex.Replace(keyPath, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("DeleteRegistryKey : New Key Path : " + keyPath);
                }

                RegistryKey rKey;
                // Maps the hive enum to its RegistryKey root; passing true to OpenSubKey asks for
                // write access, which the delete needs. Any other hive value, such as
                // PerformanceData, falls to LocalMachine.
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        rKey = Registry.LocalMachine.OpenSubKey(keyPath, true);
                        break;
                    case RegistryHive.CurrentUser:
                        rKey = Registry.CurrentUser.OpenSubKey(keyPath, true);
                        break;
                    case RegistryHive.ClassesRoot:
                        rKey = Registry.ClassesRoot.OpenSubKey(keyPath, true);
                        break;
                    case RegistryHive.CurrentConfig:
                        rKey = Registry.CurrentConfig.OpenSubKey(keyPath, true);
                        break;
                    case RegistryHive.Users:
                        rKey = Registry.Users.OpenSubKey(keyPath, true);
                        break;
                    default:
                        rKey = Registry.LocalMachine.OpenSubKey(keyPath, true);
                        break;
                }

                // OpenSubKey returns null for a key that does not exist, which is the one failure
                // handled here without an exception.
                if (rKey == null)
                {
                    LoggerUtil.ErrorLog("DeleteRegistryKey : KeyPath not exists.");
                    return;
                }

                rKey.DeleteSubKeyTree(keyName);
                rKey.Close();
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("DeleteRegistryKey : Exception while deleting Registry Key : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// keyName is the full path under the hive and valueName the value to remove from it. The
        /// key is opened for writing, then ReadRegistryValue confirms the value exists, then
        /// DeleteValue runs; a missing key or value is logged and nothing changes.
        /// </summary>
        public static void DeleteRegistryValue(RegistryHive registryHive, string keyName, string valueName, bool is32BitCompatible = true)
        {
            try
            {
                // Check if the given registry keyPath should be changed to 32 bit reg key.
                if (is32BitCompatible == true)
                {
                    // ReadRegistryValue later applies the same stripping to this already stripped
                    // name and finds nothing left to remove, so both calls address the same key.
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("DeleteRegistryValue : New Key : " + keyName);
                }

                RegistryKey rKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        rKey = Registry.LocalMachine.OpenSubKey(keyName, true);
                        break;
                    case RegistryHive.CurrentUser:
                        rKey = Registry.CurrentUser.OpenSubKey(keyName, true);
                        break;
                    case RegistryHive.ClassesRoot:
                        rKey = Registry.ClassesRoot.OpenSubKey(keyName, true);
                        break;
                    case RegistryHive.CurrentConfig:
                        rKey = Registry.CurrentConfig.OpenSubKey(keyName, true);
                        break;
                    case RegistryHive.Users:
                        rKey = Registry.Users.OpenSubKey(keyName, true);
                        break;
                    default:
                        rKey = Registry.LocalMachine.OpenSubKey(keyName, true);
                        break;
                }

                if (rKey == null)
                {
                    LoggerUtil.ErrorLog("DeleteRegistryValue : key : {0} is not Found", keyName);
                }
                else
                {
                    // Existence is checked through ReadRegistryValue with a null default, so a
                    // missing value returns null here. The same is32BitCompatible is passed on, so
                    // the read uses the same key path as the one opened above.
                    object val = RegistryUtil.ReadRegistryValue(registryHive, keyName, valueName, null, is32BitCompatible);
                    if (val == null)
                    {
                        LoggerUtil.ErrorLog("DeleteRegistryValue : key : {0} : Value : {1} is not Found", keyName, valueName);
                        return;   // registry value does not exist
                    }
                    else
                    {
                        // Because of the check above, a missing value is logged as not found
                        // rather than reaching DeleteValue, whose single-argument form throws for
                        // a missing value.
                        rKey.DeleteValue(valueName);
                        LoggerUtil.InfoLog("DeleteRegistryValue : In Key : {0} : Value : {1} is deleted", keyName, valueName);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("DeleteRegistryValue : Exception while deleting registry value : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// Returns the names of the immediate subkeys only, with the key opened read-only and no
        /// WOW6432Node stripping. A missing key gives an empty array; deeper levels need a further
        /// call per name.
        /// </summary>
        public static string[] GetSubKeyNames(RegistryHive registryHive, string registryKeyToObtainSubKeys)
        {
            List<string> registryList = null;
            try
            {
                // The list is created before anything that can throw, so the ToArray after the
                // catch never meets null and an exception also yields an empty array.
                registryList = new List<string>();
                RegistryKey rKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:    // LocalMachine
                        rKey = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    case RegistryHive.CurrentUser:    // CurrentUser
                        rKey = Registry.CurrentUser.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    case RegistryHive.ClassesRoot:    // ClassesRoot
                        rKey = Registry.ClassesRoot.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    case RegistryHive.CurrentConfig:   // CurrentConfig
                        rKey = Registry.CurrentConfig.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    case RegistryHive.Users:   // Users
                        rKey = Registry.Users.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    default:
                        rKey = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                }

                if (rKey != null)
                {
                    LoggerUtil.InfoLog("GetSubKeyNames : Key [{0}] exists.", registryKeyToObtainSubKeys);
                    registryList = rKey.GetSubKeyNames().ToList();
                    LoggerUtil.InfoLog("GetSubKeyNames : No. of SubKeys : {0}", registryList.Count);
                }
                else
                {
                    LoggerUtil.InfoLog("GetSubKeyNames : Key [{0}] does not exists.", registryKeyToObtainSubKeys);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetSubKeyNames : Excption Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return registryList.ToArray();
        }
        /// <summary>
        /// Same shape as GetSubKeyNames, but returns the value names inside the key. An unnamed
        /// default value, when set, appears as an empty string. A missing key or an exception gives
        /// an empty array.
        /// </summary>
        public static string[] GetValueNames(RegistryHive registryHive, string registryKeyToObtainSubValueNames)
        {
            List<string> valueSubNames = null;
            try
            {
                valueSubNames = new List<string>();
                RegistryKey rKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:    // LocalMachine
                        rKey = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    case RegistryHive.CurrentUser:    // CurrentUser
                        rKey = Registry.CurrentUser.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    case RegistryHive.ClassesRoot:    // ClassesRoot
                        rKey = Registry.ClassesRoot.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    case RegistryHive.CurrentConfig:   // CurrentConfig
                        rKey = Registry.CurrentConfig.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    case RegistryHive.Users:   // Users
                        rKey = Registry.Users.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    default:
                        rKey = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                }

                if (rKey != null)
                {
                    LoggerUtil.InfoLog("GetValueNames : Key [{0}] exists.", registryKeyToObtainSubValueNames);
                    valueSubNames = rKey.GetValueNames().ToList();
                    LoggerUtil.InfoLog("GetValueNames : No. of SubValues : {0}", valueSubNames.Count);
                }
                else
                {
                    LoggerUtil.InfoLog("GetValueNames : Key [{0}] does not exists.", registryKeyToObtainSubValueNames);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetValueNames : Excption Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return valueSubNames.ToArray();
        }
        /// <summary>
        /// True only when the key opens for reading. A key that exists but cannot be opened, for
        /// example for lack of rights, makes OpenSubKey throw; the catch logs it and the result
        /// stays false, the same as for a missing key. A missing key is logged as an error here,
        /// while IsRegistryValueAvailable logs it as info.
        /// </summary>
        public static Boolean IsRegistryKeyAvailable(RegistryHive registryHive, string registryKeyToCheck)
        {
            Boolean isAvailable = false;
            try
            {
                RegistryKey rKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:    // LocalMachine
                        rKey = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.CurrentUser:    // CurrentUser
                        rKey = Registry.CurrentUser.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.ClassesRoot:    // ClassesRoot
                        rKey = Registry.ClassesRoot.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.CurrentConfig:   // CurrentConfig
                        rKey = Registry.CurrentConfig.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.Users:   // Users
                        rKey = Registry.Users.OpenSubKey(registryKeyToCheck);
                        break;
                    default:
                        rKey = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                }

                if (rKey != null)
                {
                    isAvailable = true;
                    LoggerUtil.InfoLog("IsRegistryKeyAvailable : Key [{0}] exists.", registryKeyToCheck);
                }
                else
                {
                    isAvailable = false;
                    LoggerUtil.ErrorLog("IsRegistryKeyAvailable : Key [{0}] does not exists.", registryKeyToCheck);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("IsRegistryKeyAvailable : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return isAvailable;
        }
        /// <summary>
        /// Opens the key read-only and asks for valueName; the result is true only when the key
        /// exists and GetValue returns something. No WOW6432Node stripping is done here, unlike
        /// ReadRegistryValue, so the two can look at different paths for the same input.
        /// </summary>
        public static Boolean IsRegistryValueAvailable(RegistryHive registryHive, string registryKeyToCheck, string valueName)
        {
            Boolean isAvailable = false;
            try
            {
                RegistryKey rKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:    // LocalMachine
                        rKey = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.CurrentUser:    // CurrentUser
                        rKey = Registry.CurrentUser.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.ClassesRoot:    // ClassesRoot
                        rKey = Registry.ClassesRoot.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.CurrentConfig:   // CurrentConfig
                        rKey = Registry.CurrentConfig.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.Users:   // Users
                        rKey = Registry.Users.OpenSubKey(registryKeyToCheck);
                        break;
                    default:
                        rKey = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                }

                if (rKey != null)
                {
                    isAvailable = true;
                    LoggerUtil.InfoLog("IsRegistryValueAvailable : Key [{0}] exists.", registryKeyToCheck);
                    // GetValue returns null for an absent value, so null is the only missing
                    // signal; a null or empty valueName reads the key's unnamed default value
                    // instead.
                    object checkValue = rKey.GetValue(valueName);
                    if (checkValue == null)
                    {
                        isAvailable = false;
                        LoggerUtil.InfoLog("IsRegistryValueAvailable : value [{0}] does not exist.", valueName);
                    }
                    else
                    {
                        isAvailable = true;
                        LoggerUtil.InfoLog("IsRegistryValueAvailable : value [{0}] exists.", valueName);
                    }
                }
                else
                {
                    isAvailable = false;
                    LoggerUtil.InfoLog("IsRegistryValueAvailable : Key [{0}] does not exist.", registryKeyToCheck);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("IsRegistryValueAvailable : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return isAvailable;
        }

        /// <summary>
        /// Builds a full key name from the hive root and keyName and reads it through the static
        /// Registry.GetValue; for example CurrentUser with keyName Software\App gives
        /// HKEY_CURRENT_USER\Software\App. The result is the stored value, or defaultValue when the
        /// key or the value is missing. If an exception is thrown the result is null even when a
        /// default was given, whereas the string overload below returns the default.
        /// </summary>
        public static object ReadRegistryValue(RegistryHive registryHive, string keyName, string valueName, object defaultValue = null, bool is32BitCompatible = true)
        {
            object regValue = null;

            try
            {
                string regHive = null;
                // Turns the hive into the text root that Registry.GetValue expects at the start of
                // a key name; any hive value not listed becomes HKEY_LOCAL_MACHINE.
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        regHive = "HKEY_LOCAL_MACHINE";
                        break;
                    case RegistryHive.CurrentUser:
                        regHive = "HKEY_CURRENT_USER";
                        break;
                    case RegistryHive.ClassesRoot:
                        regHive = "HKEY_CLASSES_ROOT";
                        break;
                    case RegistryHive.CurrentConfig:
                        regHive = "HKEY_CURRENT_CONFIG";
                        break;
                    case RegistryHive.Users:
                        regHive = "HKEY_USERS";
                        break;
                    default:
                        regHive = "HKEY_LOCAL_MACHINE";
                        break;
                }
                // Check if the given registry keyPath should be changed to 32 bit reg key.
                if (is32BitCompatible == true)
                {
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.DebugLog("ReadRegistryValue : New Key : " + keyName);
                }

                // Root and path are joined with one backslash, so keyName is expected to start
                // below the root, without a root name of its own.
                regHive = regHive + "\\" + keyName;

                // Registry.GetValue returns null when the key itself is missing and returns
                // defaultValue when only the value is missing, so the branch below also runs for a
                // non-null default.
                regValue = Microsoft.Win32.Registry.GetValue(regHive, valueName, defaultValue);
                if (regValue != null)
                {
                    LoggerUtil.DebugLog("ReadRegistryValue : Registry Key : " + regHive + "\\" + valueName + " = " + regValue);
                }
                else
                {
                    LoggerUtil.ErrorLog("ReadRegistryValue : Registry Key Not Found : " + keyName + "\\" + valueName);
                    // Covers the missing-key case, where GetValue gave null; with a null default
                    // the result stays null.
                    regValue = defaultValue;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ReadRegistryValue : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return regValue;
        }

        /// <summary>
        /// keyName has to begin with a root name such as HKEY_LOCAL_MACHINE, since it goes straight
        /// to Registry.GetValue, which throws on an unknown root. No WOW6432Node stripping is done.
        /// A missing key, a missing value or an exception all end in defaultValue.
        /// </summary>
        public static object ReadRegistryValue(string keyName, string valueName, object defaultValue = null)
        {
            object regValue = null;

            try
            {
                regValue = Microsoft.Win32.Registry.GetValue(keyName, valueName, defaultValue);
                if (regValue != null)
                {
                    LoggerUtil.DebugLog("Registry Key : " + keyName + "\\" + valueName + " = " + regValue);
                }
                else
                {
                    LoggerUtil.ErrorLog("Registry Key Not Found : " + keyName + "\\" + valueName);
                    regValue = defaultValue;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ReadRegistryValue : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                regValue = defaultValue;
            }
            return regValue;
        }
        /// <summary>
        /// Builds the full key name the same way as ReadRegistryValue and writes through
        /// Registry.SetValue, which creates the key if it does not exist. A value whose .NET type
        /// does not fit registryValueKind makes SetValue throw; that, like any other error, is
        /// logged and turns the result into false. True means only that SetValue returned without
        /// throwing.
        /// </summary>
        public static Boolean WriteRegistryValue(RegistryHive registryHive, string keyName, string valueName, object value, RegistryValueKind registryValueKind, bool is32BitCompatible = true)
        {
            Boolean retVal = true;
            try
            {
                String regHive = null;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        regHive = "HKEY_LOCAL_MACHINE";
                        break;
                    case RegistryHive.CurrentUser:
                        regHive = "HKEY_CURRENT_USER";
                        break;
                    case RegistryHive.ClassesRoot:
                        regHive = "HKEY_CLASSES_ROOT";
                        break;
                    case RegistryHive.CurrentConfig:
                        regHive = "HKEY_CURRENT_CONFIG";
                        break;
                    case RegistryHive.Users:
                        regHive = "HKEY_USERS";
                        break;
                    default:
                        regHive = "HKEY_LOCAL_MACHINE";
                        break;
                }
                // Check if the given registry keyPath should be changed to 32 bit reg key.
                if (is32BitCompatible == true)
                {
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.DebugLog("WriteRegistryValue : New Key : " + keyName);
                }

                // Root and path are joined with one backslash; keyName is expected to start below
                // the root.
                regHive = regHive + "\\" + keyName;
                Microsoft.Win32.Registry.SetValue(regHive, valueName, value, registryValueKind);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + "\\" + valueName + " = " + value);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("WriteRegistryValue : Exception while writing Registry : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Takes a full key name that starts with its root, with no hive argument. Without a
        /// RegistryValueKind, SetValue picks the kind from the value's type: an int becomes a
        /// DWORD, a string array a multi-string, a byte array binary, and most other types are
        /// stored as strings.
        /// </summary>
        public static Boolean WriteRegistryValue(string keyName, string valueName, object value, bool is32BitCompatible = true)
        {
            Boolean retVal = true;
            try
            {
                // Check if the given registry keyPath should be changed to 32 bit reg key.
                if (is32BitCompatible == true)
                {
                    // ReadRegistryValue(string, ...) does no such stripping, so for a full name
                    // containing WOW6432Node this write and that read address different paths.
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("WriteRegistryValue : New Key : " + keyName);
                }

                Microsoft.Win32.Registry.SetValue(keyName, valueName, value);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + "\\" + valueName + " = " + value);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Exception while writing Registry : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Same as the overload above, but the value kind is given explicitly instead of being
        /// inferred; a value that cannot be stored as that kind makes SetValue throw, which is
        /// logged and returns false.
        /// </summary>
        public static Boolean WriteRegistryValue(string keyName, string valueName, object value, RegistryValueKind RegistryValueType, bool is32BitCompatible = true)
        {
            Boolean retVal = true;
            try
            {
                // Check if the given registry keyPath should be changed to 32 bit reg key.
                if (is32BitCompatible == true)
                {
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("WriteRegistryValue : New Key : " + keyName);
                }

                Microsoft.Win32.Registry.SetValue(keyName, valueName, value, RegistryValueType);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + "\\" + valueName + " = " + value);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Exception while writing Registry : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            return retVal;
        }
    }
}
