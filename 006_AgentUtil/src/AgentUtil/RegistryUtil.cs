/*
 * Reads, writes, lists and deletes Windows registry keys and values through Microsoft.Win32,
 * logging results and errors through LoggerUtil. Two ways of addressing appear. Some methods open
 * a subkey under the root that matches the given RegistryHive. Others build a full path such as
 * "HKEY_LOCAL_MACHINE\SOFTWARE\App" for the static Registry.GetValue and SetValue. Where
 * is32BitCompatible is set, as it is by default, every "WOW6432Node" in the path is removed first.
 * Exceptions in each method body are caught and logged rather than thrown, and the caller gets a
 * neutral result back: nothing done, an empty array, false, null or the given default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace AgentUtil
{
    /// <summary>
    /// Holds no state: every method is static and opens its keys afresh on each call.
    /// </summary>
    class RegistryUtil
    {
        /// <summary>
        /// Deletes keyName and everything beneath it from the key at keyPath. The parent is opened
        /// writable, as DeleteSubKeyTree needs; a missing parent is logged and the call returns. A
        /// missing keyName, or one the process may not delete, throws inside and is caught and
        /// logged.
        /// </summary>
        public static void DeleteRegistryKey(RegistryHive registryHive, string keyPath, string keyName, bool is32BitCompatible = true)
        {
            try
            {
                // for 32bit compatibility , we need to replace WOW6432Node with nothing ("")
                if (is32BitCompatible)
                {
                    // Removes every occurrence in any letter case; the separators on either side
                    // are left in place.
                    keyPath = Regex.Replace(keyPath, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("DeleteRegistryKey : New Key Path : " + keyPath);
                }

                RegistryKey registryHiveKey;
                // A hive outside the five listed falls back to LocalMachine, as in every method
                // here.
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryHiveKey = Registry.LocalMachine.OpenSubKey(keyPath, true);
                        break;

                    case RegistryHive.CurrentUser:
                        registryHiveKey = Registry.CurrentUser.OpenSubKey(keyPath, true);
                        break;

                    case RegistryHive.ClassesRoot:
                        registryHiveKey = Registry.ClassesRoot.OpenSubKey(keyPath, true);
                        break;

                    case RegistryHive.CurrentConfig:
                        registryHiveKey = Registry.CurrentConfig.OpenSubKey(keyPath, true);
                        break;

                    case RegistryHive.Users:
                        registryHiveKey = Registry.Users.OpenSubKey(keyPath, true);
                        break;

                    default:
                        registryHiveKey = Registry.LocalMachine.OpenSubKey(keyPath, true);
                        break;
                }

                // OpenSubKey returns null for a path that does not exist, so this is the not-found
                // case handled without an exception.
                if (registryHiveKey == null)
                {
                    LoggerUtil.ErrorLog("DeleteRegistryKey : KeyPath not exists.");
                    return;
                }
                registryHiveKey.DeleteSubKeyTree(keyName);
                registryHiveKey.Close();
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("DeleteRegistryKey : Exception while deleting Registry Key : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Deletes one named value from keyName. The key is opened writable first; a missing key or
        /// a missing value is logged as an error, and the call returns without deleting.
        /// </summary>
        public static void DeleteRegistryValue(RegistryHive registryHive, string keyName, string valueName, bool is32BitCompatible = true)
        {
            try
            {
                // for 32bit compatibility , we need to replace WOW6432Node with nothing ("")
                if (is32BitCompatible)
                {
                    keyName = Regex.Replace(keyName, @"WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("DeleteRegistryValue : New Key : " + keyName);
                }


                RegistryKey registryHiveKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryHiveKey = Registry.LocalMachine.OpenSubKey(keyName, true);
                        break;

                    case RegistryHive.CurrentUser:
                        registryHiveKey = Registry.CurrentUser.OpenSubKey(keyName, true);
                        break;

                    case RegistryHive.ClassesRoot:
                        registryHiveKey = Registry.ClassesRoot.OpenSubKey(keyName, true);
                        break;

                    case RegistryHive.CurrentConfig:
                        registryHiveKey = Registry.CurrentConfig.OpenSubKey(keyName, true);
                        break;

                    case RegistryHive.Users:
                        registryHiveKey = Registry.Users.OpenSubKey(keyName, true);
                        break;

                    default:
                        registryHiveKey = Registry.LocalMachine.OpenSubKey(keyName, true);
                        break;
                }
                // OpenSubKey gives null when the stripped path does not exist.
                if (registryHiveKey == null)
                {
                    LoggerUtil.ErrorLog("DeleteRegistryValue : key : {0} is not Found", keyName);
                    return;
                }
                // The check goes through Registry.GetValue with a null default. Null therefore
                // means the value is absent, which stops DeleteValue from throwing on a missing
                // value. The same is32BitCompatible is passed on, so the check reads the key that
                // was opened above.
                if (ReadRegistryValue(registryHive, keyName, valueName, null, is32BitCompatible) == null)
                {
                    LoggerUtil.ErrorLog("DeleteRegistryValue : key : {0} : Value : {1} is not Found", keyName, valueName);
                    return;
                }
                // Reached only once the key is open and the value has been read back as present.
                registryHiveKey.DeleteValue(valueName);
                LoggerUtil.InfoLog("DeleteRegistryValue : In Key : {0} : Value : {1} is deleted", keyName, valueName);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("DeleteRegistryValue : Exception while deleting registry value : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Lists the names of the direct subkeys of a key opened read-only. The path is used as
        /// given, with no WOW6432Node removal. A missing key yields an empty array rather than
        /// null, so callers can loop over the result straight away.
        /// </summary>
        public static string[] GetSubKeyNames(RegistryHive registryHive, string registryKeyToObtainSubKeys)
        {
            List<string> subKeyNames = null;
            try
            {
                // Created first, so the return after the catch still has a list when opening the
                // key throws, giving an empty array.
                subKeyNames = new List<string>();
                RegistryKey registryKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubKeys);
                        break;

                    case RegistryHive.CurrentUser:
                        registryKey = Registry.CurrentUser.OpenSubKey(registryKeyToObtainSubKeys);
                        break;

                    case RegistryHive.ClassesRoot:
                        registryKey = Registry.ClassesRoot.OpenSubKey(registryKeyToObtainSubKeys);
                        break;

                    case RegistryHive.CurrentConfig:
                        registryKey = Registry.CurrentConfig.OpenSubKey(registryKeyToObtainSubKeys);
                        break;

                    case RegistryHive.Users:
                        registryKey = Registry.Users.OpenSubKey(registryKeyToObtainSubKeys);
                        break;

                    default:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                }
                // Null means the path does not exist, and the list stays empty.
                if (registryKey != null)
                {
                    LoggerUtil.InfoLog("GetSubKeyNames : Key [{0}] exists.", registryKeyToObtainSubKeys);
                    // Only names one level down are returned; deeper keys need another call for
                    // each name.
                    subKeyNames = registryKey.GetSubKeyNames().ToList<string>();
                    LoggerUtil.InfoLog("GetSubKeyNames : No. of SubKeys : {0}", subKeyNames.Count);
                }
                else
                {
                    LoggerUtil.InfoLog("GetSubKeyNames : Key [{0}] does not exists.", registryKeyToObtainSubKeys);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("GetSubKeyNames : Excption Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return subKeyNames.ToArray();
        }

        /// <summary>
        /// Follows the same pattern as GetSubKeyNames but for value names: the key is opened
        /// read-only and the path is used as given. The result is an empty array when the key is
        /// missing or the lookup throws.
        /// </summary>
        public static string[] GetValueNames(RegistryHive registryHive, string registryKeyToObtainSubValueNames)
        {
            List<string> valueNames = null;
            try
            {
                valueNames = new List<string>();
                RegistryKey registryKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;

                    case RegistryHive.CurrentUser:
                        registryKey = Registry.CurrentUser.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;

                    case RegistryHive.ClassesRoot:
                        registryKey = Registry.ClassesRoot.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;

                    case RegistryHive.CurrentConfig:
                        registryKey = Registry.CurrentConfig.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;

                    case RegistryHive.Users:
                        registryKey = Registry.Users.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;

                    default:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                }

                if (registryKey != null)
                {
                    LoggerUtil.InfoLog("GetValueNames : Key [{0}] exists.", registryKeyToObtainSubValueNames);
                    valueNames = registryKey.GetValueNames().ToList<string>();
                    LoggerUtil.InfoLog("GetValueNames : No. of SubValues : {0}", valueNames.Count);
                }
                else
                {
                    LoggerUtil.InfoLog("GetValueNames : Key [{0}] does not exists.", registryKeyToObtainSubValueNames);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("GetValueNames : Excption Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return valueNames.ToArray();
        }
        /// <summary>
        /// Reports whether the key can be opened read-only, using the path as given. A missing key
        /// is logged at error level, and a caught exception such as denied access also gives false.
        /// </summary>
        public static bool IsRegistryKeyAvailable(RegistryHive registryHive, string registryKeyToCheck)
        {
            bool isRegistryKeyAvailable = false;

            try
            {
                RegistryKey registryKey;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;

                    case RegistryHive.CurrentUser:
                        registryKey = Registry.CurrentUser.OpenSubKey(registryKeyToCheck);
                        break;

                    case RegistryHive.ClassesRoot:
                        registryKey = Registry.ClassesRoot.OpenSubKey(registryKeyToCheck);
                        break;

                    case RegistryHive.CurrentConfig:
                        registryKey = Registry.CurrentConfig.OpenSubKey(registryKeyToCheck);
                        break;

                    case RegistryHive.Users:
                        registryKey = Registry.Users.OpenSubKey(registryKeyToCheck);
                        break;

                    default:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                }

                // Only whether the open returned a key matters here.
                if (registryKey != null)
                {
                    isRegistryKeyAvailable = true;
                    LoggerUtil.InfoLog("IsRegistryKeyAvailable : Key [{0}] exists.", registryKeyToCheck);
                }
                else
                {
                    isRegistryKeyAvailable = false;
                    LoggerUtil.ErrorLog("IsRegistryKeyAvailable : Key [{0}] does not exists.", registryKeyToCheck);
                }

            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("IsRegistryKeyAvailable : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return isRegistryKeyAvailable;
        }

        /// <summary>
        /// Returns true only when the key opens and GetValue returns non-null for valueName. A
        /// missing key, a missing value and a caught exception all give false. The path is used as
        /// given.
        /// </summary>
        public static bool IsRegistryValueAvailable(RegistryHive registryHive, string registryKeyToCheck, string valueName)
        {
            bool isRegistryValueAvailable = false;

            try
            {
                RegistryKey registryKey;
                object registryValueKey;

                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;

                    case RegistryHive.CurrentUser:
                        registryKey = Registry.CurrentUser.OpenSubKey(registryKeyToCheck);
                        break;

                    case RegistryHive.ClassesRoot:
                        registryKey = Registry.ClassesRoot.OpenSubKey(registryKeyToCheck);
                        break;

                    case RegistryHive.CurrentConfig:
                        registryKey = Registry.CurrentConfig.OpenSubKey(registryKeyToCheck);
                        break;

                    case RegistryHive.Users:
                        registryKey = Registry.Users.OpenSubKey(registryKeyToCheck);
                        break;

                    default:
                        registryKey = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                }

                if (registryKey != null)
                {
                    isRegistryValueAvailable = true;
                    LoggerUtil.InfoLog("IsRegistryValueAvailable : Key [{0}] exists.", registryKeyToCheck);

                    // GetValue returns null for a name the key does not hold, so null is read as
                    // absent.
                    registryValueKey = registryKey.GetValue(valueName);
                    if (registryValueKey == null)
                    {
                        isRegistryValueAvailable = false;
                        LoggerUtil.InfoLog("IsRegistryValueAvailable : value [{0}] does not exist.", valueName);
                    }
                    else
                    {
                        isRegistryValueAvailable = true;
                        LoggerUtil.InfoLog("IsRegistryValueAvailable : value [{0}] exists.", valueName);
                    }
                }
                else
                {
                    isRegistryValueAvailable = false;
                    LoggerUtil.InfoLog("IsRegistryValueAvailable : Key [{0}] does not exist.", registryKeyToCheck);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("IsRegistryValueAvailable : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return isRegistryValueAvailable;
        }

        /// <summary>
        /// Reads a value through Registry.GetValue by turning the hive into its root name and
        /// adding keyName. DeleteRegistryValue depends on this returning null for an absent value
        /// when defaultValue is null.
        /// </summary>
        public static object ReadRegistryValue(RegistryHive registryHive, string keyName, string valueName, object defaultValue = null, bool is32BitCompatible = true)
        {
            object registry_value = null;

            try
            {
                string registryHiveKey;

                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryHiveKey = "HKEY_LOCAL_MACHINE";
                        break;

                    case RegistryHive.CurrentUser:
                        registryHiveKey = "HKEY_CURRENT_USER";
                        break;

                    case RegistryHive.ClassesRoot:
                        registryHiveKey = "HKEY_CLASSES_ROOT";
                        break;

                    case RegistryHive.CurrentConfig:
                        registryHiveKey = "HKEY_CURRENT_CONFIG";
                        break;

                    case RegistryHive.Users:
                        registryHiveKey = "HKEY_USERS";
                        break;

                    default:
                        registryHiveKey = "HKEY_LOCAL_MACHINE";
                        break;
                }

                // for 32bit compatibility , we need to replace WOW6432Node with nothing ("")
                if (is32BitCompatible)
                {
                    keyName = Regex.Replace(keyName, @"WOW6432Node", "", RegexOptions.IgnoreCase);
                    // Logged at DEBUG level, so it is visible only when the logger level is 1 or
                    // below.
                    LoggerUtil.DebugLog("ReadRegistryValue : New Key : " + keyName);
                }

                // Joins root and key with one backslash: LocalMachine and "SOFTWARE\App" give
                // "HKEY_LOCAL_MACHINE\SOFTWARE\App".
                registryHiveKey += "\\" + keyName;

                // GetValue returns defaultValue when the key exists but the value does not, and
                // null when the key itself is missing.
                registry_value = Registry.GetValue(registryHiveKey, valueName, defaultValue);
                if (registry_value != null)
                {
                    LoggerUtil.DebugLog("ReadRegistryValue : Registry Key : " + registryHiveKey + "\\" + valueName + " = " + registry_value);
                }
                else
                {
                    // Logged at ERROR level, so a missing value shows even at the default level.
                    LoggerUtil.ErrorLog("ReadRegistryValue : Registry Key Not Found : " + keyName + "\\" + valueName);
                    // Null means the key was missing or defaultValue was null; the caller's
                    // default is returned in both cases.
                    registry_value = defaultValue;
                }
            }
            catch (Exception e)
            {
                // After an exception the result is null whatever defaultValue was, unlike the
                // string-path overload below.
                LoggerUtil.ErrorLog("ReadRegistryValue : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return registry_value;
        }

        /// <summary>
        /// Reads from a full path that must begin with a root name such as "HKEY_CURRENT_USER".
        /// Registry.GetValue rejects any other start with an exception, which is caught here and
        /// turned into defaultValue. No WOW6432Node removal is done.
        /// </summary>
        public static object ReadRegistryValue(string keyName, string valueName, object defaultValue = null)
        {
            object registry_value = null;

            try
            {
                registry_value = Registry.GetValue(keyName, valueName, defaultValue);
                if (registry_value != null)
                {
                    LoggerUtil.DebugLog("Registry Key : " + keyName + "\\" + valueName + " = " + registry_value);
                }
                else
                {
                    LoggerUtil.ErrorLog("Registry Key Not Found : " + keyName + "\\" + valueName);
                    registry_value = defaultValue;
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ReadRegistryValue : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                registry_value = defaultValue;
            }

            return registry_value;
        }

        //RegistryValueKind RegistryValueType.String,DWord,Binary,MultiString,Unknown,ExpandString,DWord,None
        public static bool WriteRegistryValue(RegistryHive registryHive, string keyName, string valueName, object value, RegistryValueKind registryValueKind, bool is32BitCompatible = true)
        {
            bool ret = true;
            try
            {
                string registryHiveKey;

                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryHiveKey = "HKEY_LOCAL_MACHINE";
                        break;

                    case RegistryHive.CurrentUser:
                        registryHiveKey = "HKEY_CURRENT_USER";
                        break;

                    case RegistryHive.ClassesRoot:
                        registryHiveKey = "HKEY_CLASSES_ROOT";
                        break;

                    case RegistryHive.CurrentConfig:
                        registryHiveKey = "HKEY_CURRENT_CONFIG";
                        break;

                    case RegistryHive.Users:
                        registryHiveKey = "HKEY_USERS";
                        break;

                    default:
                        registryHiveKey = "HKEY_LOCAL_MACHINE";
                        break;
                }

                // for 32bit compatibility , we need to replace WOW6432Node with nothing ("")
                if (is32BitCompatible)
                {
                    keyName = Regex.Replace(keyName, @"WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.DebugLog("WriteRegistryValue : New Key : " + keyName);
                }

                // Joined the same way as in ReadRegistryValue, so for the same arguments both
                // reach the same path.
                registryHiveKey += "\\" + keyName;

                Registry.SetValue(registryHiveKey, valueName, value, registryValueKind);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + "\\" + valueName + " = " + value);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("WriteRegistryValue : Exception while writing Registry : {0}\n{1}", e.Message, e.StackTrace);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Writes to a full path that starts with a root name. With no kind given,
        /// Registry.SetValue picks the kind from the value's type. Returns false after a caught
        /// exception.
        /// </summary>
        public static bool WriteRegistryValue(string keyName, string valueName, object value, bool is32BitCompatible = true)
        {
            bool ret = true;
            try
            {
                // for 32bit compatibility , we need to replace WOW6432Node with nothing ("")
                if (is32BitCompatible)
                {
                    keyName = Regex.Replace(keyName, @"WOW6432Node", "", RegexOptions.IgnoreCase);
                    // Logged at INFO level, so the rewritten path appears at the default level,
                    // unlike the DEBUG line in the hive-based overloads.
                    LoggerUtil.InfoLog("WriteRegistryValue : New Key : " + keyName);
                }

                // keyName must start with a root name; Registry.SetValue throws otherwise, which
                // gives false.
                Registry.SetValue(keyName, valueName, value);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + "\\" + valueName + " = " + value);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("Exception while writing Registry : {0}\n{1}", e.Message, e.StackTrace);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Does the same as the overload above but uses the caller's kind; a value that does not
        /// match that kind makes SetValue throw, which is caught and gives false.
        /// </summary>
        public static bool WriteRegistryValue(string keyName, string valueName, object value, RegistryValueKind RegistryValueType, bool is32BitCompatible = true)
        {
            bool ret = true;
            try
            {
                // for 32bit compatibility , we need to replace WOW6432Node with nothing ("")
                if (is32BitCompatible)
                {
                    keyName = Regex.Replace(keyName, @"WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("WriteRegistryValue : New Key : " + keyName);
                }

                // Creates the key when it is missing, just as the hive-based overload does.
                Registry.SetValue(keyName, valueName, value, RegistryValueType);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + "\\" + valueName + " = " + value);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("Exception while writing Registry : {0}\n{1}", e.Message, e.StackTrace);
                ret = false;
            }

            return ret;
        }
    }
}
