/*
 * Wraps Microsoft.Win32 registry access in static helpers that take a RegistryHive plus a key path
 * and read, write, list, check or delete keys and values under that hive. Two access styles are
 * mixed: the delete, list and existence methods pick a root RegistryKey and call OpenSubKey, while
 * the read and write methods build a full "HKEY_...\path" string for Registry.GetValue and
 * Registry.SetValue. Each method that takes is32BitCompatible strips every WOW6432Node segment
 * from the path first when it is true. Exceptions are caught and logged through LoggerUtil rather
 * than rethrown, so callers learn of failures only from return values such as false, null, a
 * default value or an empty array. DeleteRegistryValue calls ReadRegistryValue to confirm a value
 * exists before deleting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace AgentUtil {
    /// <summary>
    /// Holds no state: every member is static and no field is kept between calls, so each call
    /// resolves its key from the Registry roots again.
    /// </summary>
    class RegistryUtil {

        /// <summary>
        /// API to delete a Registry Key
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <param name="keyPath">Registry Key Path
        /// Example:
        /// Software\CompanyName\AppName
        /// </param>
        /// <param name="keyName">Registry Key's Name</param>
        /// <param name="is32BitCompatible">Set 32 bit compatible</param>
        public static void DeleteRegistryKey(RegistryHive registryHive, string keyPath, string keyName, bool is32BitCompatible = true) {
            // Any exception from opening or deleting lands in the catch below and is only logged,
            // including the one DeleteSubKeyTree throws when keyName does not exist under keyPath.
            try {

                if(is32BitCompatible) {
                    // Removes every case-insensitive occurrence of WOW6432Node but keeps the
                    // backslashes around it, so "Software\WOW6432Node\App" becomes
                    // "Software\\App"; the path is then opened through the process's own registry
                    // view rather than through the named node.
                    keyPath = System.Text.RegularExpressions.Regex.Replace(keyPath, "WOW6432Node", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("DeleteRegistryKey : New Key Path : " + keyPath);
                }

                RegistryKey key;

                // Maps the hive enum onto the matching Registry root; any other enum value, such
                // as PerformanceData, falls back to LocalMachine. The true argument opens the
                // parent writable, which DeleteSubKeyTree needs.
                switch(registryHive) {
                    case RegistryHive.ClassesRoot:
                        key = Registry.ClassesRoot.OpenSubKey(keyPath, true);
                        break;
                    case RegistryHive.CurrentConfig:
                        key = Registry.CurrentConfig.OpenSubKey(keyPath, true);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Registry.CurrentUser.OpenSubKey(keyPath, true);
                        break;
                    case RegistryHive.LocalMachine:
                        key = Registry.LocalMachine.OpenSubKey(keyPath, true);
                        break;
                    case RegistryHive.Users:
                        key = Registry.Users.OpenSubKey(keyPath, true);
                        break;
                    default:
                        key = Registry.LocalMachine.OpenSubKey(keyPath, true);
                        break;
                }

                // OpenSubKey returns null when keyPath does not exist under the chosen hive; that
                // case is logged and nothing is deleted.
                if(key != null) {

                    // Removes keyName and all of its descendants, so keyName is relative to the
                    // opened keyPath, not to the hive root.
                    key.DeleteSubKeyTree(keyName);
                    key.Close();

                }
                else {
                    LoggerUtil.ErrorLog("DeleteRegistryKey : KeyPath not exists.");
                }
            }
            catch(Exception e) {
                // The method returns normally after logging, so the caller cannot tell a failed
                // delete from a successful one.
                LoggerUtil.ErrorLog("DeleteRegistryKey : Exception while deleting Registry Key : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// API to delete a Registry Key's Value
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <param name="keyName">Registry Key's Name
        /// Example:
        /// Software\CompanyName\AppName
        /// </param>
        /// <param name="valueName">Registry Key's Value Name</param>
        /// <param name="is32BitCompatible">Set 32 bit compatible</param>
        public static void DeleteRegistryValue(RegistryHive registryHive, string keyName, string valueName, bool is32BitCompatible = true) {
            // Steps run in order: strip the path, open it writable, confirm the value exists, then
            // delete; a missing key or value returns early with an error log and no exception.
            try {

                if(is32BitCompatible) {
                    // The stripped path is also what the existence check below passes to
                    // ReadRegistryValue, so that call's own stripping finds nothing more to
                    // remove.
                    keyName = System.Text.RegularExpressions.Regex.Replace(keyName, "WOW6432Node", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("DeleteRegistryValue : New Key : " + keyName);
                }

                RegistryKey key;

                // Same hive-to-root mapping as DeleteRegistryKey, again opened writable because
                // DeleteValue needs write access.
                switch(registryHive) {
                    case RegistryHive.ClassesRoot:
                        key = Registry.ClassesRoot.OpenSubKey(keyName, true);
                        break;
                    case RegistryHive.CurrentConfig:
                        key = Registry.CurrentConfig.OpenSubKey(keyName, true);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Registry.CurrentUser.OpenSubKey(keyName, true);
                        break;
                    case RegistryHive.LocalMachine:
                        key = Registry.LocalMachine.OpenSubKey(keyName, true);
                        break;
                    case RegistryHive.Users:
                        key = Registry.Users.OpenSubKey(keyName, true);
                        break;
                    default:
                        key = Registry.LocalMachine.OpenSubKey(keyName, true);
                        break;
                }

                if(key == null) {
                    LoggerUtil.ErrorLog("DeleteRegistryValue : key : {0} is not Found", keyName);
                    return;
                }
                else if(ReadRegistryValue(registryHive, keyName, valueName) == null) {
                    LoggerUtil.ErrorLog("DeleteRegistryValue : key : {0} : Value : {1} is not Found", keyName, valueName);
                    return;

                }
                else {
                    // Reached only after the value was found, so a missing-value error is not
                    // expected here; access errors still go to the catch.
                    key.DeleteValue(valueName);
                    LoggerUtil.InfoLog("DeleteRegistryValue : In Key : {0} : Value : {1} is deleted", keyName, valueName);
                }
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("DeleteRegistryValue : Exception while deleting registry value : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Retrieves Sub Keys in the given key path
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <param name="registryKeyToObtainSubKeys">Registry Key to obtain Sub Keys</param>
        /// <returns>Returns SubKeys</returns>
        public static string[] GetSubKeyNames(RegistryHive registryHive, string registryKeyToObtainSubKeys) {
            // Replaced with an empty list before anything is opened, so the final ToArray has a
            // list to convert even when an exception is caught.
            List<string> subkeynames = null;
            try {

                subkeynames = new List<string>();

                RegistryKey key;

                // Unlike the delete and write helpers, no WOW6432Node stripping happens here; the
                // path is used exactly as passed. OpenSubKey without a second argument opens the
                // key read-only, which is enough for listing.
                switch(registryHive) {
                    case RegistryHive.ClassesRoot:
                        key = Registry.ClassesRoot.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    case RegistryHive.CurrentConfig:
                        key = Registry.CurrentConfig.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Registry.CurrentUser.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    case RegistryHive.LocalMachine:
                        key = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    case RegistryHive.Users:
                        key = Registry.Users.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                    default:
                        key = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubKeys);
                        break;
                }

                if(key != null) {

                    LoggerUtil.InfoLog("GetSubKeyNames : Key [{0}] exists.", registryKeyToObtainSubKeys);

                    // Lists only the immediate child key names, not deeper descendants; an
                    // existing key with no children gives an empty list.
                    subkeynames = key.GetSubKeyNames().ToList();

                    LoggerUtil.InfoLog("GetSubKeyNames : No. of SubKeys : {0}", subkeynames.Count);

                }
                else {
                    
                    LoggerUtil.InfoLog("GetSubKeyNames : Key [{0}] does not exists.", registryKeyToObtainSubKeys);

                }

            }
            catch(Exception e) {

                LoggerUtil.ErrorLog("GetSubKeyNames : Excption Caught : {0}\n{1}", e.Message, e.StackTrace);

            }
           
            // Gives an empty array when the key does not exist and also when an exception was
            // caught before the names were read, so callers cannot tell those cases apart from a
            // key with no subkeys.
            return subkeynames.ToArray();

        }

        /// <summary>
        /// Retrieves Sub Values in the given Key
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <param name="registryKeyToObtainSubValueNames">Registry Key to Obtain Sub Values</param>
        /// <returns>Returns SubValues</returns>
        public static string[] GetValueNames(RegistryHive registryHive, string registryKeyToObtainSubValueNames) {

            // Same pattern as GetSubKeyNames: an empty list is in place before the key is opened,
            // so a missing key and a caught exception both produce an empty array.
            List<string> valuenames = null;
            try {

                valuenames = new List<string>();

                RegistryKey key;

                switch(registryHive) {
                    case RegistryHive.ClassesRoot:
                        key = Registry.ClassesRoot.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    case RegistryHive.CurrentConfig:
                        key = Registry.CurrentConfig.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Registry.CurrentUser.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    case RegistryHive.LocalMachine:
                        key = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    case RegistryHive.Users:
                        key = Registry.Users.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                    default:
                        key = Registry.LocalMachine.OpenSubKey(registryKeyToObtainSubValueNames);
                        break;
                }

                if(key != null) {

                    LoggerUtil.InfoLog("GetValueNames : Key [{0}] exists.", registryKeyToObtainSubValueNames);

                    // Returns the names of values stored directly on this key; the key's unnamed
                    // default value, if set, appears as an empty string.
                    valuenames = key.GetValueNames().ToList();

                    LoggerUtil.InfoLog("GetValueNames : No. of SubValues : {0}", valuenames.Count);

                }
                else {
                    
                    LoggerUtil.InfoLog("GetValueNames : Key [{0}] does not exists.", registryKeyToObtainSubValueNames);

                }
            }
            catch(Exception e) {
                
                LoggerUtil.ErrorLog("GetValueNames : Excption Caught : {0}\n{1}", e.Message, e.StackTrace);
            
            }
            
            return valuenames.ToArray();
       
        }

        /// <summary>
        /// Check Registry Key is Available or not in the System
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <param name="registryKeyToCheck">Registry Key to Check</param>
        /// <returns>Returns True if Key Exists else False</returns>
        public static bool IsRegistryKeyAvailable(RegistryHive registryHive, string registryKeyToCheck) {
            // Stays false if OpenSubKey throws, so an exception while opening is reported the same
            // way as a missing key.
            bool retVal = false;
            try {
                
                RegistryKey key ;

                switch(registryHive) {
                    case RegistryHive.ClassesRoot:
                        key = Registry.ClassesRoot.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.CurrentConfig:
                        key = Registry.CurrentConfig.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Registry.CurrentUser.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.LocalMachine:
                        key = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.Users:
                        key = Registry.Users.OpenSubKey(registryKeyToCheck);
                        break;
                    default:
                        key = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                }

                // Existence is judged only by OpenSubKey returning a handle; no WOW6432Node
                // stripping is applied, so the path is checked exactly as given.
                if(key != null) {
                    
                    retVal = true;

                    LoggerUtil.InfoLog("IsRegistryKeyAvailable : Key [{0}] exists.", registryKeyToCheck);
                
                }
                else {

                    retVal = false;

                    LoggerUtil.ErrorLog("IsRegistryKeyAvailable : Key [{0}] does not exists.", registryKeyToCheck);

                }
            }
            catch(Exception e) {

                LoggerUtil.ErrorLog("IsRegistryKeyAvailable : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);

            }

            return retVal;

        }

        /// <summary>
        /// Check Registry Key with Value is Available or not in the System
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <param name="registryKeyToCheck">Registry Key to Check</param>
        /// <param name="valueName">Sub Value Name</param>
        /// <returns>Returns True if Key with Sub Value exists else False</returns>
        public static bool IsRegistryValueAvailable(RegistryHive registryHive, string registryKeyToCheck,string valueName) {
            // Ends true only when the key opens and GetValue finds a value; a missing key, a
            // missing value and a caught exception all give false.
            bool retVal = false;
            try {

                RegistryKey key;

                switch(registryHive) {
                    case RegistryHive.ClassesRoot:
                        key = Registry.ClassesRoot.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.CurrentConfig:
                        key = Registry.CurrentConfig.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Registry.CurrentUser.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.LocalMachine:
                        key = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                    case RegistryHive.Users:
                        key = Registry.Users.OpenSubKey(registryKeyToCheck);
                        break;
                    default:
                        key = Registry.LocalMachine.OpenSubKey(registryKeyToCheck);
                        break;
                }

                if(key != null) {

                    retVal = true;

                    LoggerUtil.InfoLog("IsRegistryValueAvailable : Key [{0}] exists.", registryKeyToCheck);

                    // GetValue returns null when no value of that name exists, and that null is
                    // the only existence test; the value's content and kind are not looked at.
                    if(key.GetValue(valueName) == null) {

                        retVal = false;

                        LoggerUtil.InfoLog("IsRegistryValueAvailable : value [{0}] does not exist.", valueName);
                    }
                    else {
                        retVal = true;
                        LoggerUtil.InfoLog("IsRegistryValueAvailable : value [{0}] exists.", valueName);

                    }
                    
                }
                else {
                    retVal = false;

                    LoggerUtil.InfoLog("IsRegistryValueAvailable : Key [{0}] does not exist.", registryKeyToCheck);
                    
                }
            }
            catch(Exception e) {

                LoggerUtil.ErrorLog("IsRegistryValueAvailable : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);

            }

            return retVal;

        }

        /// <summary>
        /// API to read the specified Registry Value
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <param name="keyName">Path to the Registry Key
        /// Example:
        /// SOFTWARE\Microsoft\Windows\CurrentVersion
        /// </param>
        /// <param name="valueName">Registry Value Name</param>
        /// <param name="defaultValue">Default value in case the Registry Key is not found</param>
        /// <param name="is32BitCompatible">Set it 1 for 32 bit system, else 0</param>
        /// <returns>Returns Value in Registry Key if Found else Default Value</returns>
        public static object ReadRegistryValue(RegistryHive registryHive, string keyName, string valueName, object defaultValue = null, bool is32BitCompatible = true) {
            // If an exception occurs before the read, this stays null and is returned as is, so in
            // that case the caller does not receive defaultValue, unlike the string-path overload.
            object subkeyValue = null;
            try {

                string keyHive;

                // Translates the hive enum into the root name Registry.GetValue expects at the
                // start of a full path; other enum values fall back to HKEY_LOCAL_MACHINE.
                switch(registryHive) {
                    case RegistryHive.LocalMachine:
                        keyHive = "HKEY_LOCAL_MACHINE";
                        break;
                    case RegistryHive.CurrentUser:
                        keyHive = "HKEY_CURRENT_USER";
                        break;
                    case RegistryHive.ClassesRoot:
                        keyHive = "HKEY_CLASSES_ROOT";
                        break;
                    case RegistryHive.CurrentConfig:
                        keyHive = "HKEY_CURRENT_CONFIG";
                        break;
                    case RegistryHive.Users:
                        keyHive = "HKEY_USERS";
                        break;
                    default:
                        keyHive = "HKEY_LOCAL_MACHINE";
                        break;
                }

                if(is32BitCompatible) {

                    keyName = System.Text.RegularExpressions.Regex.Replace(keyName, "WOW6432Node", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    LoggerUtil.DebugLog("ReadRegistryValue : New Key : " + keyName);

                }

                // Builds the full path, e.g. LocalMachine with
                // "SOFTWARE\Microsoft\Windows\CurrentVersion" gives
                // "HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion".
                keyHive = keyHive + @"\" + keyName;

                // Registry.GetValue returns null when the key does not exist and defaultValue when
                // the key exists but the value does not; so with a non-null default a missing
                // value is returned without the error log, while a missing key falls through to
                // the else below.
                subkeyValue = Registry.GetValue(keyHive, valueName, defaultValue);
                if(subkeyValue != null) {
                    LoggerUtil.DebugLog("ReadRegistryValue : Registry Key : " + keyHive + @"\" + valueName + " = " + subkeyValue.ToString());
                }
                else {
                    LoggerUtil.ErrorLog("ReadRegistryValue : Registry Key Not Found : " + keyName + @"\" + valueName);
                    // Swaps the null from a missing key for defaultValue so both missing cases
                    // give the same result; with the default of null the method returns null.
                    subkeyValue = defaultValue;
                }
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("ReadRegistryValue : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            // Returns the stored object as GetValue provides it, e.g. an int for a DWord or a
            // string for a String value, so callers must cast.
            return subkeyValue;

        }
                
        /// <summary>
        /// API to read given Registry key value
        /// </summary>
        /// <param name="keyName">Registry Key Path with Registry Key Hive
        /// Example:
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion</param>
        /// <param name="valueName">Registry Key Value name</param>
        /// <param name="defaultValue">Default Value if Registry Key not found</param>
        /// <returns>Returns Registry Key value if Found else default value</returns>
        public static object ReadRegistryValue(string keyName, string valueName, object defaultValue = null) {
            // keyName must begin with a full root name such as HKEY_LOCAL_MACHINE;
            // Registry.GetValue throws otherwise, and the catch below turns that into
            // defaultValue. No WOW6432Node stripping is done in this overload.
            object subkeyValue;
            try {

                subkeyValue = Registry.GetValue(keyName, valueName, defaultValue);
                if(subkeyValue != null) {
                    LoggerUtil.DebugLog("Registry Key : " + keyName + @"\" + valueName + " = " + subkeyValue.ToString());
                }
                else {
                    LoggerUtil.ErrorLog("Registry Key Not Found : " + keyName + @"\" + valueName);
                    subkeyValue = defaultValue;
                }
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("ReadRegistryValue : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                // Unlike the hive overload, a failure here returns defaultValue rather than null.
                subkeyValue = defaultValue;
            }

            return subkeyValue;

        }

        /// <summary>
        /// API to Write Registry Key
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <param name="keyName">Path to the Registry Key
        /// Example:
        /// SOFTWARE\Microsoft\Windows\CurrentVersion
        /// </param>
        /// <param name="valueName">Registry Value Name to write</param>
        /// <param name="value">Registry Value to write</param>
        /// <param name="registryValueKind">Registry Value Kind if new Registry Key Value to be created</param>
        /// <param name="is32BitCompatible">Set it 1 for 32 bit system else 0</param>
        /// <returns>Returns True if success else False</returns>
        public static bool WriteRegistryValue(RegistryHive registryHive, string keyName, string valueName, object value, RegistryValueKind registryValueKind, bool is32BitCompatible = true) {
            // Starts true and becomes false only in the catch, so any call that gets through
            // SetValue without throwing counts as success.
            bool retVal = true;
            try {
                
                string keyHive;
                
                switch (registryHive) {
                    case RegistryHive.LocalMachine:
                        keyHive = "HKEY_LOCAL_MACHINE";
                        break;
                    case RegistryHive.CurrentUser:
                        keyHive = "HKEY_CURRENT_USER";
                        break;
                    case RegistryHive.ClassesRoot:
                        keyHive = "HKEY_CLASSES_ROOT";
                        break;
                    case RegistryHive.CurrentConfig:
                        keyHive = "HKEY_CURRENT_CONFIG";
                        break;
                    case RegistryHive.Users:
                        keyHive = "HKEY_USERS";
                        break;
                    default:
                        keyHive = "HKEY_LOCAL_MACHINE";
                        break;
                }

                if(is32BitCompatible) {

                    keyName = System.Text.RegularExpressions.Regex.Replace(keyName, "WOW6432Node", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    LoggerUtil.DebugLog("WriteRegistryValue : New Key : " + keyName);

                }

                // Joins the root name and the stripped path the same way ReadRegistryValue does,
                // giving the full path SetValue expects.
                keyHive = keyHive + @"\" + keyName;

                // Registry.SetValue creates any missing keys along the path and stores value with
                // the given kind; a value that cannot be stored as that kind throws and makes the
                // method return false.
                Registry.SetValue(keyHive, valueName, value, registryValueKind);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + @"\" + valueName + " = " + value);
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("WriteRegistryValue : Exception while writing Registry : {0}\n{1}", e.Message, e.StackTrace);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// API to Write Registry Key
        /// </summary>
        /// <param name="keyName">Path to the Registry Key with Registry Hive
        /// Example:
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion
        /// </param>
        /// <param name="valueName">Registry Value Name to write</param>
        /// <param name="value">Registry Value to write</param>
        /// <param name="is32BitCompatible">Set it 1 for 32 bit system else 0</param>
        /// <returns>Returns 1 if success else 0</returns>
        public static bool WriteRegistryValue(string keyName, string valueName, object value, bool is32BitCompatible = true) {
            bool retVal = true;
            try {

                if(is32BitCompatible) {

                    // Strips WOW6432Node before use; keyName must still begin with a full root
                    // name such as HKEY_LOCAL_MACHINE, or SetValue throws and the method returns
                    // false.
                    keyName = System.Text.RegularExpressions.Regex.Replace(keyName, "WOW6432Node", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("WriteRegistryValue : New Key : " + keyName);

                }

                // Without a kind argument, SetValue chooses the registry kind from the value's
                // runtime type, e.g. an int is stored as DWord and a string as String.
                Registry.SetValue(keyName, valueName, value);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + @"\" + valueName + " = " + value);
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("Exception while writing Registry : {0}\n{1}", e.Message, e.StackTrace);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// API to Write Registry Key
        /// </summary>
        /// <param name="keyName">Path to the Registry Key with Registry Hive
        /// Example:
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion
        /// </param>
        /// <param name="valueName">Registry Value Name to write</param>
        /// <param name="value">Registry Value to write</param>
        /// <param name="RegistryValueType">Registry Value Type to create in case Registry Value not present</param>
        /// <param name="is32BitCompatible">Set it 1 for 32 bit system else 0</param>
        /// <returns>Returns 1 if success else 0</returns>
        public static bool WriteRegistryValue(string keyName, string valueName, object value, RegistryValueKind RegistryValueType, bool is32BitCompatible = true) {
            bool retVal = true;
            try {
                
                if(is32BitCompatible) {

                    keyName = System.Text.RegularExpressions.Regex.Replace(keyName, "WOW6432Node", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    LoggerUtil.InfoLog("WriteRegistryValue : New Key : " + keyName);

                }

                // Same as the overload above except that RegistryValueType fixes the stored kind
                // instead of it being inferred from value; a value that cannot be stored as that
                // kind throws and returns false.
                Registry.SetValue(keyName, valueName, value, RegistryValueType);
                LoggerUtil.InfoLog("Set Registry Key : " + keyName + @"\" + valueName + " = " + value);
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("Exception while writing Registry : {0}\n{1}", e.Message, e.StackTrace);
                retVal = false;
            }

            return retVal;
        }

    }
}
