/*
 * Wraps Microsoft.Win32.Registry to delete keys and values, list subkey and value names, check
 * whether a key or value exists, and read and write values. Methods that open keys map the
 * RegistryHive to the matching root key, and any hive not listed falls back to LocalMachine. The
 * read and write methods instead turn the hive into a root name such as HKEY_LOCAL_MACHINE and
 * prefix it to the path, because Registry.GetValue and SetValue take a full key name. Where
 * is32BitCompatible is true, which is the default, the text WOW6432Node is cut out of the path in
 * any letter case before use; the listing and existence checks take no such flag. Every method
 * catches its own exceptions, logs them through LoggerUtil, and returns a neutral result instead
 * of throwing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace AgentUtil
{
    class RegistryUtil
    {
        /// <summary>
        /// Deletes keyName and everything beneath it from the parent key at keyPath. A missing
        /// parent is logged and the method returns. A missing keyName makes DeleteSubKeyTree throw;
        /// that lands in the catch and is logged, so the caller never sees it.
        /// </summary>
        public static void DeleteRegistryKey(RegistryHive registryHive, string keyPath, string keyName, bool is32BitCompatible = true)
        {
            try
            {
                if (is32BitCompatible == true)
                {
                    // WOW6432Node contains no regex pattern characters, so Regex.Replace treats it
                    // as literal text, matched anywhere in the path. A path without it comes back
                    // unchanged.
                    keyPath = Regex.Replace(keyPath, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("DeleteRegistryKey : New Key Path : " + keyPath);
                }
                RegistryKey registryKey;

                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        // The parent is opened writable because DeleteSubKeyTree needs write
                        // access on it. Without the true argument, the delete would fail with an
                        // exception.
                        registryKey = Registry.LocalMachine.OpenSubKey(keyPath,true);
                        break;
                    case RegistryHive.CurrentUser:
                        registryKey = Registry.CurrentUser.OpenSubKey(keyPath,true);
                        break;
                    case RegistryHive.ClassesRoot:
                        registryKey = Registry.ClassesRoot.OpenSubKey(keyPath,true);
                        break;
                    case RegistryHive.CurrentConfig:
                        registryKey = Registry.CurrentConfig.OpenSubKey(keyPath,true);
                        break;
                    case RegistryHive.Users:
                        registryKey = Registry.Users.OpenSubKey(keyPath,true);
                        break;
                    // Any hive not listed above, such as PerformanceData, is treated as
                    // LocalMachine.
                    default:
                        registryKey = Registry.LocalMachine.OpenSubKey(keyPath,true);
                        break;
                }
                // This early return only checks that the parent exists. The existence of the key
                // being deleted is left to DeleteSubKeyTree.
                if (registryKey == null)
                {
                    LoggerUtil.ErrorLog("DeleteRegistryKey : KeyPath not exists.");
                    return;
                }
                else
                {
                    registryKey.DeleteSubKeyTree(keyName);
                    registryKey.Close();
                }
            }

            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("DeleteRegistryKey : Exception while deleting Registry Key : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes one value from keyName. It opens the key writable, then confirms the value
        /// through ReadRegistryValue with a null default. That call returns null when the value is
        /// absent or the read fails, so DeleteValue only runs on a value the read could see.
        /// </summary>
        public static void DeleteRegistryValue(RegistryHive registryHive, string keyName, string valueName, bool is32BitCompatible = true)
        {
            try
            {  
                if (is32BitCompatible == true){
                    // Stripping happens before the key is opened and before the existence check,
                    // so both steps work on the same adjusted path.
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("DeleteRegistryValue : New Key : " + keyName);
                }
                RegistryKey registryKey;

                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        registryKey = Registry.LocalMachine.OpenSubKey(keyName,true);
                        break;
                    case RegistryHive.CurrentUser:
                        registryKey = Registry.CurrentUser.OpenSubKey(keyName,true);
                        break;
                    case RegistryHive.ClassesRoot:
                        registryKey = Registry.ClassesRoot.OpenSubKey(keyName,true);
                        break;
                    case RegistryHive.CurrentConfig:
                        registryKey = Registry.CurrentConfig.OpenSubKey(keyName,true);
                        break;
                    case RegistryHive.Users:
                        registryKey = Registry.Users.OpenSubKey(keyName,true);
                        break;
                    default:
                        registryKey = Registry.LocalMachine.OpenSubKey(keyName,true);
                        break;
                }
                
                // There are three outcomes: the key is missing, the value is missing, or the value
                // is deleted. The check passes the already stripped keyName and the same flag, so
                // ReadRegistryValue looks at the same key; its own second strip finds nothing left
                // to remove.
                if (registryKey == null)
                {
                    LoggerUtil.ErrorLog("DeleteRegistryValue : key : {0} is not Found", keyName);
                }
                else if (ReadRegistryValue(registryHive, keyName, valueName, null, is32BitCompatible) == null)
                {
                    LoggerUtil.ErrorLog("DeleteRegistryValue : key : {0} : Value : {1} is not Found",
                        keyName, valueName);
                }
                else
                {
                    registryKey.DeleteValue(valueName);
                    LoggerUtil.InfoLog("DeleteRegistryValue : In Key : {0} : Value : {1} is deleted",
                        keyName, valueName);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("DeleteRegistryValue : Exception while deleting registry value : {0}\n{1}",ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the names of the immediate subkeys of a key opened read-only, using the path as
        /// given, with no WOW6432Node removal. A missing key or an exception yields an empty array,
        /// because the list is created as the first step inside the try.
        /// </summary>
        public static string[] GetSubKeyNames(RegistryHive registryHive, string registryKeyToObtainSubKeys)
        {
            List<string> subKeysNamesList = null;
            try
            {
                subKeysNamesList = new List<string>();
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
                
                if (registryKey != null)
                {
                    LoggerUtil.InfoLog("GetSubKeyNames : Key [{0}] exists.", registryKeyToObtainSubKeys);
                    // ToList replaces the empty list only when the key opened. Only direct
                    // children are listed, not deeper descendants.
                    subKeysNamesList = registryKey.GetSubKeyNames().ToList();
                    LoggerUtil.InfoLog("GetSubKeyNames : No. of SubKeys : {0}", subKeysNamesList.Count);
                }
                else
                {
                    LoggerUtil.InfoLog("GetSubKeyNames : Key [{0}] does not exists.", registryKeyToObtainSubKeys);
                }
            }
			catch (Exception ex) {
                LoggerUtil.ErrorLog("GetSubKeyNames : Excption Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return subKeysNamesList.ToArray();
        }

        /// <summary>
        /// Follows the same pattern as GetSubKeyNames, but lists the names of values held directly
        /// in the key. A missing key or an error gives an empty array.
        /// </summary>
        public static string[] GetValueNames(RegistryHive registryHive, string registryKeyToObtainSubValueNames)
        {
            List<string> subValueNamesList = null;
            try
            {
                subValueNamesList = new List<string>();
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
                
                if (registryKey != null){
                    LoggerUtil.InfoLog("GetValueNames : Key [{0}] exists.", registryKeyToObtainSubValueNames);
                    // Only values stored in this key are named here; values inside its subkeys are
                    // not included.
                    subValueNamesList = registryKey.GetValueNames().ToList();
                    LoggerUtil.InfoLog("GetValueNames : No. of SubValues : {0}", subValueNamesList.Count);
                }
                else{
                    LoggerUtil.InfoLog("GetValueNames : Key [{0}] does not exists.", registryKeyToObtainSubValueNames);
                }
            }
			catch (Exception ex) {
                LoggerUtil.ErrorLog("GetValueNames : Excption Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return subValueNamesList.ToArray();
        }

        /// <summary>
        /// Returns true only when the key opens for reading. An exception, such as a permission
        /// failure thrown by OpenSubKey, is caught and leaves false, so a key that exists but
        /// cannot be read also reports false.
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
                
                if (registryKey != null){
                    isRegistryKeyAvailable = true;
                    LoggerUtil.InfoLog("IsRegistryKeyAvailable : Key [{0}] exists.", registryKeyToCheck);
                }
                else if (registryKey == null){
                    isRegistryKeyAvailable = false;
                    LoggerUtil.ErrorLog("IsRegistryKeyAvailable : Key [{0}] does not exists.", registryKeyToCheck);
                }
            }
            catch (Exception ex) {
                LoggerUtil.ErrorLog("IsRegistryKeyAvailable : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return isRegistryKeyAvailable;
        }

        /// <summary>
        /// Returns true only when the key opens and GetValue returns non-null for valueName.
        /// GetValue returns null for a missing value, so a value holding any data, even an empty
        /// string, counts as present.
        /// </summary>
        public static bool IsRegistryValueAvailable(RegistryHive registryHive, string registryKeyToCheck, string valueName)
        {
            bool isRegistryValueAvailable = false;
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
                
                if (registryKey != null){
                    isRegistryValueAvailable = true;
                    LoggerUtil.InfoLog("IsRegistryValueAvailable : Key [{0}] exists.", registryKeyToCheck);
                    // No default is passed to GetValue, so null here can only mean the value is
                    // absent.
                    object valueObtained = registryKey.GetValue(valueName);
                    if (valueObtained == null){
                        isRegistryValueAvailable = false;
                        LoggerUtil.InfoLog("IsRegistryValueAvailable : value [{0}] does not exist.", valueName);
                    }
                    else{
                        isRegistryValueAvailable = true;
                        LoggerUtil.InfoLog("IsRegistryValueAvailable : value [{0}] exists.", valueName);
                    }
                }
                else{
                    isRegistryValueAvailable = false;
                    LoggerUtil.InfoLog("IsRegistryValueAvailable : Key [{0}] does not exist.", registryKeyToCheck);
                }
            }
            catch (Exception ex) {
                LoggerUtil.ErrorLog("IsRegistryValueAvailable : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return isRegistryValueAvailable;
        }

        /// <summary>
        /// Builds a full name, so LocalMachine with SOFTWARE\App becomes
        /// HKEY_LOCAL_MACHINE\SOFTWARE\App, and passes it to Registry.GetValue. That call returns
        /// null when the key is missing and defaultValue when only the value is missing, so both
        /// cases end with defaultValue. A value that is found is returned as the object GetValue
        /// produced.
        /// </summary>
        public static Object ReadRegistryValue(RegistryHive registryHive, string keyName, string valueName, object defaultValue = null, bool is32BitCompatible = true)
        {
            Object regValue = null;
            try 
            {
                String regKeyName;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        regKeyName = "HKEY_LOCAL_MACHINE";
                        break;
                    case RegistryHive.CurrentUser:
                        regKeyName = "HKEY_CURRENT_USER";
                        break;
                    case RegistryHive.ClassesRoot:
                        regKeyName = "HKEY_CLASSES_ROOT";
                        break;
                    case RegistryHive.CurrentConfig:
                        regKeyName = "HKEY_CURRENT_CONFIG";
                        break;
                   case RegistryHive.Users:
                        regKeyName = "HKEY_USERS";
                        break;
                    default:
                         regKeyName = "HKEY_LOCAL_MACHINE";
                        break;
                }

                // Stripping runs after the root name is chosen and before the join, so only the
                // caller's part of the path is changed.
                if (is32BitCompatible == true)
                {
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.DebugLog("ReadRegistryValue : New Key : " + keyName);
                }

                regKeyName = regKeyName +"\\"+ keyName;
                regValue = Microsoft.Win32.Registry.GetValue(regKeyName, valueName, defaultValue);

                // If defaultValue is non-null and only the value is missing, GetValue already
                // hands back defaultValue. The else branch is then skipped, and the debug line
                // logs the default as if it had been read.
                if (regValue != null)
                    LoggerUtil.DebugLog("ReadRegistryValue : Registry Key : " + regKeyName + "\\" + valueName + " = " + regValue);
                else
                {

                    LoggerUtil.ErrorLog("ReadRegistryValue : Registry Key Not Found : " + keyName + "\\" + valueName);
                    regValue = defaultValue;
                }
            }
            catch (Exception ex)
            {
                // On an exception, regValue stays null rather than becoming defaultValue; the
                // overload that takes a full key name returns defaultValue instead.
                LoggerUtil.ErrorLog("ReadRegistryValue : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return regValue;
        }

        /// <summary>
        /// Takes a full key name that must begin with a root such as HKEY_CURRENT_USER. It does no
        /// hive mapping and no WOW6432Node removal. A missing key, a missing value and any
        /// exception all return defaultValue.
        /// </summary>
        public static Object ReadRegistryValue(string keyName, string valueName, object defaultValue = null)
        {
            Object regValue=null;
            try 
            {
                regValue = Microsoft.Win32.Registry.GetValue(keyName, valueName, defaultValue);

                if (regValue != null)
                    LoggerUtil.DebugLog("Registry Key : " + keyName + "\\" + valueName + " = " + regValue);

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
        /// Writes valueName under the full name built from the hive and keyName, using the given
        /// kind. Registry.SetValue creates the key path if it does not exist yet. The method
        /// returns true unless something throws, for example when value cannot be stored as
        /// registryValueKind, such as a non-numeric string written as DWord.
        /// </summary>
        public static bool WriteRegistryValue(RegistryHive registryHive, string keyName, string valueName, object value, RegistryValueKind registryValueKind, bool is32BitCompatible = true)
        {
            bool result = true;
            try
            {
                String regKeyName;
                switch (registryHive)
                {
                    case RegistryHive.LocalMachine:
                        regKeyName = "HKEY_LOCAL_MACHINE";
                        break;
                    case RegistryHive.CurrentUser:
                        regKeyName = "HKEY_CURRENT_USER";
                        break;
                    case RegistryHive.ClassesRoot:
                        regKeyName = "HKEY_CLASSES_ROOT";
                        break;
                    case RegistryHive.CurrentConfig:
                        regKeyName = "HKEY_CURRENT_CONFIG";
                        break;
                    case RegistryHive.Users:
                        regKeyName = "HKEY_USERS";
                        break;
                    default:
                        regKeyName = "HKEY_LOCAL_MACHINE";
                        break;
                }

                if (is32BitCompatible == true)
                {
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.DebugLog("WriteRegistryValue : New Key : " + keyName);
                }

                // The root name and keyName are joined with one backslash, in the same shape as in
                // ReadRegistryValue, so a value written here is read back from the same path.
                regKeyName = regKeyName + "\\" + keyName;
                Microsoft.Win32.Registry.SetValue(regKeyName, valueName, value, registryValueKind);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + "\\" + valueName + " = " + value);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("WriteRegistryValue : Exception while writing Registry : {0}\n{1}", ex.Message, ex.StackTrace);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// keyName here is a full name including its root, for example
        /// HKEY_LOCAL_MACHINE\SOFTWARE\App, and WOW6432Node is removed from that whole string. With
        /// no kind given, SetValue infers the registry value kind from the .NET type of value.
        /// </summary>
        public static bool WriteRegistryValue(string keyName, string valueName, object value, bool is32BitCompatible = true)
        {
            bool result = true;
            try
            {
                if (is32BitCompatible == true)
                {
                    keyName = Regex.Replace(keyName, "WOW6432Node", "", RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("WriteRegistryValue : New Key : " + keyName);
                }

                Microsoft.Win32.Registry.SetValue(keyName, valueName, value);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + "\\" + valueName + " = " + value);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Exception while writing Registry : {0}\n{1}", ex.Message, ex.StackTrace);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// This is the full-name variant with an explicit kind. Like the other writers, it reports
        /// failure only through the false return and the log.
        /// </summary>
        public static bool WriteRegistryValue(string keyName, string valueName, object value, RegistryValueKind RegistryValueType, bool is32BitCompatible = true)
        {
            bool result = true;
            try
            {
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
                result = false;
            }
            return result;
        }
    }
}
