/*
 * Manages the local machine's encryptable volumes through WMI. Initialize queries every
 * Win32_EncryptableVolume instance, and LoadDriveStatus turns each usable one into a
 * DriveInformation record keyed by drive letter. Alongside each record it keeps maps from that key
 * to the volume's device ID and to its WMI object. Most public methods come in pairs: the string
 * overload resolves a drive key through GetManagementObjectFromDriveLetter, and the
 * ManagementObject overload invokes the same-named WMI method and returns its ReturnValue, or 1
 * when the object is null or a step throws. The Load methods read key protectors into public
 * collections, and the Convert methods serialize those collections with Newtonsoft JSON, so each
 * Convert call depends on its matching Load call having run after the latest Initialize. Nearly
 * every method catches and logs its own exceptions, so failures show up as defaults, partial
 * results or nonzero codes rather than as thrown errors.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System;

namespace BitlockerMgmt
{
    /// <summary>
    /// All per-volume state lives in instance fields, so one instance reflects the volumes seen at
    /// its last Initialize. Calling Initialize again replaces every map and list except
    /// drivesWithMountPoint and the cached driveInfos array, which keep whatever they already hold.
    /// </summary>
    class BitlockerHandler
    {
        /// <summary>
        /// Private variables.
        /// </summary>
        private DriveInfo[] driveInfos = null;
        /// <summary>
        /// Maps each loaded drive key (a letter such as "D:", or the volume name when a volume has
        /// no letter) to its Win32_EncryptableVolume object. LoadDriveStatus fills it, the
        /// key-protector Load methods iterate it, and GetManagementObjectFromDriveLetter looks keys
        /// up in it before falling back to a scan.
        /// </summary>
        private Dictionary<string, ManagementObject> DriveLetterToManagementObject = null;
        /// <summary>
        /// Result of the Initialize query. It is kept so that LoadDriveStatus and the fallback scan
        /// in GetManagementObjectFromDriveLetter enumerate the same volume set without running the
        /// query again, which also means neither of them sees volumes attached after Initialize.
        /// </summary>
        private ManagementObjectCollection managementObjectCollection = null;
        /// <summary>
        /// The scope, searcher and query objects are stored by Initialize and rebuilt on each call.
        /// GetMountedDrivesDeviceIds and GetDriveDetails declare locals with the same names, so no
        /// other method reads these fields.
        /// </summary>
        private ManagementObjectSearcher managementObjectSearcher = null;
        private ManagementScope managementScope = null;
        private ObjectQuery objectQuery = null;
        /// <summary>
        /// Holds the device IDs of volumes that appear behind some Win32_MountPoint entry.
        /// GetMountedDrivesDeviceIds fills it and LoadDriveStatus uses it as a filter. Nothing
        /// clears it, so repeated loads only ever add IDs to it.
        /// </summary>
        public HashSet<string> drivesWithMountPoint = new HashSet<string>();

        /// <summary>
        /// Public variables.
        /// </summary>
        public int DriveCount;
        /// <summary>
        /// Per-volume status, keyed the same way as DriveLetterToManagementObject. LoadDriveStatus
        /// writes each entry as its last step, so a portable volume, or one whose processing throws
        /// partway, can have entries in DriveToDeviceID or DriveLetterToManagementObject without
        /// having one here.
        /// </summary>
        public Dictionary<string, DriveInformation> DriveStatus = null;
        /// <summary>
        /// Stores, for each drive key, the full device ID and the part of it from the first '{'
        /// through the last '}'. LoadDriveStatus fills it with Add, so a second volume that
        /// produces the same key throws at that point and is skipped by the per-volume catch.
        /// </summary>
        public Dictionary<string, DeviceID> DriveToDeviceID = null;
        /// <summary>
        /// Maps each drive key to the ID of that drive's first passphrase protector. Only
        /// LoadPassphraseProtectors fills it, and only ConvertPassPhraseKeyProtectorsToJson reads
        /// it.
        /// </summary>
        public Dictionary<string, string> DriveToPassphrase;
        /// <summary>
        /// Maps each drive key to a dictionary from recovery-password protector ID to that password
        /// encrypted with Aes256EncryptS. It is filled by LoadRecoveryPasswordKeyProtectors and
        /// read by ConvertRecoveryPasswordKeyProtectorsToJson.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> DriveToRecoveryPassword = null;
        /// <summary>
        /// Set to true at the start of Initialize and set back to false when Initialize or
        /// LoadDriveStatus fails outside the per-volume handling. The key-protector Load methods
        /// and GetManagementObjectFromDriveLetter run Initialize whenever this flag is false.
        /// </summary>
        public bool IsInitialized = false;
        /// <summary>
        /// A flat list with one record per recovery-password protector per drive. It is rebuilt
        /// from scratch on each LoadRecoveryKeyInformationList call, so it reflects only the most
        /// recent load.
        /// </summary>
        public List<RecoveryKeyInformation> RecoveryKeyInformationList = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public BitlockerHandler()
        {
            // IsInitialized is false on every new instance, so construction runs Initialize every
            // time. Initialize catches its own errors, so a failed setup shows up as IsInitialized
            // being false afterwards rather than as an exception thrown from the constructor.
            try
            {
                if (!IsInitialized)
                {
                    Initialize();
                }
            }
            catch (Exception e)
            {
                IsInitialized = false;
                AgentUtil.LoggerUtil.ErrorLog("BitlockerHandler : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Private Methods.
        /// </summary>
        private object ByteArrayToObject(byte[] arrBytes)
        {
            // This is only an upcast. The same array instance comes back typed as object, which is
            // the form ProtectKeyWithExternalKey stores in its WMI input parameters.
            Object obj = (Object)arrBytes;

            return obj;
        }
        /// <summary>
        /// Just formatting bytes into Giga, Mega etc.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private String FormatBytes(long bytes)
        {
            // Each loop pass divides by 1024 and moves to the next suffix. For example, 1536 makes
            // one pass, setting dblSByte to 1.5 and bytes to 1, so the result is "1.5 KB". A value
            // of 500 skips the loop entirely and prints "500 B".
            string[] Suffix = { "B", "KB", "MB", "GB", "TB" };
            double dblSByte = bytes;
            try
            {
                int i;
                // dblSByte is computed from bytes before the integer division on each pass, so
                // only the last step keeps its fraction. For example, 3,221,225,472 bytes passes
                // three times, leaving dblSByte at 3 and i at 3, and prints "3 GB".
                for (i = 0; i < Suffix.Length && bytes >= 1024; i++, bytes /= 1024)
                {
                    dblSByte = bytes / 1024.0;
                }
                return String.Format("{0:0.##} {1}", dblSByte, Suffix[i]);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("FormatBytes : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
                return String.Format("{0:0.##} {1}", bytes, Suffix[0]);
            }
        }

        /// <summary>
        /// Wraps the given ID in one backslash on each side, so X becomes \X\. The result is only
        /// logged and returned, and the catch leaves an empty string.
        /// </summary>
        private String GetFullDeviceID(string DeviceId)
        {
            string DeviceIDFull = "";
            try
            {
                DeviceIDFull = "\\" + DeviceId + "\\";
                AgentUtil.LoggerUtil.DebugLog("DeviceIDOnly : {0}", DeviceIDFull);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetOnlyDeviceID : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return DeviceIDFull;
        }

        /// <summary>
        /// Returns null for a null WMI value and otherwise casts directly to byte[]. A value of any
        /// other type therefore throws InvalidCastException into the caller's catch block.
        /// </summary>
        private byte[] ObjectToByteArray(Object obj)
        {
            if (obj == null)
            {
                return null;
            }
            byte[] ba = new byte[1024];
            ba = (byte[])obj;

            return ba;
        }

        /// <summary>
        /// Public Methods.
        /// </summary>
        public List<uint> AvailableKeyProtector(ManagementObject managementObject)
        {
            // Probes protector types 1 through 10 one at a time, making one
            // IsKeyProtectorAvailable WMI call per type, and returns the types reported as present
            // in ascending order. For example, a volume with types 1 and 3 yields [1, 3]. A null
            // object yields an empty list.
            List<uint> KeyProtectors = new List<uint>();
            uint KeyProtectorType;
            bool IsKeyProtectorAvailable;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("AvailableKeyProtector : Management Object is Null.");
                    return KeyProtectors;
                }
                for (KeyProtectorType = 0x00000001; KeyProtectorType <= 0x0000000A; KeyProtectorType++)
                {
                    // The flag is reset before each probe because IsKeyProtectorAvailable writes
                    // it only when the output carries that property. Without the reset, a true
                    // from the previous type could carry over and add the wrong type number.
                    IsKeyProtectorAvailable = false;
                    // KeyProtectorType is passed by ref, but the wrapper only reads it, so the
                    // loop counter is not changed by the call.
                    this.IsKeyProtectorAvailable(managementObject, ref KeyProtectorType, ref IsKeyProtectorAvailable);
                    if (IsKeyProtectorAvailable)
                    {
                        KeyProtectors.Add(KeyProtectorType);
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("AvailableKeyProtector : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return KeyProtectors;
        }

        /// <summary>
        /// Arrays become JSON arrays through JArray.FromObject, and every other value is stored as
        /// its ToString text, so numbers and booleans arrive as strings. A null dictionary returns
        /// null. A null value throws in GetType, and the catch returns the object filled up to that
        /// entry.
        /// </summary>
        public JObject ConvertDictionaryToJObject(Dictionary<string, object> keyValuePairs)
        {
            JObject jObject = null;
            try
            {
                if (keyValuePairs != null)
                {
                    jObject = new JObject();
                    foreach (KeyValuePair<string, object> entry in keyValuePairs)
                    {
                        if (entry.Value.GetType().IsArray)
                        {
                            JArray jArray = JArray.FromObject(entry.Value);
                            jObject[entry.Key] = jArray;
                        }
                        else
                        {
                            jObject[entry.Key] = entry.Value.ToString();
                        }
                    }
                }
                else
                {
                    AgentUtil.LoggerUtil.ErrorLog("ConvertDictionaryToJObject : Dictionary is null.");
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ConvertDictionaryToJObject : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return jObject;
        }
        /// <summary>
        /// Copies each string pair as is. Unlike the object overload, no value is ever turned into
        /// an array. A null dictionary returns null after logging.
        /// </summary>
        public JObject ConvertDictionaryToJObject(Dictionary<string, string> keyValuePairs)
        {
            JObject jObject = null;
            try
            {
                if (keyValuePairs != null)
                {
                    jObject = new JObject();
                    foreach (KeyValuePair<string, string> entry in keyValuePairs)
                    {
                        jObject[entry.Key] = entry.Value;
                    }
                }
                else
                {
                    AgentUtil.LoggerUtil.ErrorLog("ConvertDictionaryToJObject : Dictionary is null.");
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ConvertDictionaryToJObject : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return jObject;
        }
        /// <summary>
        /// Serializes each DriveInformation with JObject.FromObject, so the JSON field names follow
        /// how that type serializes rather than names chosen here. If DriveStatus is null, the loop
        /// throws and the method returns a new empty array.
        /// </summary>
        public JArray ConvertDriveStatusToJson()
        {
            try
            {
                JArray jArray = new JArray();
                foreach (KeyValuePair<string, DriveInformation> entry in DriveStatus)
                {
                    string DriveLetter = entry.Key;
                    DriveInformation driveInformation = entry.Value;
                    JObject jObject = JObject.FromObject(driveInformation);
                    if (jObject != null)
                    {
                        jArray.Add(jObject);
                    }
                    else
                    {
                        AgentUtil.LoggerUtil.ErrorLog("ConvertDriveStatusToJson : Obtained JObject is null. So skipping to add.");
                    }
                }
                AgentUtil.LoggerUtil.DebugLog("ConvertDriveStatusToJson : Json : {0}", jArray.ToString());

                return jArray;
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ConvertDriveStatusToJson : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return new JArray();
        }

        /// <summary>
        /// Needs LoadPassphraseProtectors to have filled DriveToPassphrase after the latest
        /// Initialize. Each output object pairs a drive's first passphrase protector ID with the
        /// drive's device ID and dip, taken from the other two maps.
        /// </summary>
        public JArray ConvertPassPhraseKeyProtectorsToJson()
        {
            JArray jArray = null;
            string DriveLetter = string.Empty;
            try
            {
                jArray = new JArray();
                foreach (KeyValuePair<string, string> entry in DriveToPassphrase)
                {
                    // A drive key missing from DriveToDeviceID or DriveStatus throws here or two
                    // lines below. That ends the loop, and the array is returned holding only the
                    // objects built before that point.
                    DeviceID deviceID = DriveToDeviceID[entry.Key];
                    JObject jObject = new JObject();
                    DriveLetter = entry.Key;
                    jObject["drive_letter"] = DriveLetter;
                    jObject["dip"] = DriveStatus[DriveLetter].dip;
                    jObject["device_id"] = deviceID.deviceID;
                    jObject["key_protector_id"] = entry.Value;
                    jArray.Add(jObject);
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ConvertPassPhraseKeyProtectorsToJson : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return jArray;
        }

        /// <summary>
        /// Emits all six fields for every record, including the encrypted recovery password and
        /// lock status. LoadRecoveryKeyInformationList must run first; right after Initialize the
        /// list is empty and so is the result.
        /// </summary>
        public JArray ConvertRecoveryKeyInformationListToJson()
        {
            JArray jArray = null;
            try
            {
                jArray = new JArray();
                foreach (RecoveryKeyInformation recKeyInfo in RecoveryKeyInformationList)
                {
                    JObject jObject = new JObject();
                    jObject["drive_letter"] = recKeyInfo.drive_letter;
                    jObject["dip"] = recKeyInfo.dip;
                    jObject["device_id"] = recKeyInfo.device_id;
                    jObject["key_protector_id"] = recKeyInfo.key_protector_id;
                    jObject["recovery_password"] = recKeyInfo.recovery_password;
                    jObject["lock_status"] = recKeyInfo.lock_status;
                    jArray.Add(jObject);
                }
                AgentUtil.LoggerUtil.InfoLog("ConvertRecoveryKeyInformationListToJson : Rec Key Json : " + jArray.ToString());
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ConvertRecoveryKeyInformationListToJson : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return jArray;
        }
        /// <summary>
        /// Uses the same record shape as the parameterless overload but keeps only the field names
        /// listed in requiredKeys. Names match exactly and are case-sensitive. An empty list yields
        /// one empty object per record, and a null list throws into the catch, returning an empty
        /// array.
        /// </summary>
        public JArray ConvertRecoveryKeyInformationListToJson(List<string> requiredKeys)
        {
            JArray jArray = null;
            try
            {
                jArray = new JArray();
                foreach (RecoveryKeyInformation recKeyInfo in RecoveryKeyInformationList)
                {
                    JObject jObject = new JObject();
                    if (requiredKeys.Contains("drive_letter"))
                    {
                        jObject["drive_letter"] = recKeyInfo.drive_letter;
                    }
                    if (requiredKeys.Contains("dip"))
                    {
                        jObject["dip"] = recKeyInfo.dip;
                    }
                    if (requiredKeys.Contains("device_id"))
                    {
                        jObject["device_id"] = recKeyInfo.device_id;
                    }
                    if (requiredKeys.Contains("key_protector_id"))
                    {
                        jObject["key_protector_id"] = recKeyInfo.key_protector_id;
                    }
                    if (requiredKeys.Contains("recovery_password"))
                    {
                        jObject["recovery_password"] = recKeyInfo.recovery_password;
                    }
                    if (requiredKeys.Contains("lock_status"))
                    {
                        jObject["lock_status"] = recKeyInfo.lock_status;
                    }

                    jArray.Add(jObject);
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ConvertRecoveryKeyInformationListToJson : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return jArray;
        }
        /// <summary>
        /// Emits the same records as the full overload but leaves out recovery_password and
        /// lock_status, giving each drive's protector IDs with its identifiers only.
        /// </summary>
        public JArray ConvertRecoveryKeyInformationListToJsonWithoutKeys()
        {
            JArray jArray = null;
            try
            {
                jArray = new JArray();
                foreach (RecoveryKeyInformation recKeyInfo in RecoveryKeyInformationList)
                {
                    JObject jObject = new JObject();
                    jObject["drive_letter"] = recKeyInfo.drive_letter;
                    jObject["dip"] = recKeyInfo.dip;
                    jObject["device_id"] = recKeyInfo.device_id;
                    jObject["key_protector_id"] = recKeyInfo.key_protector_id;
                    jArray.Add(jObject);
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ConvertRecoveryKeyInformationListToJsonWithoutKeys : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return jArray;
        }

        /// <summary>
        /// Groups the output by drive rather than by protector. Each drive object holds
        /// drive_letter, device_id and a recovery_password array of {key_protector_id,
        /// recovery_password} pairs. The passwords are the already encrypted values stored by
        /// LoadRecoveryPasswordKeyProtectors.
        /// </summary>
        public JArray ConvertRecoveryPasswordKeyProtectorsToJson()
        {

            JArray jArray = null;
            try
            {
                jArray = new JArray();
                foreach (KeyValuePair<string, Dictionary<string, string>> entry in DriveToRecoveryPassword)
                {
                    string DriveLetter = entry.Key;

                    DeviceID deviceID = DriveToDeviceID[DriveLetter];
                    Console.WriteLine("Device ID    : " + deviceID.deviceID);
                    Console.WriteLine("Drive Letter : " + DriveLetter);

                    JArray jsonArray = new JArray();
                    JObject jsonObject = new JObject();

                    // Each inner pair comes from one entry of the drive's dictionary, so protector
                    // order follows that dictionary's enumeration order. A drive whose dictionary
                    // is empty gets an empty recovery_password array.
                    foreach (KeyValuePair<string, string> entryInside in entry.Value)
                    {
                        Console.WriteLine("Key Prot ID  : " + entryInside.Key);
                        Console.WriteLine("RP : \n" + entryInside.Value);

                        JObject jsonObjectInner = new JObject();
                        jsonObjectInner["key_protector_id"] = entryInside.Key.ToString();
                        jsonObjectInner["recovery_password"] = entryInside.Value.ToString();
                        jsonArray.Add(jsonObjectInner);
                    } 
                    
                    jsonObject["drive_letter"] = DriveLetter;
                    jsonObject["device_id"] = deviceID.deviceID;
                    jsonObject["recovery_password"] = jsonArray;

                    jArray.Add(jsonObject);
                }

                Console.WriteLine("Rec Pwd Json : " + jArray.ToString());
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ConvertRecoveryPasswordKeyProtectorsToJson : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return jArray;
        }
        /// <summary>
        /// Looks a drive up through .NET DriveInfo rather than WMI. The drive list is fetched once
        /// and cached in driveInfos, and it is fetched again only while the cache is null or empty,
        /// so drives attached after the first successful fetch are not seen.
        /// </summary>
        public DriveInfo GetDriveInfo(string DriveLetter)
        {
            DriveInfo driveInfo = null;
            try
            {
                AgentUtil.LoggerUtil.DebugLog("Drive Letter : " + DriveLetter);
                if (driveInfos == null || driveInfos.Length == 0)
                {
                    //  get all of the drives
                    driveInfos = DriveInfo.GetDrives();
                }
                if (driveInfos.Length == 0)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetDriveInfo : Unable to obtain the drive info.");
                }

                else
                {

                    // DriveInfo names end with a backslash, so "C:" becomes "C:\" before the
                    // case-insensitive comparison below. A value passed in with its own trailing
                    // backslash would gain a second one and never match.
                    DriveLetter = DriveLetter + "\\";

                    AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : Drive Letter to check : {0}", DriveLetter);

                    //  write the name of each drive
                    foreach (DriveInfo d in driveInfos)
                    {
                        AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : Current Drive Name    : {0}", d.Name);

                        if (String.Compare(DriveLetter, d.Name, true) == 0)
                        {
                            // Reading VolumeLabel, DriveFormat or the size properties of a drive
                            // that is not ready throws. Such a match reaches the catch before
                            // driveInfo is assigned, so null is returned.
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : VolumeLabel        : {0}", d.VolumeLabel);
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : Name               : {0}", d.Name);
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : DriveType          : {0}", d.DriveType);
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : DriveFormat        : {0}", d.DriveFormat);
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : IsReady            : {0}", d.IsReady);
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : RootDirectory      : {0}", d.RootDirectory);
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : TotalSize          : {0}", FormatBytes(d.TotalSize));
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : TotalSize          : {0} bytes", d.TotalSize);
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : TotalFreeSpace     : {0} bytes", d.TotalFreeSpace);
                            AgentUtil.LoggerUtil.DebugLog("GetDriveInfo : AvailableFreeSpace : {0} bytes", d.AvailableFreeSpace);

                            driveInfo = d;
                            break;
                        }
                    }
                    if (driveInfo == null)
                    {
                        AgentUtil.LoggerUtil.ErrorLog("GetDriveInfo : Drive Letter was not matched.");
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetDriveInfo : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return driveInfo;
        }
        /// <summary>
        /// driveType is a bit mask. Bit 1 selects volumes whose volume_type is 0 and bit 2 selects
        /// those whose volume_type is 1, so a mask of 3 returns both kinds and 0 returns none.
        /// Volumes with any other volume_type are never returned.
        /// </summary>
        public string[] GetDriveLetters(int driveType)
        {
            List<string> driveLetters = null;
            try
            {
                driveLetters = new List<string>();
                foreach (KeyValuePair<string, DriveInformation> entry in DriveStatus)
                {
                    AgentUtil.LoggerUtil.InfoLog("GetDriveLetters : Drive Letter : {0} :::: Drive Type : {1}", entry.Key, entry.Value.volume_type);
                    if ((driveType & 1) == 1 && Convert.ToUInt32(entry.Value.volume_type) == 0)
                    {
                        driveLetters.Add(entry.Key);
                    }
                    else if ((driveType & 2) == 2 && Convert.ToUInt32(entry.Value.volume_type) == 1)
                    {
                        driveLetters.Add(entry.Key);
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetDriveLetters : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            // driveLetters is created before the loop, so if DriveStatus is null the loop throws
            // and an empty array is returned rather than null.
            return driveLetters.ToArray();
        }
        /// <summary>
        /// Resolves a drive key for the string overloads. It first tries the
        /// DriveLetterToManagementObject map, then scans every volume from Initialize's query for a
        /// matching DriveLetter property, ignoring case. A miss returns a new, empty
        /// ManagementObject, not null, so the wrappers' null checks pass and any failure comes from
        /// the WMI call itself.
        /// </summary>
        public ManagementObject GetManagementObjectFromDriveLetter(string DriveLetter)
        {
            ManagementObject managementObject = null;
            try
            {
                if (!IsInitialized)
                {
                    Initialize();
                }
                // The object is created before any lookup, so every path, including the catch,
                // returns a non-null object.
                managementObject = new ManagementObject();
                // The dictionary lookup is case-sensitive, so "c:" misses a "C:" key here and is
                // found only by the scan below. A match found by that scan is not added to the
                // map.
                if (DriveLetterToManagementObject.ContainsKey(DriveLetter))
                {
                    managementObject = DriveLetterToManagementObject[DriveLetter];
                }
                else
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetManagementObjectFromDriveLetter : Not found in list. So going to check once again.");
                    // if dont have drive letters then make device id and drive letter mapping
                    foreach (ManagementObject managementObjectFromCollection in managementObjectCollection)
                    {
                        try
                        {
                            Dictionary<string, Object> jsonItems = new Dictionary<string, Object>();
                            PropertyDataCollection propertyDataCollection = managementObjectFromCollection.Properties;
                            foreach (PropertyData propertyData in propertyDataCollection)
                            {
                                jsonItems.Add(propertyData.Name, propertyData.Value);
                            }
                            if (jsonItems.ContainsKey("DriveLetter"))
                            {
                                // When the DriveLetter property is present but null, ToString
                                // throws and the per-object catch moves on to the next volume. The
                                // comparison ignores case.
                                if (String.Compare(jsonItems["DriveLetter"].ToString(), DriveLetter, true) == 0)
                                {
                                    managementObject = managementObjectFromCollection;
                                    break;
                                }
                            }
                            else
                            {
                                AgentUtil.LoggerUtil.ErrorLog("GetManagementObjectFromDriveLetter : No drive letter found. So continue.");
                            }
                        }
                        catch (Exception e)
                        {
                            AgentUtil.LoggerUtil.ErrorLog("GetManagementObjectFromDriveLetter : Inside Method : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetManagementObjectFromDriveLetter : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return managementObject;
        }
        /// <summary>
        /// Uses local WMI objects that shadow the same-named fields and queries the root\CIMV2
        /// namespace for Win32_MountPoint, so the scope and collection set up by Initialize are
        /// left untouched.
        /// </summary>
        public void GetMountedDrivesDeviceIds()
        {
            ManagementScope managementScope = null;
            ObjectQuery objectQuery = null;
            ManagementObjectSearcher managementObjectSearcher = null;
            ManagementObjectCollection managementObjectCollection = null;
            string Volume = string.Empty;
            string deviceId = string.Empty;

            try
            {
                managementScope = new ManagementScope(@"\\.\ROOT\CIMV2");
                objectQuery = new ObjectQuery("SELECT * FROM Win32_MountPoint");
                managementObjectSearcher = new ManagementObjectSearcher(managementScope, objectQuery);
                managementObjectCollection = managementObjectSearcher.Get();

                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // Volume holds a WMI object path, which the inner block binds to read that
                    // volume's DeviceId. Reading Volume sits outside the inner try, so a null
                    // value here ends the whole scan while keeping the IDs already added.
                    Volume = managementObject["Volume"].ToString();
                    if (!string.IsNullOrEmpty(Volume))
                    {
                        try
                        {
                            // Create a ManagementObject from the "Volume" string
                            ManagementObject volumeManagementObject = new ManagementObject(Volume);
                            deviceId = volumeManagementObject["DeviceId"].ToString();
                            // Because this is a HashSet, a volume reached through several mount
                            // points is stored only once.
                            drivesWithMountPoint.Add(deviceId);
                        }
                        catch (Exception ex)
                        {
                            AgentUtil.LoggerUtil.ErrorLog("GetMountedDrivesDeviceIds : Inner Exception Caught : {0}, {1}", ex.Message, ex.StackTrace);
                        }
                    }
                }

                AgentUtil.LoggerUtil.InfoLog("GetMountedDrivesDeviceIds : Drives with mount point : {0}", drivesWithMountPoint.Count);
            }
            catch(Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetMountedDrivesDeviceIds : Exception Caught : {0}, {1}", e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// Cuts the text from the first '{' through the last '}'. For example, in \\?\Volume{ab}\
        /// the '{' is at index 10 and the '}' at index 13, so Substring(10, 4) gives {ab}.
        /// </summary>
        public String GetOnlyDeviceID(string DeviceId)
        {
            string DeviceIDOnly = "";
            try
            {
                int left = DeviceId.IndexOf('{');
                int right = DeviceId.LastIndexOf('}');

                AgentUtil.LoggerUtil.DebugLog("From : {0}", left);
                AgentUtil.LoggerUtil.DebugLog("To   : {0}", right);

                // An ID with no braces gives -1 from both searches. Substring(-1, 1) then throws,
                // and the catch leaves the empty string as the result.
                if (left == 0 && right == 0)
                {
                    DeviceIDOnly = DeviceId;
                }
                else
                {
                    DeviceIDOnly = DeviceId.Substring(left, right - left + 1);
                }
                AgentUtil.LoggerUtil.DebugLog("DeviceIDOnly : {0}", DeviceIDOnly);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetOnlyDeviceID : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return DeviceIDOnly;
        }
        /// <summary>
        /// Returns the first DriveStatus key, in enumeration order, whose volume_type is 0.
        /// LoadDriveStatus assigns 0 from the VolumeType property or, when that property is
        /// missing, to boot volumes. Falls back to "C:" when nothing matches or DriveStatus is
        /// null.
        /// </summary>
        public string GetOSDriveLetter()
        {
            string DriveLetter = "C:";
            try
            {
                foreach (KeyValuePair<string, DriveInformation> entry in DriveStatus)
                {
                    AgentUtil.LoggerUtil.InfoLog("GetOSDriveLetter : Drive Letter : {0} :::: Drive Type : {1}", entry.Key, entry.Value.volume_type);
                    if (Convert.ToUInt32(entry.Value.volume_type) == 0)
                    {
                        DriveLetter = entry.Key;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetOSDriveLetter : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return DriveLetter;
        }
        /// <summary>
        /// Must run before any map is used. It marks the instance as initialized, runs the
        /// Win32_encryptablevolume query in the MicrosoftVolumeEncryption namespace, recreates
        /// every map and list, and then fills them through LoadDriveStatus.
        /// </summary>
        public void Initialize()
        {
            try
            {
                // Set before the query, so it stays true unless this catch or LoadDriveStatus's
                // outer catch clears it. A failure inside one volume's processing leaves it true.
                IsInitialized = true;
                managementScope = new ManagementScope(@"\\.\ROOT\CIMV2\Security\MicrosoftVolumeEncryption");
                objectQuery = new ObjectQuery("SELECT * FROM Win32_encryptablevolume");
                managementObjectSearcher = new ManagementObjectSearcher(managementScope, objectQuery);
                managementObjectCollection = managementObjectSearcher.Get();

                try
                {
                    // Count enumerates the query result, so WMI access errors can surface here.
                    // The nested catch lets the maps be created and LoadDriveStatus run anyway.
                    DriveCount = managementObjectCollection.Count;

                    AgentUtil.LoggerUtil.InfoLog("Initialize : Drive Count : {0}", DriveCount);
                }
                catch (Exception e)
                {
                    AgentUtil.LoggerUtil.ErrorLog("Initialize : Drive Count : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                }
                // Recreating these discards anything the Load methods filled before, so any Load
                // call has to follow the most recent Initialize to have data.
                DriveStatus = new Dictionary<string, DriveInformation>();
                DriveToDeviceID = new Dictionary<string, DeviceID>();
                DriveLetterToManagementObject = new Dictionary<string, ManagementObject>();
                DriveToRecoveryPassword = new Dictionary<string, Dictionary<string, string>>();
                RecoveryKeyInformationList = new List<RecoveryKeyInformation>();
                DriveToPassphrase = new Dictionary<string, string>();

                LoadDriveStatus();
            }
            catch (Exception e)
            {
                IsInitialized = false;
                AgentUtil.LoggerUtil.ErrorLog("Initialize : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// Returns true when the drive has at least one of the four TPM-based protector types or a
        /// passphrase protector. Other types, such as Numerical_Password, do not count toward the
        /// result.
        /// </summary>
        public bool IsDriveAlreadyProtected(string DriveLetter)
        {
            bool isDriveAlreadyProtected = false;
            List<uint> availableKeyProtectors;
            string keysString;
            try
            {
                // To load proper drive letter.... :/
                LoadRecoveryKeyInformationList();

                // Refreshes the protector list cached in DriveStatus before testing it. An unknown
                // drive key throws KeyNotFoundException here, and the catch returns false.
                DriveStatus[DriveLetter].available_key_protectors = this.AvailableKeyProtector(DriveLetterToManagementObject[DriveLetter]);
                availableKeyProtectors = DriveStatus[DriveLetter].available_key_protectors;

                keysString = string.Empty;

                // Builds a space-separated list for the log; for example, protectors 1 and 3 give
                // "1 3 ".
                foreach (uint key in availableKeyProtectors)
                {
                    keysString += Convert.ToString(key);
                    keysString += " ";
                }

                AgentUtil.LoggerUtil.DebugLog("IsDriveAlreadyProtected : Keys Available : {0}", keysString);

                // TPM
                isDriveAlreadyProtected = isDriveAlreadyProtected | availableKeyProtectors.Contains((uint)KeyProtectorType.TPM_Only);
                AgentUtil.LoggerUtil.DebugLog("IsDriveAlreadyProtected : isDriveAlreadyProtected | TPM : {0}", isDriveAlreadyProtected);

                // TPM_And_Pin
                isDriveAlreadyProtected = isDriveAlreadyProtected | availableKeyProtectors.Contains((uint)KeyProtectorType.TPM_And_Pin);
                AgentUtil.LoggerUtil.DebugLog("IsDriveAlreadyProtected : isDriveAlreadyProtected | TPM_And_Pin : {0}", isDriveAlreadyProtected);

                // TPM_And_StartupKey
                isDriveAlreadyProtected = isDriveAlreadyProtected | availableKeyProtectors.Contains((uint)KeyProtectorType.TPM_And_StartupKey);
                AgentUtil.LoggerUtil.DebugLog("IsDriveAlreadyProtected : isDriveAlreadyProtected | TPM_And_StartupKey : {0}", isDriveAlreadyProtected);

                // TPM_And_Pin_And_StartupKey
                isDriveAlreadyProtected = isDriveAlreadyProtected | availableKeyProtectors.Contains((uint)KeyProtectorType.TPM_And_Pin_And_StartupKey);
                AgentUtil.LoggerUtil.DebugLog("IsDriveAlreadyProtected : isDriveAlreadyProtected | TPM_And_Pin_And_StartupKey : {0}", isDriveAlreadyProtected);

                // Passphrase
                isDriveAlreadyProtected = isDriveAlreadyProtected | availableKeyProtectors.Contains((uint)KeyProtectorType.Passphrase);
                AgentUtil.LoggerUtil.DebugLog("IsDriveAlreadyProtected : isDriveAlreadyProtected | Passphrase : {0}", isDriveAlreadyProtected);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("IsDriveAlreadyProtected : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return isDriveAlreadyProtected;


        }
        /// <summary>
        /// Has the same refresh and side effects as the one-argument overload, including rebuilding
        /// RecoveryKeyInformationList. Instead of the fixed TPM and passphrase set, it checks for
        /// exactly the protector type number given.
        /// </summary>
        public bool IsDriveAlreadyProtected(string DriveLetter, uint KeyProtector)
        {
            bool isDriveAlreadyProtected = false;
            List<uint> availableKeyProtectors;
            string keysString;
            try
            {
                // To load proper drive letter.... :/
                LoadRecoveryKeyInformationList();

                DriveStatus[DriveLetter].available_key_protectors = this.AvailableKeyProtector(DriveLetterToManagementObject[DriveLetter]);
                availableKeyProtectors = DriveStatus[DriveLetter].available_key_protectors;

                keysString = string.Empty;

                foreach (uint key in availableKeyProtectors)
                {
                    keysString += Convert.ToString(key);
                    keysString += " ";
                }

                AgentUtil.LoggerUtil.InfoLog("IsDriveAlreadyProtected : Keys Available : {0}", keysString);

                // Compares the raw number, so the result is true only when that exact type is
                // among the types reported by AvailableKeyProtector.
                isDriveAlreadyProtected = availableKeyProtectors.Contains(KeyProtector);
                AgentUtil.LoggerUtil.InfoLog("IsDriveAlreadyProtected : isDriveAlreadyProtected : {0}", isDriveAlreadyProtected);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("IsDriveAlreadyProtected : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return isDriveAlreadyProtected;


        }

        /// <summary>
        /// Walks the Initialize query result and builds one DriveInformation per usable volume.
        /// Each record combines Win32_EncryptableVolume properties, a Win32_Volume lookup by device
        /// ID and several per-volume WMI calls. A volume is skipped when the mount-point filter
        /// excludes it, when it has neither a letter nor a name, or when VolumeType is 2; an
        /// exception in one volume skips only that volume.
        /// </summary>
        public void LoadDriveStatus()
        {
            try
            {
                if (managementObjectCollection == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : managementObjectCollection is invalid");
                    return;
                }
                // Refreshes the mount-point filter first, so the skip test below sees current
                // data.
                GetMountedDrivesDeviceIds();
                int Index = 0;
                foreach (ManagementObject managementObjectFromCollection in managementObjectCollection)
                {
                    try
                    {
                        AgentUtil.LoggerUtil.DebugLog("\n++++++++++++++++++++++++++ Index : {0} ++++++++++++++++++++++++++", Index++);

                        Dictionary<string, Object> JSONItems = new Dictionary<string, Object>();
                        DriveInformation driveInformation = new DriveInformation();

                        string DriveLetter = string.Empty;
                        string driveFormat = string.Empty;
                        string volumeName = string.Empty;
                        long totalSize = 0;
                        bool bootVolume = false;
                        // These are the values used when GetDriveDetails finds no Win32_Volume
                        // row. With driveType at 3, such a volume counts as a data volume below
                        // when VolumeType is also missing.
                        uint driveType = 3;

                        PropertyDataCollection propertyDataCollection = managementObjectFromCollection.Properties;
                        foreach (PropertyData propertyData in propertyDataCollection)
                        {
                            JSONItems.Add(propertyData.Name, propertyData.Value);
                        }

                        if (JSONItems.ContainsKey("DeviceID"))
                        {
                            driveInformation.device_id = Convert.ToString(JSONItems["DeviceID"]);
                        }
                        else
                        {
                            driveInformation.device_id = string.Empty;
                        }

                        // The filter applies only when at least one mount-point device ID was
                        // collected. With an empty set, for example when the mount-point query
                        // failed, every volume passes.
                        if (drivesWithMountPoint.Count > 0 && !drivesWithMountPoint.Contains(driveInformation.device_id))
                        {
                            AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : Mount point for the drive : {0} is not found, So skipping this drive", driveInformation.device_id);
                            continue;
                        }

                        // Fills format, size, name, boot flag and drive type from the matching
                        // Win32_Volume row. Any field without a matching row or property keeps the
                        // default set above.
                        BitlockerMgmt.BitlockerHandler.GetDriveDetails(driveInformation.device_id, ref driveFormat, ref totalSize, ref volumeName, ref bootVolume, ref driveType);

                        if (JSONItems.ContainsKey("DriveLetter"))
                        {
                            DriveLetter = Convert.ToString(JSONItems["DriveLetter"]);
                        }

                        // A volume without a letter is keyed by the Win32_Volume Name instead, so
                        // DriveStatus keys are not always letters such as "D:".
                        if (string.IsNullOrEmpty(DriveLetter))
                        {
                            AgentUtil.LoggerUtil.InfoLog("LoadDriveStatus : Drive letter is empty so going to assign drive name as drive letter");
                            DriveLetter = volumeName;
                        }

                        if (string.IsNullOrEmpty(DriveLetter))
                        {
                            AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : No drive letter and drive name found. So skipping to add.");
                            continue;
                        }
                        else if (DriveLetter.Length > 255)
                        {
                            // Keys longer than 255 characters are cut to their first 255; for
                            // example, a 300-character name keeps characters 0 to 254.
                            AgentUtil.LoggerUtil.InfoLog("LoadDriveStatus : Drive letter is greater then 255, so trimmed.");
                            DriveLetter = DriveLetter.Substring(0, 255);
                        }
                        else
                        {
                            AgentUtil.LoggerUtil.DebugLog("LoadDriveStatus : Valid drive letter");
                        }

                        // To add drive letter
                        driveInformation.drive_letter = DriveLetter;

                        // The device ID is stored twice: in full, and reduced by GetOnlyDeviceID
                        // to its braced part. The reduced form is empty when the ID has no braces.
                        DeviceID deviceID = new DeviceID();
                        deviceID.deviceID = Convert.ToString(driveInformation.device_id);
                        deviceID.deviceIDOnly = GetOnlyDeviceID(driveInformation.device_id);

                        // This uses Add, not the indexer. A second volume with the same key throws
                        // here and the per-volume catch skips it, so the first volume keeps that
                        // key in every map.
                        DriveToDeviceID.Add(DriveLetter, deviceID);

                        if (JSONItems.ContainsKey("VolumeType"))
                        {
                            // VolumeType is stored before the portable test, and the continue
                            // comes after DriveToDeviceID.Add. A portable volume therefore keeps a
                            // device-ID entry but gets no DriveStatus or
                            // DriveLetterToManagementObject entry.
                            driveInformation.volume_type = Convert.ToInt32(JSONItems["VolumeType"]);
                            if (Convert.ToInt32(JSONItems["VolumeType"]) == 2)
                            {
                                AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : Drive [{0}] is portable.", DriveLetter);
                                continue;
                            }
                        }
                        else
                        {
                            // Without a VolumeType property, the type is derived from the
                            // Win32_Volume data. A boot volume becomes 0 whatever its DriveType,
                            // and a non-boot volume keeps 1.
                            AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : Need to update volume type manually.");
                            driveInformation.volume_type = 1;


                            AgentUtil.LoggerUtil.InfoLog("LoadDriveStatus : Boot Volume : {0}", bootVolume);
                            AgentUtil.LoggerUtil.InfoLog("LoadDriveStatus : Drive Type  : {0}", driveType);

                            if (bootVolume)
                            {
                                driveInformation.volume_type = 0;
                            }
                            else if (driveType == 3 || driveType == 0)
                            {
                                driveInformation.volume_type = 1;
                            }
                            else
                            {
                                AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : Skip this drive to add in list.");
                            }
                        }

                        // Only volumes that reach this point go into the map, so only they appear
                        // in the key-protector Load loops. A skipped volume that has a letter can
                        // still be found through GetManagementObjectFromDriveLetter's fallback
                        // scan.
                        DriveLetterToManagementObject[DriveLetter] = managementObjectFromCollection;

                        if (JSONItems.ContainsKey("PersistentVolumeID"))
                        {
                            driveInformation.persistent_volume_id = Convert.ToString(JSONItems["PersistentVolumeID"]);
                        }
                        else
                        {
                            driveInformation.persistent_volume_id = string.Empty;
                        }

                        if (JSONItems.ContainsKey("ProtectionStatus"))
                        {
                            driveInformation.protection_status = Convert.ToInt32(JSONItems["ProtectionStatus"]);
                        }
                        else
                        {
                            // A missing ProtectionStatus property is stored as 2.
                            driveInformation.protection_status = 2;
                        }

                        if (JSONItems.ContainsKey("EncryptionMethod"))
                        {
                            driveInformation.encryption_method = Convert.ToInt32(JSONItems["EncryptionMethod"]);
                        }
                        else
                        {
                            // Without an EncryptionMethod property, the method is asked of WMI
                            // directly. Its return code is ignored, so a failed call leaves the
                            // value at 0.
                            uint EncryptionMethod = 0;
                            string SelfEncryptionDriveEncryptionMethod = null;
                            GetEncryptionMethod(managementObjectFromCollection, ref EncryptionMethod, ref SelfEncryptionDriveEncryptionMethod);
                            driveInformation.encryption_method = Convert.ToInt32(EncryptionMethod);
                        }

                        uint Version = 0;
                        // Version and lock status are always read through WMI method calls. Their
                        // return codes are ignored, so a call that throws leaves 0 in the record.
                        GetVersion(managementObjectFromCollection, ref Version);
                        driveInformation.version = Convert.ToInt32(Version);

                        uint LockStatus = 0;
                        GetLockStatus(managementObjectFromCollection, ref LockStatus);
                        driveInformation.lock_status = Convert.ToInt32(LockStatus);

                        // A locked volume skips the conversion, format and size reads, so those
                        // fields keep DriveInformation's defaults for it.
                        if (LockStatus != (uint)(LockStatusEnum.Locked))
                        {
                            uint ConversionStatus = 0;
                            uint EncryptionPercentage = 0;
                            uint EncryptionFlags = 0;
                            uint WipingStatus = 0;
                            uint WipingPercentage = 0;
                            uint PrecisionFactor = 0;

                            uint ReturnValue = GetConversionStatus(managementObjectFromCollection,
                                                                    ref ConversionStatus,
                                                                    ref EncryptionPercentage,
                                                                    ref EncryptionFlags,
                                                                    ref WipingStatus,
                                                                    ref WipingPercentage,
                                                                    ref PrecisionFactor);

                            if (ReturnValue == (uint)ErrorCodesEnum.ERROR_SUCCESS)
                            {
                                driveInformation.conversion_status = Convert.ToInt32(ConversionStatus);
                                driveInformation.encryption_percentage = Convert.ToInt32(EncryptionPercentage);
                                driveInformation.encryption_flags = Convert.ToInt32(EncryptionFlags);
                                // Out-of-range values are stored as 0: WipingStatus must be below
                                // 4 and WipingPercentage at most 100, so a reported 150 percent is
                                // stored as 0.
                                if (WipingStatus < 4)
                                {
                                    driveInformation.wiping_status = Convert.ToInt32(WipingStatus);
                                }
                                else
                                {
                                    driveInformation.wiping_status = 0;
                                }

                                if (WipingPercentage <= 100)
                                {
                                    driveInformation.wiping_percentage = Convert.ToInt32(WipingPercentage);
                                }
                                else
                                {
                                    driveInformation.wiping_percentage = 0;
                                }
                            }
                            else
                            {
                                // Any nonzero return code sets all five conversion fields to 0
                                // instead of keeping partial output.
                                AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : GetConversionStatus Error Information : {0}", ErrorCodes.GetErrorDescription(ReturnValue));
                                driveInformation.conversion_status = 0;
                                driveInformation.encryption_percentage = 0;
                                driveInformation.encryption_flags = 0;
                                driveInformation.wiping_status = 0;
                                driveInformation.wiping_percentage = 0;
                            }

                            if (string.IsNullOrEmpty(driveFormat))
                            {
                                driveInformation.drive_format = "Unknown";
                            }
                            else
                            {
                                driveInformation.drive_format = driveFormat;
                            }

                            // A size of 0 or less, which includes the case where no Win32_Volume
                            // row matched, is stored as "Unknown" with 0 bytes. Otherwise
                            // FormatBytes gives the readable size; for example, 1536 bytes becomes
                            // "1.5 KB".
                            if (totalSize <= 0)
                            {
                                driveInformation.drive_size = "Unknown";
                                driveInformation.drive_size_in_bytes = 0;
                            }
                            else
                            {
                                driveInformation.drive_size = FormatBytes(totalSize);
                                driveInformation.drive_size_in_bytes = totalSize;
                            }
                        }

                        bool IsAutoUnlockEnabled = false;
                        string VolumeKeyProtectorID = "";
                        // The auto-unlock call's return code is ignored, so a failed call leaves
                        // false and an empty protector ID in the record.
                        this.IsAutoUnlockEnabled(managementObjectFromCollection, ref IsAutoUnlockEnabled, ref VolumeKeyProtectorID);

                        driveInformation.is_autounlock_enabled = IsAutoUnlockEnabled;
                        driveInformation.autounlock_key_protector_id = VolumeKeyProtectorID;
                        // Probes all ten protector types, so every volume that gets this far costs
                        // ten more WMI calls.
                        List<uint> AvailableKeyProtector = this.AvailableKeyProtector(managementObjectFromCollection);
                        driveInformation.available_key_protectors = AvailableKeyProtector;
                        // CheckMachineType takes no volume input, so every entry in a single load
                        // receives the same drive_type.
                        driveInformation.drive_type = MainProgram.CheckMachineType();

                        // A missing device instance path is stored as "--" rather than left empty.
                        string dip = AgentUtil.VolumeToDiskUtil.GetDeviceInstancePath(driveInformation.device_id);
                        if (string.IsNullOrEmpty(dip))
                        {
                            AgentUtil.LoggerUtil.InfoLog("LoadDriveStatus : Not able to fetch device instance path");
                            driveInformation.dip = "--";
                        }
                        else
                        {
                            driveInformation.dip = dip;
                        }

                        // Add to Drive Status
                        DriveStatus[DriveLetter] = driveInformation;
                    }
                    catch (Exception e)
                    {
                        AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : Inside Method - Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                // Only failures outside the per-volume try block reach here, such as enumerating
                // the collection itself. They mark the instance as uninitialized, so the next lazy
                // caller runs Initialize again.
                IsInitialized = false;
                AgentUtil.LoggerUtil.ErrorLog("LoadDriveStatus : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// For each mapped drive, lists the protectors of type 2 and asks WMI to save each one's
        /// external key into the agent's data folder. It then reads each saved file back and writes
        /// a copy with ".txt" appended. The results go only to the console and to files, not to any
        /// field.
        /// </summary>
        public void LoadExternalKeyProtectors()
        {
            uint KeyProtectorType;
            string[] KeyProtectors;
            ManagementObject managementObject;
            try
            {
                if (!IsInitialized)
                {
                    Initialize();
                }

                foreach (KeyValuePair<string, ManagementObject> entry in DriveLetterToManagementObject)
                {
                    Console.WriteLine("LoadExternalKeyProtectors : Drive Letter : {0}", entry.Key);

                    KeyProtectorType = 0x00000002;    //For BEK file
                    KeyProtectors = null;
                    managementObject = entry.Value;
                    GetKeyProtectors(managementObject, ref KeyProtectorType, ref KeyProtectors);

                    // If GetKeyProtectors failed, KeyProtectors is still null, so Length throws
                    // here and the catch ends the loop for all remaining drives.
                    if (KeyProtectors.Length == 0)
                    {
                        Console.WriteLine("LoadExternalKeyProtectors : No External Key obtained for drive [{0}]", entry.Key);
                    }
                    else
                    {
                        for (int i = 0; i < KeyProtectors.Length; i++)
                        {
                            byte[] ExternalKey = null;
                            // KeyProtectors[i] can be passed by ref directly because it is an
                            // array element. The external key is read only for the console line
                            // below.
                            GetKeyProtectorExternalKey(managementObject, ref KeyProtectors[i], ref ExternalKey);
                            Console.WriteLine("LoadExternalKeyProtectors : External Key [{0}] : {1}", ExternalKey.Length, ExternalKey);

                            // The same folder string is passed to SaveExternalKeyToFile and then
                            // used below to locate the file that call wrote.
                            string Path = AgentUtil.GlobalVariables.agentDirectoryPath + "\\data";
                            SaveExternalKeyToFile(managementObject, ref KeyProtectors[i], ref Path);

                            // The file name is the protector ID without its outer braces plus
                            // ".BEK". For example, the ID {AB-12} becomes ...\data\AB-12.BEK, and
                            // its copy becomes AB-12.BEK.txt.
                            string pkid = KeyProtectors[i];
                            int left = pkid.IndexOf('{');
                            int right = pkid.LastIndexOf('}');
                            string result = pkid.Substring(left + 1, right - left - 1);

                            result = Path + "\\" + result + ".BEK";
                            Console.WriteLine("FileName : {0}", result);
                            // Despite its name, fullPath holds the file's contents read with
                            // Encoding.Default, and the same encoding is used to write the .txt
                            // copy.
                            string fullPath = System.IO.File.ReadAllText(result, Encoding.Default);
                            Console.WriteLine("Data : {0} ::\n{1}", fullPath.Length, fullPath);

                            System.IO.File.WriteAllText(result + ".txt", fullPath, Encoding.Default);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("LoadExternalKeyProtectors : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// Records only the first passphrase protector ID of each drive. It returns false only when
        /// an exception escapes; drives that have no passphrase protector are just logged.
        /// </summary>
        public bool LoadPassphraseProtectors()
        {
            bool isSuccess = true;
            uint keyProtectorType;
            string[] KeyProtectors;
            ManagementObject managementObject;
            try
            {
                if (!IsInitialized)
                {
                    Initialize();
                }

                foreach (KeyValuePair<string, ManagementObject> entry in DriveLetterToManagementObject)
                {
                    AgentUtil.LoggerUtil.InfoLog("LoadPassphraseProtectors : Drive Letter : {0}", entry.Key);
                    keyProtectorType = (uint)KeyProtectorType.Passphrase;
                    KeyProtectors = null;
                    managementObject = entry.Value;
                    GetKeyProtectors(managementObject, ref keyProtectorType, ref KeyProtectors);
                    if (KeyProtectors.Length == 0)
                    {
                        AgentUtil.LoggerUtil.ErrorLog("LoadPassphraseProtectors : No Passphrase obtained for drive [{0}]", entry.Key);
                    }
                    else
                    {
                        // Add throws if the drive is already present, as on a second call without
                        // a fresh Initialize. The catch then stops the loop and the method returns
                        // false.
                        DriveToPassphrase.Add(entry.Key, KeyProtectors[0]);
                    }
                }
            }
            catch (Exception e)
            {
                isSuccess = false;
                AgentUtil.LoggerUtil.ErrorLog("LoadPassphraseProtectors : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return isSuccess;
        }
        /// <summary>
        /// Rebuilds RecoveryKeyInformationList with one record per recovery-password protector.
        /// Identifiers come from DriveStatus and DriveToDeviceID, and each password that is read is
        /// encrypted with Aes256EncryptS before it is stored. Returns false if an exception stops
        /// the loop.
        /// </summary>
        public bool LoadRecoveryKeyInformationList()
        {
            bool isSuccess = true;
            uint keyProtectorType;
            string[] KeyProtectors;
            ManagementObject managementObject;
            try
            {
                AgentUtil.LoggerUtil.InfoLog("LoadRecoveryKeyInformationList : Going to load data.");

                if (!IsInitialized)
                {
                    Initialize();
                }
                // A new list replaces the old one, so records from earlier calls never accumulate.
                RecoveryKeyInformationList = new List<RecoveryKeyInformation>();

                foreach (KeyValuePair<string, ManagementObject> entry in DriveLetterToManagementObject)
                {
                    AgentUtil.LoggerUtil.DebugLog("LoadRecoveryKeyInformationList : Drive Letter : {0}", entry.Key);

                    // Only Numerical_Password protectors are listed, because their IDs are the
                    // ones passed to GetKeyProtectorNumericalPassword below.
                    keyProtectorType = (uint)KeyProtectorType.Numerical_Password;
                    KeyProtectors = null;
                    managementObject = entry.Value;
                    GetKeyProtectors(managementObject, ref keyProtectorType, ref KeyProtectors);

                    if (KeyProtectors.Length == 0)
                    {
                        AgentUtil.LoggerUtil.ErrorLog("LoadRecoveryKeyInformationList : No recovery password obtained for drive [{0}]", entry.Key);
                    }
                    else
                    {
                        foreach (string ID in KeyProtectors)
                        {
                            AgentUtil.LoggerUtil.DebugLog("LoadRecoveryKeyInformationList : ID : {0}", ID);
                            // The ID is copied out of the foreach variable because the wrapper
                            // takes it by ref, and a foreach iteration variable cannot be passed
                            // by ref.
                            string KeyProtectorID = ID;
                            string NumericalPassword = null;
                            RecoveryKeyInformation recoveryKeyInformation = new RecoveryKeyInformation();
                            recoveryKeyInformation.drive_letter = entry.Key;
                            // These use indexers, so a drive present in
                            // DriveLetterToManagementObject but missing from DriveStatus throws
                            // here and ends the whole load with false.
                            recoveryKeyInformation.dip = DriveStatus[entry.Key].dip;
                            recoveryKeyInformation.device_id = DriveToDeviceID[entry.Key].deviceID;
                            recoveryKeyInformation.device_id_only = DriveToDeviceID[entry.Key].deviceIDOnly;
                            recoveryKeyInformation.key_protector_id = KeyProtectorID;

                            uint ReturnValue = GetKeyProtectorNumericalPassword(managementObject,
                                                                                 ref KeyProtectorID,
                                                                                 ref NumericalPassword);

                            // The first test is implied by the second, so only FVE_E_OBJECT_LOCKED
                            // takes this branch. It records lock_status 1 and leaves
                            // recovery_password unset; every other code, whether success or not,
                            // falls to the else.
                            if (ReturnValue != (uint)(ErrorCodesEnum.ERROR_SUCCESS) &&
                                ReturnValue == (uint)(ErrorCodesEnum.FVE_E_OBJECT_LOCKED))
                            {
                                AgentUtil.LoggerUtil.ErrorLog("LoadRecoveryKeyInformationList : Unable to obtain the recovery key due to the volume is locked.");
                                recoveryKeyInformation.lock_status = 1;
                            }
                            else
                            {
                                // Added the oricle condition to send empty recovery password as response instead of device lock status
                                // For ex, to handle this when ad performs backup but never when reconnected the machine and the volume is lock
                                // In this case the compliance will always remain in non compliance but in the paarms when 
                                // the recovery password is empty then only we are sending the device lock status.

                                string ENRecoveryPassword = string.Empty;
                                // An empty password covers both a failed read and a successful
                                // call with no value. The drive's lock status is then fetched
                                // through the string overload, which resolves the drive key again.
                                if (string.IsNullOrEmpty(NumericalPassword))
                                {
                                    uint DeviceLockStatus = 0;
                                    uint ret = GetLockStatus(entry.Key, ref DeviceLockStatus);
                                    if (ret != (uint)ErrorCodesEnum.ERROR_SUCCESS)
                                    {
                                        AgentUtil.LoggerUtil.ErrorLog("LoadRecoveryKeyInformationList : Error occurred while protecting with TPM : {0}", ret);
                                        // A failed lock-status read is reported through
                                        // SendErrorToServer with the WMI code, and lock_status is
                                        // left unset.
                                        BitlockerMgmt.MainProgram.SendErrorToServer(ErrorType.GetLockStatus, ret);

                                    }
                                    else
                                    {
                                        recoveryKeyInformation.lock_status = Convert.ToInt32(DeviceLockStatus);
                                    }
                                }
                                else
                                {
                                    // Only the encrypted form is stored; recovery_password stays
                                    // empty when no password was read.
                                    ENRecoveryPassword = AgentUtil.ClientAuthHandlerUtil.Aes256EncryptS(NumericalPassword);
                                }

                                recoveryKeyInformation.recovery_password = ENRecoveryPassword;
                            }

                            AgentUtil.LoggerUtil.DebugLog("ToString() ==> {0}", recoveryKeyInformation.ToString());

                            RecoveryKeyInformationList.Add(recoveryKeyInformation);
                        }
                    }
                }

                AgentUtil.LoggerUtil.InfoLog("LoadRecoveryKeyInformationList : Successfully loaded data.");
            }
            catch (Exception e)
            {
                isSuccess = false;
                AgentUtil.LoggerUtil.ErrorLog("LoadRecoveryKeyInformationList : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return isSuccess;
        }

        /// <summary>
        /// Fills DriveToRecoveryPassword with, for each drive, a map from recovery-password
        /// protector ID to the password encrypted with Aes256EncryptS. Unlike
        /// LoadRecoveryKeyInformationList, it records no lock status and drops any protector whose
        /// password comes back empty.
        /// </summary>
        public void LoadRecoveryPasswordKeyProtectors()
        {
            uint keyProtectorType;
            string[] KeyProtectors;
            ManagementObject managementObject;
            try
            {
                if (!IsInitialized)
                {
                    Initialize();
                }

                foreach (KeyValuePair<string, ManagementObject> entry in DriveLetterToManagementObject)
                {
                    AgentUtil.LoggerUtil.InfoLog("LoadRecoveryPasswordKeyProtectors : Drive Letter : {0}", entry.Key);

                    Dictionary<string, string> RecoveryInformation = new Dictionary<string, string>();

                    keyProtectorType = (uint)KeyProtectorType.Numerical_Password;
                    KeyProtectors = null;
                    managementObject = entry.Value;
                    GetKeyProtectors(managementObject, ref keyProtectorType, ref KeyProtectors);

                    // KeyProtectors stays null if GetKeyProtectors fails, so this check throws and
                    // the catch ends the load for the remaining drives.
                    if (KeyProtectors.Length == 0)
                    {
                        AgentUtil.LoggerUtil.ErrorLog("LoadRecoveryPasswordKeyProtectors : No recovery password obtained for drive [{0}]", entry.Key);
                    }
                    else
                    {
                        foreach (string ID in KeyProtectors)
                        {
                            AgentUtil.LoggerUtil.InfoLog("LoadRecoveryPasswordKeyProtectors : ID : {0}", ID);
                            // The ID is copied out of the foreach variable so that it can be
                            // passed by ref to the wrapper.
                            string KeyProtectorID = ID;
                            string NumericalPassword = null;

                            uint ret = GetKeyProtectorNumericalPassword(managementObject,
                                                                        ref KeyProtectorID,
                                                                        ref NumericalPassword);

                            if (string.IsNullOrEmpty(NumericalPassword))
                            {
                                AgentUtil.LoggerUtil.ErrorLog("LoadRecoveryPasswordKeyProtectors : Unable to obtain the password with error code : {0}", ret);
                            }
                            else
                            {
                                string ENRecoveryPassword = string.Empty;

                                ENRecoveryPassword = AgentUtil.ClientAuthHandlerUtil.Aes256EncryptS(NumericalPassword);

                                RecoveryInformation.Add(KeyProtectorID, ENRecoveryPassword);
                            }
                        }

                        // Only drives with at least one recovery-password protector get an entry,
                        // and that entry may be an empty map. Add throws on a second call for the
                        // same drive, and the catch ends the load.
                        DriveToRecoveryPassword.Add(entry.Key, RecoveryInformation);
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("LoadRecoveryPasswordKeyProtectors : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// Logs each entry through DriveInformation.PrintDriveInformation. A null DriveStatus is
        /// logged as an exception rather than thrown.
        /// </summary>
        public void PrintDriveStatus()
        {
            try
            {
                foreach (KeyValuePair<string, DriveInformation> entry in DriveStatus)
                {
                    AgentUtil.LoggerUtil.InfoLog("PrintDriveStatus : Drive Letter : {0}", entry.Key);
                    AgentUtil.LoggerUtil.InfoLog("PrintDriveStatus : Drive Information :");
                    entry.Value.PrintDriveInformation();

                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("PrintDriveStatus : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        public void PrintRecoveryKeyInformationList()
        {
            try
            {
                foreach (RecoveryKeyInformation recoveryKeyInformation in RecoveryKeyInformationList)
                {
                    AgentUtil.LoggerUtil.InfoLog("PrintRecoveryKeyInformationList : Device ID             : {0}", recoveryKeyInformation.device_id);
                    AgentUtil.LoggerUtil.InfoLog("PrintRecoveryKeyInformationList : Device Instance path  : {0}", recoveryKeyInformation.dip);
                    AgentUtil.LoggerUtil.InfoLog("PrintRecoveryKeyInformationList : Device ID Only        : {0}", recoveryKeyInformation.device_id_only);
                    AgentUtil.LoggerUtil.InfoLog("PrintRecoveryKeyInformationList : Drive Letter          : {0}", recoveryKeyInformation.drive_letter);
                    AgentUtil.LoggerUtil.InfoLog("PrintRecoveryKeyInformationList : KPID                  : {0}", recoveryKeyInformation.key_protector_id);
                    AgentUtil.LoggerUtil.InfoLog("PrintRecoveryKeyInformationList : Lock Status           : {0}", recoveryKeyInformation.lock_status);
                    // Only the recovery password goes through PrintSensitiveData before logging;
                    // the other fields are logged as they are.
                    AgentUtil.LoggerUtil.InfoLog("PrintRecoveryKeyInformationList : RPWD                  : {0}", AgentUtil.GlobalVariables.PrintSensitiveData(recoveryKeyInformation.recovery_password));

                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("PrintRecoveryKeyInformationList : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// These methods are recepation of WMI methods to call those from C# programming.
        /// </summary>
        /// <param name="managementObject"></param>
        /// <returns>Return an unsigned integer value that indicates the output of the script.</returns>
        public uint BackupRecoveryInformationToActiveDirectory(string DriveLetter, ref string VolumeKeyProtectorID)
        {
            // Every string overload below follows this shape: it resolves the drive key through
            // GetManagementObjectFromDriveLetter, which may run Initialize first, and then calls
            // the ManagementObject overload with the same arguments.
            return BackupRecoveryInformationToActiveDirectory(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID);
        }
        /// <summary>
        /// This is the pattern shared by the wrappers below. GetMethodParameters fetches the
        /// method's input object, named fields are set on it, InvokeMethod runs it, and the WMI
        /// ReturnValue is returned as a uint. Here VolumeKeyProtectorID is passed by ref but only
        /// read.
        /// </summary>
        public uint BackupRecoveryInformationToActiveDirectory(ManagementObject managementObject, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("BackupRecoveryInformationToActiveDirectory : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("BackupRecoveryInformationToActiveDirectory");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("BackupRecoveryInformationToActiveDirectory : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("BackupRecoveryInformationToActiveDirectory", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("BackupRecoveryInformationToActiveDirectory : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("BackupRecoveryInformationToActiveDirectory : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ChangeExternalKey(string DriveLetter, ref string VolumeKeyProtectorID, ref byte[] NewExternalKey, ref string NewVolumeKeyProtectorID)
        {
            return ChangeExternalKey(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref NewExternalKey, ref NewVolumeKeyProtectorID);
        }
        /// <summary>
        /// Sends the new key bytes as given. The protector ID that WMI assigns comes back through
        /// NewVolumeKeyProtectorID, which is written only when InvokeMethod returns output.
        /// </summary>
        public uint ChangeExternalKey(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref byte[] NewExternalKey, ref string NewVolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ChangeExternalKey : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("ChangeExternalKey");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                inParams["NewExternalKey"] = NewExternalKey;
                AgentUtil.LoggerUtil.DebugLog("ChangeExternalKey : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                AgentUtil.LoggerUtil.DebugLog("ChangeExternalKey : NewExternalKey : {0}", NewExternalKey);
                ManagementBaseObject outParams = managementObject.InvokeMethod("ChangeExternalKey", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                NewVolumeKeyProtectorID = Convert.ToString(outParams["NewVolumeKeyProtectorID"]);
                AgentUtil.LoggerUtil.DebugLog("ChangeExternalKey : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("ChangeExternalKey : NewVolumeKeyProtectorID : {0}", NewVolumeKeyProtectorID);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ChangeExternalKey : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ChangePassphrase(string DriveLetter, ref string VolumeKeyProtectorID, ref string NewPassphrase, ref string NewProtectorID)
        {
            return ChangePassphrase(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref NewPassphrase, ref NewProtectorID);
        }
        /// <summary>
        /// Replaces the passphrase of the given protector. The new protector ID comes back in
        /// NewProtectorID, and the passphrase is logged only through PrintSensitiveData.
        /// </summary>
        public uint ChangePassphrase(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref string NewPassphrase, ref string NewProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ChangePassphrase : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("ChangePassphrase");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                inParams["NewPassphrase"] = NewPassphrase;
                AgentUtil.LoggerUtil.DebugLog("ChangePassphrase : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                AgentUtil.LoggerUtil.DebugLog("ChangePassphrase : NewPassphrase : {0}", AgentUtil.GlobalVariables.PrintSensitiveData(NewPassphrase));
                ManagementBaseObject outParams = managementObject.InvokeMethod("ChangePassphrase", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                NewProtectorID = Convert.ToString(outParams["NewProtectorID"]);
                AgentUtil.LoggerUtil.DebugLog("ChangePassphrase : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("ChangePassphrase : NewProtectorID : {0}", NewProtectorID);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ChangePassphrase : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ChangePIN(string DriveLetter, ref string VolumeKeyProtectorID, ref string NewPIN)
        {
            return ChangePIN(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref NewPIN);
        }
        /// <summary>
        /// Sets a new PIN on the given protector. Unlike the passphrase and external-key changes,
        /// no new protector ID is returned, and the PIN is logged only through PrintSensitiveData.
        /// </summary>
        public uint ChangePIN(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref string NewPIN)
        {
            // This wrapper starts from 1, like the others, so a null object or a thrown call never
            // reads as success (0).
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ChangePIN : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("ChangePIN");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                inParams["NewPIN"] = NewPIN;
                AgentUtil.LoggerUtil.DebugLog("ChangePIN : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                AgentUtil.LoggerUtil.DebugLog("ChangePIN : NewPIN : {0}", AgentUtil.GlobalVariables.PrintSensitiveData(NewPIN));
                ManagementBaseObject outParams = managementObject.InvokeMethod("ChangePIN", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("ChangePIN : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ChangePIN : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ClearAllAutoUnlockKeys(string DriveLetter)
        {
            return ClearAllAutoUnlockKeys(GetManagementObjectFromDriveLetter(DriveLetter));
        }
        /// <summary>
        /// Methods that take no inputs pass null as the parameter object instead of calling
        /// GetMethodParameters. The same applies to Decrypt, DeleteKeyProtectors and the other
        /// no-input wrappers.
        /// </summary>
        public uint ClearAllAutoUnlockKeys(ManagementObject managementObject)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ClearAllAutoUnlockKeys : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("ClearAllAutoUnlockKeys", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("ClearAllAutoUnlockKeys : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ClearAllAutoUnlockKeys : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint Decrypt(string DriveLetter)
        {
            return Decrypt(GetManagementObjectFromDriveLetter(DriveLetter));
        }
        /// <summary>
        /// Takes no inputs and reports only the return code. The progress fields are read
        /// separately through GetConversionStatus, and DriveStatus is not refreshed here.
        /// </summary>
        public uint Decrypt(ManagementObject managementObject)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("Decrypt : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("Decrypt", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("Decrypt : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("Decrypt : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint DeleteKeyProtector(string DriveLetter, ref string VolumeKeyProtectorID)
        {
            return DeleteKeyProtector(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID);
        }
        /// <summary>
        /// Removes the one protector named by VolumeKeyProtectorID. Cached collections such as
        /// DriveToPassphrase and DriveStatus protector lists are not updated, so a Load call is
        /// needed to see the change.
        /// </summary>
        public uint DeleteKeyProtector(ManagementObject managementObject, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("DeleteKeyProtector : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("DeleteKeyProtector");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("DeleteKeyProtector : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("DeleteKeyProtector", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("DeleteKeyProtector : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("DeleteKeyProtector : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint DeleteKeyProtectors(string DriveLetter)
        {
            return DeleteKeyProtectors(GetManagementObjectFromDriveLetter(DriveLetter));
        }
        /// <summary>
        /// Removes every protector of the volume in a single call with no inputs. The protector
        /// list cached in DriveStatus stays as it was until the next load.
        /// </summary>
        public uint DeleteKeyProtectors(ManagementObject managementObject)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("DeleteKeyProtectors : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("DeleteKeyProtectors", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("DeleteKeyProtectors : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("DeleteKeyProtectors : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint DisableAutoUnlock(string DriveLetter)
        {
            return DisableAutoUnlock(GetManagementObjectFromDriveLetter(DriveLetter));
        }
        /// <summary>
        /// Takes no inputs. The is_autounlock_enabled value cached in DriveStatus is not refreshed
        /// by this call.
        /// </summary>
        public uint DisableAutoUnlock(ManagementObject managementObject)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("DisableAutoUnlock : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("DisableAutoUnlock", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("DisableAutoUnlock : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("DisableAutoUnlock : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint DisableKeyProtectors(string DriveLetter, ref uint DisableCount)
        {
            return DisableKeyProtectors(GetManagementObjectFromDriveLetter(DriveLetter), ref DisableCount);
        }
        public uint DisableKeyProtectors(ManagementObject managementObject, ref uint DisableCount)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("DisableKeyProtectors : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("DisableKeyProtectors");
                // A DisableCount of 0 is treated as absent and not sent. Any other value, for
                // example 2, is passed through unchanged.
                if (DisableCount != 0)
                {
                    inParams["DisableCount"] = DisableCount;
                    AgentUtil.LoggerUtil.DebugLog("DisableKeyProtectors : DisableCount : {0}", DisableCount);
                }
                ManagementBaseObject outParams = managementObject.InvokeMethod("DisableKeyProtectors", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("DisableKeyProtectors : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("DisableKeyProtectors : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint EnableAutoUnlock(string DriveLetter, ref string VolumeKeyProtectorID)
        {
            return EnableAutoUnlock(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID);
        }
        /// <summary>
        /// The caller must supply the protector ID. The resulting auto-unlock state is not written
        /// back to DriveStatus.
        /// </summary>
        public uint EnableAutoUnlock(ManagementObject managementObject, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("EnableAutoUnlock : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("EnableAutoUnlock");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("EnableAutoUnlock : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("EnableAutoUnlock", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("EnableAutoUnlock : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("EnableAutoUnlock : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint EnableKeyProtectors(string DriveLetter)
        {
            return EnableKeyProtectors(GetManagementObjectFromDriveLetter(DriveLetter));
        }
        /// <summary>
        /// The no-input counterpart of DisableKeyProtectors; it reports only the return code.
        /// </summary>
        public uint EnableKeyProtectors(ManagementObject managementObject)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("EnableKeyProtectors : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("EnableKeyProtectors", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("EnableKeyProtectors : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("EnableKeyProtectors : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint Encrypt(string DriveLetter, ref uint EncryptionMethod, ref int EncryptionFlags)
        {
            return Encrypt(GetManagementObjectFromDriveLetter(DriveLetter), ref EncryptionMethod, ref EncryptionFlags);
        }
        public uint Encrypt(ManagementObject managementObject, ref uint EncryptionMethod, ref int EncryptionFlags)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("Encrypt : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("Encrypt");
                // An EncryptionMethod of 0 is treated as not chosen and left out, while
                // EncryptionFlags is always sent, including when it is 0.
                if (EncryptionMethod != 0)
                {
                    inParams["EncryptionMethod"] = EncryptionMethod;
                    AgentUtil.LoggerUtil.DebugLog("Encrypt : EncryptionMethod : {0}", EncryptionMethod);
                }
                inParams["EncryptionFlags"] = EncryptionFlags;
                AgentUtil.LoggerUtil.DebugLog("Encrypt : EncryptionFlags : {0}", EncryptionFlags);
                ManagementBaseObject outParams = managementObject.InvokeMethod("Encrypt", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("Encrypt : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("Encrypt : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint EncryptAfterHardwareTest(string DriveLetter, ref uint EncryptionMethod, ref uint EncryptionFlags)
        {
            return EncryptAfterHardwareTest(GetManagementObjectFromDriveLetter(DriveLetter), ref EncryptionMethod, ref EncryptionFlags);
        }
        /// <summary>
        /// Differs from Encrypt in two ways: EncryptionFlags is unsigned, and a flags value of 0 is
        /// also left out of the inputs.
        /// </summary>
        public uint EncryptAfterHardwareTest(ManagementObject managementObject, ref uint EncryptionMethod, ref uint EncryptionFlags)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("EncryptAfterHardwareTest : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("EncryptAfterHardwareTest");
                if (EncryptionMethod != 0)
                {
                    inParams["EncryptionMethod"] = EncryptionMethod;
                    AgentUtil.LoggerUtil.DebugLog("EncryptAfterHardwareTest : EncryptionMethod : {0}", EncryptionMethod);
                }
                if (EncryptionFlags != 0)
                {
                    inParams["EncryptionFlags"] = EncryptionFlags;
                    AgentUtil.LoggerUtil.DebugLog("EncryptAfterHardwareTest : EncryptionFlags : {0}", EncryptionFlags);
                }
                ManagementBaseObject outParams = managementObject.InvokeMethod("EncryptAfterHardwareTest", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("EncryptAfterHardwareTest : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("EncryptAfterHardwareTest : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetConversionStatus(string DriveLetter, ref uint ConversionStatus, ref uint EncryptionPercentage, ref uint EncryptionFlags, ref uint WipingStatus, ref uint WipingPercentage, ref uint PrecisionFactor)
        {
            return GetConversionStatus(GetManagementObjectFromDriveLetter(DriveLetter), ref ConversionStatus, ref EncryptionPercentage, ref EncryptionFlags, ref WipingStatus, ref WipingPercentage, ref PrecisionFactor);
        }

        /// <summary>
        /// A static lookup of the Win32_Volume row whose DeviceID equals deviceId. It writes Name,
        /// FileSystem, Capacity, DriveType and BootVolume into the ref arguments. Any property
        /// absent from the row leaves its argument unchanged, and when several rows match, the last
        /// one wins.
        /// </summary>
        public static void GetDriveDetails(string deviceId, ref string driveFormat, ref long totalSize, ref string volumeName, ref bool bootVolume, ref uint driveType)
        {
            string query = string.Empty;
            string deviceIdOnly = string.Empty;
            ManagementScope scope = null;
            ObjectQuery objectQuery = null;
            ManagementObjectSearcher managementObjectSearcher = null;
            PropertyDataCollection propertyDataCollection = null;
            Dictionary<string, object> jsonItems = null;

            try
            {
                scope = new ManagementScope(@"\\.\ROOT\CIMV2");
                // WQL string literals need backslashes doubled and single quotes escaped, so an ID
                // that starts with \\?\ is sent with that prefix written as \\\\?\\ inside the
                // quotes.
                query = string.Format("SELECT * FROM Win32_Volume where DeviceID = '{0}'", deviceId.Replace(@"\", @"\\").Replace("'", @"\'"));
                objectQuery = new ObjectQuery(query);
                managementObjectSearcher = new ManagementObjectSearcher(scope, objectQuery);
                foreach (ManagementObject managementObjectFromCollection in managementObjectSearcher.Get())
                {
                    jsonItems = new Dictionary<string, Object>();
                    propertyDataCollection = managementObjectFromCollection.Properties;
                    foreach (PropertyData propertyData in propertyDataCollection)
                    {
                        jsonItems[propertyData.Name] = propertyData.Value;
                    }

                    // Convert turns null values into an empty string, 0 or false, so a property
                    // that is present but null still overwrites the caller's default. For example,
                    // a null DriveType becomes 0, which LoadDriveStatus groups with 3.
                    if (jsonItems.ContainsKey("Name"))
                    {
                        volumeName = Convert.ToString(jsonItems["Name"]);
                    }
                    if (jsonItems.ContainsKey("FileSystem"))
                    {
                        driveFormat = Convert.ToString(jsonItems["FileSystem"]);
                    }
                    if (jsonItems.ContainsKey("Capacity"))
                    {
                        totalSize = Convert.ToInt64(jsonItems["Capacity"]);
                    }
                    if (jsonItems.ContainsKey("DriveType"))
                    {
                        driveType = Convert.ToUInt32(jsonItems["DriveType"]);
                    }
                    if (jsonItems.ContainsKey("BootVolume"))
                    {
                        bootVolume = Convert.ToBoolean(jsonItems["BootVolume"]);
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetDriveDetails : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        /// <summary>
        /// Reads each output only when the result object has a property of that name, compared
        /// case-insensitively, so any output that is absent keeps the caller's value.
        /// </summary>
        public uint GetConversionStatus(ManagementObject managementObject, ref uint ConversionStatus, ref uint EncryptionPercentage, ref uint EncryptionFlags, ref uint WipingStatus, ref uint WipingPercentage, ref uint PrecisionFactor)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetConversionStatus : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetConversionStatus", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("GetConversionStatus : ReturnValue : {0}", ReturnValue);
                PropertyDataCollection propertyDataCollection = outParams.Properties;
                foreach (PropertyData propertyData in propertyDataCollection)
                {
                    if (String.Compare(propertyData.Name, "ConversionStatus", true) == 0)
                    {
                        ConversionStatus = Convert.ToUInt32(outParams["ConversionStatus"]);
                    }
                    else if (String.Compare(propertyData.Name, "EncryptionPercentage", true) == 0)
                    {
                        EncryptionPercentage = Convert.ToUInt32(outParams["EncryptionPercentage"]);
                    }
                    else if (String.Compare(propertyData.Name, "EncryptionFlags", true) == 0)
                    {
                        EncryptionFlags = Convert.ToUInt32(outParams["EncryptionFlags"]);
                    }
                    else if (String.Compare(propertyData.Name, "WipingStatus", true) == 0)
                    {
                        WipingStatus = Convert.ToUInt32(outParams["WipingStatus"]);
                    }
                    else if (String.Compare(propertyData.Name, "WipingPercentage", true) == 0)
                    {
                        WipingPercentage = Convert.ToUInt32(outParams["WipingPercentage"]);
                    }
                }
                AgentUtil.LoggerUtil.DebugLog("GetConversionStatus : ConversionStatus     : {0}", ConversionStatus);
                AgentUtil.LoggerUtil.DebugLog("GetConversionStatus : EncryptionPercentage : {0}", EncryptionPercentage);
                AgentUtil.LoggerUtil.DebugLog("GetConversionStatus : EncryptionFlags      : {0}", EncryptionFlags);
                AgentUtil.LoggerUtil.DebugLog("GetConversionStatus : WipingStatus         : {0}", WipingStatus);
                AgentUtil.LoggerUtil.DebugLog("GetConversionStatus : WipingPercentage     : {0}", WipingPercentage);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetConversionStatus : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetEncryptionMethod(string DriveLetter, ref uint EncryptionMethod, ref string SelfEncryptionDriveEncryptionMethod)
        {
            return GetEncryptionMethod(GetManagementObjectFromDriveLetter(DriveLetter), ref EncryptionMethod, ref SelfEncryptionDriveEncryptionMethod);
        }
        /// <summary>
        /// Reads EncryptionMethod and SelfEncryptionDriveEncryptionMethod only when the output
        /// carries them. Otherwise the caller's values remain, which in LoadDriveStatus are 0 and
        /// null.
        /// </summary>
        public uint GetEncryptionMethod(ManagementObject managementObject, ref uint EncryptionMethod, ref string SelfEncryptionDriveEncryptionMethod)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetEncryptionMethod : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetEncryptionMethod", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("GetEncryptionMethod : ReturnValue : {0}", ReturnValue);
                PropertyDataCollection propertyDataCollection = outParams.Properties;
                foreach (PropertyData propertyData in propertyDataCollection)
                {
                    if (String.Compare(propertyData.Name, "EncryptionMethod", true) == 0)
                    {
                        EncryptionMethod = Convert.ToUInt32(outParams["EncryptionMethod"]);
                    }
                    else if (String.Compare(propertyData.Name, "SelfEncryptionDriveEncryptionMethod", true) == 0)
                    {
                        SelfEncryptionDriveEncryptionMethod = Convert.ToString(outParams["SelfEncryptionDriveEncryptionMethod"]);
                    }
                }
                AgentUtil.LoggerUtil.DebugLog("GetEncryptionMethod : EncryptionMethod    : {0}", EncryptionMethod);
                AgentUtil.LoggerUtil.DebugLog("GetEncryptionMethod : SelfEncryptionDrive : {0}", SelfEncryptionDriveEncryptionMethod);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetEncryptionMethod : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetHardwareEncryptionStatus(string DriveLetter, ref uint HardwareEncryptionStatus)
        {
            return GetHardwareEncryptionStatus(GetManagementObjectFromDriveLetter(DriveLetter), ref HardwareEncryptionStatus);
        }
        /// <summary>
        /// Reads HardwareEncryptionStatus directly, without checking the property list as
        /// GetConversionStatus does. A null output becomes 0 through Convert.ToUInt32.
        /// </summary>
        public uint GetHardwareEncryptionStatus(ManagementObject managementObject, ref uint HardwareEncryptionStatus)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetHardwareEncryptionStatus : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetHardwareEncryptionStatus", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                HardwareEncryptionStatus = Convert.ToUInt32(outParams["HardwareEncryptionStatus"]);
                AgentUtil.LoggerUtil.DebugLog("GetHardwareEncryptionStatus : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetHardwareEncryptionStatus : HardwareEncryptionStatus : {0}", HardwareEncryptionStatus);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetHardwareEncryptionStatus : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetHardwareTestStatus(string DriveLetter, ref uint TestStatus, ref uint TestError)
        {
            return GetHardwareTestStatus(GetManagementObjectFromDriveLetter(DriveLetter), ref TestStatus, ref TestError);
        }
        /// <summary>
        /// TestStatus and TestError are read directly from the output. Null values become 0 through
        /// Convert.ToUInt32.
        /// </summary>
        public uint GetHardwareTestStatus(ManagementObject managementObject, ref uint TestStatus, ref uint TestError)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetHardwareTestStatus : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetHardwareTestStatus", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                TestStatus = Convert.ToUInt32(outParams["TestStatus"]);
                TestError = Convert.ToUInt32(outParams["TestError"]);
                AgentUtil.LoggerUtil.DebugLog("GetHardwareTestStatus : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetHardwareTestStatus : TestStatus : {0}", TestStatus);
                AgentUtil.LoggerUtil.DebugLog("GetHardwareTestStatus : TestError  : {0}", TestError);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetHardwareTestStatus : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetKeyPackage(string DriveLetter, ref string VolumeKeyProtectorID, ref byte[] KeyPackage)
        {
            return GetKeyPackage(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref KeyPackage);
        }
        /// <summary>
        /// Returns the key package bytes for one protector through ObjectToByteArray. The log lines
        /// after it decode the same bytes under seven encodings, each passed through
        /// PrintSensitiveData.
        /// </summary>
        public uint GetKeyPackage(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref byte[] KeyPackage)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetKeyPackage : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("GetKeyPackage");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetKeyPackage", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                KeyPackage = ObjectToByteArray(outParams["KeyPackage"]);
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : ReturnValue : {0}", ReturnValue);
                // A null KeyPackage throws on Length here. Because ReturnValue is already set, the
                // method still returns WMI's code, and the ref holds null.
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : KeyPackage [{0}] : {1}", KeyPackage.Length, KeyPackage);
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : KeyPackage UTF7  [{0}]  : {1}", Encoding.UTF7.GetString(KeyPackage).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.UTF7.GetString(KeyPackage)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : KeyPackage UTF8  [{0}]  : {1}", Encoding.UTF8.GetString(KeyPackage).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.UTF8.GetString(KeyPackage)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : KeyPackage UTF32 [{0}]  : {1}", Encoding.UTF32.GetString(KeyPackage).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.UTF32.GetString(KeyPackage)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : KeyPackage Def   [{0}]  : {1}", Encoding.Default.GetString(KeyPackage).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.Default.GetString(KeyPackage)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : KeyPackage ASCII [{0}]  : {1}", Encoding.ASCII.GetString(KeyPackage).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.ASCII.GetString(KeyPackage)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : KeyPackage Unic  [{0}]  : {1}", Encoding.Unicode.GetString(KeyPackage).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.Unicode.GetString(KeyPackage)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyPackage : KeyPackage BEUni [{0}]  : {1}", Encoding.BigEndianUnicode.GetString(KeyPackage).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.BigEndianUnicode.GetString(KeyPackage)));
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetKeyPackage : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetKeyProtectorExternalKey(string DriveLetter, ref string VolumeKeyProtectorID, ref byte[] ExternalKey)
        {
            return GetKeyProtectorExternalKey(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref ExternalKey);
        }
        /// <summary>
        /// Has the same shape as GetKeyPackage but returns the external key of one protector.
        /// LoadExternalKeyProtectors calls it and logs the array's length.
        /// </summary>
        public uint GetKeyProtectorExternalKey(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref byte[] ExternalKey)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorExternalKey : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("GetKeyProtectorExternalKey");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetKeyProtectorExternalKey", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                ExternalKey = ObjectToByteArray(outParams["ExternalKey"]);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ExternalKey [{0}] : {1}", ExternalKey.Length, ExternalKey);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ExternalKey UTF7  [{0}]  : {1}", Encoding.UTF7.GetString(ExternalKey).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.UTF7.GetString(ExternalKey)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ExternalKey UTF8  [{0}]  : {1}", Encoding.UTF8.GetString(ExternalKey).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.UTF8.GetString(ExternalKey)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ExternalKey UTF32 [{0}]  : {1}", Encoding.UTF32.GetString(ExternalKey).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.UTF32.GetString(ExternalKey)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ExternalKey Def   [{0}]  : {1}", Encoding.Default.GetString(ExternalKey).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.Default.GetString(ExternalKey)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ExternalKey ASCII [{0}]  : {1}", Encoding.ASCII.GetString(ExternalKey).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.ASCII.GetString(ExternalKey)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ExternalKey Unic  [{0}]  : {1}", Encoding.Unicode.GetString(ExternalKey).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.Unicode.GetString(ExternalKey)));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorExternalKey : ExternalKey BEUni [{0}]  : {1}", Encoding.BigEndianUnicode.GetString(ExternalKey).Length, AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.BigEndianUnicode.GetString(ExternalKey)));
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorExternalKey : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetKeyProtectorFriendlyName(string DriveLetter, ref string VolumeKeyProtectorID, ref string FriendlyName)
        {
            return GetKeyProtectorFriendlyName(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref FriendlyName);
        }
        /// <summary>
        /// Returns the protector's friendly name. A null output becomes an empty string through
        /// Convert.ToString.
        /// </summary>
        public uint GetKeyProtectorFriendlyName(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref string FriendlyName)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorFriendlyName : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("GetKeyProtectorFriendlyName");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorFriendlyName : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetKeyProtectorFriendlyName", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                FriendlyName = Convert.ToString(outParams["FriendlyName"]);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorFriendlyName : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorFriendlyName : FriendlyName  : {0}", FriendlyName);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorFriendlyName : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetKeyProtectorNumericalPassword(string DriveLetter, ref string VolumeKeyProtectorID, ref string NumericalPassword)
        {
            return GetKeyProtectorNumericalPassword(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref NumericalPassword);
        }
        /// <summary>
        /// Returns the recovery password in plain text through NumericalPassword and, unlike most
        /// wrappers here, does not log the value. Both Load methods encrypt it before storing it.
        /// </summary>
        public uint GetKeyProtectorNumericalPassword(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref string NumericalPassword)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorNumericalPassword : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("GetKeyProtectorNumericalPassword");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorNumericalPassword : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetKeyProtectorNumericalPassword", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                // Convert.ToString turns a null output into an empty string, which is the case the
                // Load methods test for with IsNullOrEmpty.
                NumericalPassword = Convert.ToString(outParams["NumericalPassword"]);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorNumericalPassword : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorNumericalPassword : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetKeyProtectorPlatformValidationProfile(string DriveLetter, ref string VolumeKeyProtectorID, ref byte[] PlatformValidationProfile)
        {
            return GetKeyProtectorPlatformValidationProfile(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref PlatformValidationProfile);
        }
        /// <summary>
        /// Returns the profile bytes through ObjectToByteArray. It logs the raw output value and
        /// the same bytes decoded under seven encodings.
        /// </summary>
        public uint GetKeyProtectorPlatformValidationProfile(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref byte[] PlatformValidationProfile)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorPlatformValidationProfile : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("GetKeyProtectorPlatformValidationProfile");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetKeyProtectorPlatformValidationProfile", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                PlatformValidationProfile = ObjectToByteArray(outParams["PlatformValidationProfile"]);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PlatformValidationProfile : {0}", outParams["PlatformValidationProfile"]);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PlatformValidationProfile  : {0} : {1}", PlatformValidationProfile.Length, PlatformValidationProfile);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PVP UTF7  [{0}]  : {1}", Encoding.UTF7.GetString(PlatformValidationProfile).Length, Encoding.UTF7.GetString(PlatformValidationProfile));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PVP UTF8  [{0}]  : {1}", Encoding.UTF8.GetString(PlatformValidationProfile).Length, Encoding.UTF8.GetString(PlatformValidationProfile));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PVP UTF32 [{0}]  : {1}", Encoding.UTF32.GetString(PlatformValidationProfile).Length, Encoding.UTF32.GetString(PlatformValidationProfile));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PVP Def   [{0}]  : {1}", Encoding.Default.GetString(PlatformValidationProfile).Length, Encoding.Default.GetString(PlatformValidationProfile));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PVP ASCII [{0}]  : {1}", Encoding.ASCII.GetString(PlatformValidationProfile).Length, Encoding.ASCII.GetString(PlatformValidationProfile));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PVP Unic  [{0}]  : {1}", Encoding.Unicode.GetString(PlatformValidationProfile).Length, Encoding.Unicode.GetString(PlatformValidationProfile));
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorPlatformValidationProfile : PVP BEUni [{0}]  : {1}", Encoding.BigEndianUnicode.GetString(PlatformValidationProfile).Length, Encoding.BigEndianUnicode.GetString(PlatformValidationProfile));
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorPlatformValidationProfile : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetKeyProtectors(string DriveLetter, ref uint KeyProtectorType, ref string[] VolumeKeyProtectorID)
        {
            return GetKeyProtectors(GetManagementObjectFromDriveLetter(DriveLetter), ref KeyProtectorType, ref VolumeKeyProtectorID);
        }
        /// <summary>
        /// Lists the IDs of a volume's protectors of one type. The output is cast straight to
        /// string[], so the ref receives WMI's array or null.
        /// </summary>
        public uint GetKeyProtectors(ManagementObject managementObject, ref uint KeyProtectorType, ref string[] VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectors : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("GetKeyProtectors");
                inParams["KeyProtectorType"] = KeyProtectorType;
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectors : KeyProtectorType : {0}", KeyProtectorType);
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetKeyProtectors", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                // If the output array is absent, the cast yields null and the log line below
                // throws on Length. VolumeKeyProtectorID is left null while the method returns
                // WMI's code, so callers that read Length then throw too.
                VolumeKeyProtectorID = (string[])outParams["VolumeKeyProtectorID"];
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectors : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectors : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID.Length == 0 ? "Empty" : string.Join(", ", VolumeKeyProtectorID));
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectors : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetKeyProtectorType(string DriveLetter, ref string VolumeKeyProtectorID, ref uint KeyProtectorType)
        {
            return GetKeyProtectorType(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref KeyProtectorType);
        }
        /// <summary>
        /// The reverse of GetKeyProtectors: given one protector ID, it returns that protector's
        /// type number.
        /// </summary>
        public uint GetKeyProtectorType(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref uint KeyProtectorType)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorType : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("GetKeyProtectorType");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorType : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetKeyProtectorType", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                KeyProtectorType = Convert.ToUInt32(outParams["KeyProtectorType"]);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorType : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetKeyProtectorType : KeyProtectorType : {0}", KeyProtectorType);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetKeyProtectorType : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetLockStatus(string DriveLetter, ref uint LockStatus)
        {
            return GetLockStatus(GetManagementObjectFromDriveLetter(DriveLetter), ref LockStatus);
        }
        /// <summary>
        /// LoadDriveStatus compares the result with LockStatusEnum.Locked, and
        /// LoadRecoveryKeyInformationList stores it as lock_status. An exception leaves the
        /// caller's value in place.
        /// </summary>
        public uint GetLockStatus(ManagementObject managementObject, ref uint LockStatus)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetLockStatus : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetLockStatus", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                LockStatus = Convert.ToUInt32(outParams["LockStatus"]);
                AgentUtil.LoggerUtil.DebugLog("GetLockStatus : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetLockStatus : LockStatus : {0}", LockStatus);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetLockStatus : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetProtectionStatus(string DriveLetter, ref uint ProtectionStatus)
        {
            return GetProtectionStatus(GetManagementObjectFromDriveLetter(DriveLetter), ref ProtectionStatus);
        }
        /// <summary>
        /// This is a live query of the protection state. LoadDriveStatus reads the ProtectionStatus
        /// property instead and does not call this method.
        /// </summary>
        public uint GetProtectionStatus(ManagementObject managementObject, ref uint ProtectionStatus)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetProtectionStatus : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetProtectionStatus", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                ProtectionStatus = Convert.ToUInt32(outParams["ProtectionStatus"]);
                AgentUtil.LoggerUtil.DebugLog("GetProtectionStatus : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetProtectionStatus : ProtectionStatus : {0}", ProtectionStatus);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetProtectionStatus : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint GetVersion(string DriveLetter, ref uint Version)
        {
            return GetVersion(GetManagementObjectFromDriveLetter(DriveLetter), ref Version);
        }
        /// <summary>
        /// LoadDriveStatus calls this for every volume and stores the result as
        /// DriveInformation.version, ignoring the return code.
        /// </summary>
        public uint GetVersion(ManagementObject managementObject, ref uint Version)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("GetVersion : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("GetVersion", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                Version = Convert.ToUInt32(outParams["Version"]);
                AgentUtil.LoggerUtil.DebugLog("GetVersion : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetVersion : Version : {0}", Version);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("GetVersion : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint IsAutoUnlockEnabled(string DriveLetter, ref bool IsAutoUnlockEnabled, ref string VolumeKeyProtectorID)
        {
            return this.IsAutoUnlockEnabled(GetManagementObjectFromDriveLetter(DriveLetter), ref IsAutoUnlockEnabled, ref VolumeKeyProtectorID);
        }
        /// <summary>
        /// Returns the auto-unlock flag and the protector ID behind it. Callers use
        /// this.IsAutoUnlockEnabled because local variables and parameters share the method's name.
        /// </summary>
        public uint IsAutoUnlockEnabled(ManagementObject managementObject, ref bool IsAutoUnlockEnabled, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("IsAutoUnlockEnabled : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("IsAutoUnlockEnabled", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                IsAutoUnlockEnabled = Convert.ToBoolean(outParams["IsAutoUnlockEnabled"]);
                VolumeKeyProtectorID = Convert.ToString(outParams["VolumeKeyProtectorID"]);
                AgentUtil.LoggerUtil.DebugLog("GetLockStatus : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("GetLockStatus : IsAutoUnlockEnabled  : {0}", IsAutoUnlockEnabled);
                AgentUtil.LoggerUtil.DebugLog("GetLockStatus : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("IsAutoUnlockEnabled : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint IsKeyProtectorAvailable(string DriveLetter, ref uint KeyProtectorType, ref bool IsKeyProtectorAvailable)
        {
            return this.IsKeyProtectorAvailable(GetManagementObjectFromDriveLetter(DriveLetter), ref KeyProtectorType, ref IsKeyProtectorAvailable);
        }
        /// <summary>
        /// Writes IsKeyProtectorAvailable only when the output has that property, so callers must
        /// preset the flag, as AvailableKeyProtector does.
        /// </summary>
        public uint IsKeyProtectorAvailable(ManagementObject managementObject, ref uint KeyProtectorType, ref bool IsKeyProtectorAvailable)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("IsKeyProtectorAvailable : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("IsKeyProtectorAvailable");
                inParams["KeyProtectorType"] = KeyProtectorType;
                AgentUtil.LoggerUtil.DebugLog("IsKeyProtectorAvailable : KeyProtectorType : {0}", KeyProtectorType);
                ManagementBaseObject outParams = managementObject.InvokeMethod("IsKeyProtectorAvailable", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                PropertyDataCollection propertyDataCollection = outParams.Properties;
                foreach (PropertyData propertyData in propertyDataCollection)
                {
                    if (String.Compare(propertyData.Name, "IsKeyProtectorAvailable", true) == 0)
                    {
                        IsKeyProtectorAvailable = Convert.ToBoolean(outParams["IsKeyProtectorAvailable"]);
                    }
                }
                AgentUtil.LoggerUtil.DebugLog("IsKeyProtectorAvailable : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("IsKeyProtectorAvailable : IsKeyProtectorAvailable : {0}", IsKeyProtectorAvailable);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("IsKeyProtectorAvailable : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint IsNumericalPasswordValid(string DriveLetter, ref string NumericalPassword, ref bool IsNumericalPasswordValid)
        {
            return this.IsNumericalPasswordValid(GetManagementObjectFromDriveLetter(DriveLetter), ref NumericalPassword, ref IsNumericalPasswordValid);
        }
        /// <summary>
        /// Asks WMI whether a recovery password is valid, without logging the password.
        /// ProtectKeyWithNumericalPassword calls it before sending a password.
        /// </summary>
        public uint IsNumericalPasswordValid(ManagementObject managementObject, ref string NumericalPassword, ref bool IsNumericalPasswordValid)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("IsNumericalPasswordValid : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("IsNumericalPasswordValid");
                inParams["NumericalPassword"] = NumericalPassword;
                ManagementBaseObject outParams = managementObject.InvokeMethod("IsNumericalPasswordValid", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                IsNumericalPasswordValid = Convert.ToBoolean(outParams["IsNumericalPasswordValid"]);
                AgentUtil.LoggerUtil.DebugLog("IsNumericalPasswordValid : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("IsNumericalPasswordValid : IsNumericalPasswordValid : {0}", IsNumericalPasswordValid);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("IsNumericalPasswordValid : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint Lock(string DriveLetter, ref bool ForceDismount)
        {
            return Lock(GetManagementObjectFromDriveLetter(DriveLetter), ref ForceDismount);
        }
        /// <summary>
        /// ForceDismount is always sent, so false is passed explicitly rather than left unset.
        /// </summary>
        public uint Lock(ManagementObject managementObject, ref bool ForceDismount)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("Lock : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("Lock");
                inParams["ForceDismount"] = ForceDismount;
                AgentUtil.LoggerUtil.DebugLog("Lock : ForceDismount : {0}", ForceDismount);
                ManagementBaseObject outParams = managementObject.InvokeMethod("Lock", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("Lock : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("Lock : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint PauseConversion(string DriveLetter)
        {
            return PauseConversion(GetManagementObjectFromDriveLetter(DriveLetter));
        }
        /// <summary>
        /// Takes no inputs; ResumeConversion is its counterpart, and neither refreshes DriveStatus.
        /// </summary>
        public uint PauseConversion(ManagementObject managementObject)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("PauseConversion : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("PauseConversion", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("PauseConversion : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("PauseConversion : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ProtectKeyWithExternalKey(string DriveLetter, ref string FriendlyName, ref byte[] ExternalKey, ref string VolumeKeyProtectorID)
        {
            return ProtectKeyWithExternalKey(GetManagementObjectFromDriveLetter(DriveLetter), ref FriendlyName, ref ExternalKey, ref VolumeKeyProtectorID);
        }
        public uint ProtectKeyWithExternalKey(ManagementObject managementObject, ref string FriendlyName, ref byte[] ExternalKey, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithExternalKey : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("ProtectKeyWithExternalKey");
                if (!string.IsNullOrEmpty(FriendlyName))
                {
                    inParams["FriendlyName"] = FriendlyName;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithExternalKey : FriendlyName : {0}", FriendlyName);
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithExternalKey : FriendlyName is Empty.");
                }
                // Only a key of exactly 256 or 32 bytes is sent. Any other length leaves
                // ExternalKey unset and the call goes ahead without it, while a null array throws
                // into the catch.
                if (ExternalKey.Length == 0x100 || ExternalKey.Length == 0x20)
                {
                    inParams["ExternalKey"] = ByteArrayToObject(ExternalKey);
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithExternalKey : ExternalKey : {0}", AgentUtil.GlobalVariables.PrintSensitiveData(Encoding.UTF8.GetString(ExternalKey)));
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithExternalKey : ExternalKey does not match the criteria.");
                }
                ManagementBaseObject outParams = managementObject.InvokeMethod("ProtectKeyWithExternalKey", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                VolumeKeyProtectorID = Convert.ToString(outParams["VolumeKeyProtectorID"]);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithExternalKey : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithExternalKey : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithExternalKey : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ProtectKeyWithNumericalPassword(string DriveLetter, ref string FriendlyName, ref string NumericalPassword, ref string VolumeKeyProtectorID)
        {
            return ProtectKeyWithNumericalPassword(GetManagementObjectFromDriveLetter(DriveLetter), ref FriendlyName, ref NumericalPassword, ref VolumeKeyProtectorID);
        }
        public uint ProtectKeyWithNumericalPassword(ManagementObject managementObject, ref string FriendlyName, ref string NumericalPassword, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithNumericalPassword : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("ProtectKeyWithNumericalPassword");
                if (!string.IsNullOrEmpty(FriendlyName))
                {
                    inParams["FriendlyName"] = FriendlyName;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithNumericalPassword : FriendlyName : {0}", FriendlyName);
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithNumericalPassword : FriendlyName is Empty.");
                }

                // A supplied password is first checked with IsNumericalPasswordValid. An invalid
                // or empty one is left out, so the call goes ahead without a NumericalPassword
                // input.
                if (!string.IsNullOrEmpty(NumericalPassword))
                {
                    bool IsNumericalPasswordValid = false;
                    this.IsNumericalPasswordValid(managementObject, ref NumericalPassword, ref IsNumericalPasswordValid);
                    if (IsNumericalPasswordValid)
                    {
                        inParams["NumericalPassword"] = NumericalPassword;
                    }
                    else
                    {
                        AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithNumericalPassword : NumericalPassword is not an valid one.");
                    }
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithNumericalPassword : NumericalPassword is Empty.");
                }
                ManagementBaseObject outParams = managementObject.InvokeMethod("ProtectKeyWithNumericalPassword", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                VolumeKeyProtectorID = Convert.ToString(outParams["VolumeKeyProtectorID"]);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithNumericalPassword : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithNumericalPassword : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithNumericalPassword : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ProtectKeyWithPassphrase(string DriveLetter, ref string FriendlyName, ref string Passphrase, ref string VolumeKeyProtectorID)
        {
            return ProtectKeyWithPassphrase(GetManagementObjectFromDriveLetter(DriveLetter), ref FriendlyName, ref Passphrase, ref VolumeKeyProtectorID);
        }
        public uint ProtectKeyWithPassphrase(ManagementObject managementObject, ref string FriendlyName, ref string Passphrase, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithPassphrase : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("ProtectKeyWithPassphrase");
                if (!string.IsNullOrEmpty(FriendlyName))
                {
                    inParams["FriendlyName"] = FriendlyName;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithPassphrase : FriendlyName : {0}", FriendlyName);
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithPassphrase : FriendlyName is Empty.");
                }
                if (!string.IsNullOrEmpty(Passphrase))
                {
                    inParams["Passphrase"] = Passphrase;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithPassphrase : Passphrase : {0}", AgentUtil.GlobalVariables.PrintSensitiveData(Passphrase));
                }
                else
                {
                    // A null or empty passphrase is sent as an empty string rather than left
                    // unset, so the WMI call still runs with an empty value.
                    inParams["Passphrase"] = "";
                    AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithPassphrase : Passphrase is Empty.");
                }
                ManagementBaseObject outParams = managementObject.InvokeMethod("ProtectKeyWithPassphrase", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                VolumeKeyProtectorID = Convert.ToString(outParams["VolumeKeyProtectorID"]);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithPassphrase : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithPassphrase : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithPassphrase : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ProtectKeyWithTPM(string DriveLetter, ref string FriendlyName, ref byte[] PlatformValidationProfile, ref string VolumeKeyProtectorID)
        {
            return ProtectKeyWithTPM(GetManagementObjectFromDriveLetter(DriveLetter), ref FriendlyName, ref PlatformValidationProfile, ref VolumeKeyProtectorID);
        }
        public uint ProtectKeyWithTPM(ManagementObject managementObject, ref string FriendlyName, ref byte[] PlatformValidationProfile, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithTPM : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("ProtectKeyWithTPM");
                if (!string.IsNullOrEmpty(FriendlyName))
                {
                    inParams["FriendlyName"] = FriendlyName;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPM : FriendlyName : {0}", FriendlyName);
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithTPM : FriendlyName is Empty.");
                }
                // The profile is sent only when it is non-empty. An empty array leaves it unset,
                // and a null array throws into the catch.
                if (PlatformValidationProfile.Length > 0)
                {
                    inParams["PlatformValidationProfile"] = PlatformValidationProfile;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPM : PlatformValidationProfile : {0}", Encoding.UTF8.GetString(PlatformValidationProfile));
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithTPM : PlatformValidationProfile does not match the criteria.");
                }
                ManagementBaseObject outParams = managementObject.InvokeMethod("ProtectKeyWithTPM", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                VolumeKeyProtectorID = Convert.ToString(outParams["VolumeKeyProtectorID"]);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPM : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPM : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithTPM : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ProtectKeyWithTPMAndPIN(string DriveLetter, ref string FriendlyName, ref byte[] PlatformValidationProfile, ref string PIN, ref string VolumeKeyProtectorID)
        {
            return ProtectKeyWithTPMAndPIN(GetManagementObjectFromDriveLetter(DriveLetter), ref FriendlyName, ref PlatformValidationProfile, ref PIN, ref VolumeKeyProtectorID);
        }
        /// <summary>
        /// Applies ProtectKeyWithTPM's profile rule and, for the PIN, the same empty-string rule
        /// ProtectKeyWithPassphrase uses for its passphrase.
        /// </summary>
        public uint ProtectKeyWithTPMAndPIN(ManagementObject managementObject, ref string FriendlyName, ref byte[] PlatformValidationProfile, ref string PIN, ref string VolumeKeyProtectorID)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithTPMAndPIN : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("ProtectKeyWithTPMAndPIN");
                if (!string.IsNullOrEmpty(FriendlyName))
                {
                    inParams["FriendlyName"] = FriendlyName;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPMAndPIN : FriendlyName : {0}", FriendlyName);
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithTPMAndPIN : FriendlyName is Empty.");
                }
                if (PlatformValidationProfile.Length > 0)
                {
                    inParams["PlatformValidationProfile"] = PlatformValidationProfile;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPMAndPIN : PlatformValidationProfile : {0}", Encoding.UTF8.GetString(PlatformValidationProfile));
                }
                else
                {
                    AgentUtil.LoggerUtil.InfoLog("ProtectKeyWithTPMAndPIN : PlatformValidationProfile does not match the criteria.");
                }
                if (!string.IsNullOrEmpty(PIN))
                {
                    inParams["PIN"] = PIN;
                    AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPMAndPIN : PIN : {0}", AgentUtil.GlobalVariables.PrintSensitiveData(PIN));
                }
                else
                {
                    inParams["PIN"] = "";
                    AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithTPMAndPIN : PIN is Empty.");
                }
                ManagementBaseObject outParams = managementObject.InvokeMethod("ProtectKeyWithTPMAndPIN", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                VolumeKeyProtectorID = Convert.ToString(outParams["VolumeKeyProtectorID"]);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPMAndPIN : ReturnValue : {0}", ReturnValue);
                AgentUtil.LoggerUtil.DebugLog("ProtectKeyWithTPMAndPIN : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ProtectKeyWithTPMAndPIN : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint ResumeConversion(string DriveLetter)
        {
            return ResumeConversion(GetManagementObjectFromDriveLetter(DriveLetter));
        }
        /// <summary>
        /// Takes no inputs; it is the counterpart of PauseConversion and reports only the return
        /// code.
        /// </summary>
        public uint ResumeConversion(ManagementObject managementObject)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("ResumeConversion : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = null;
                ManagementBaseObject outParams = managementObject.InvokeMethod("ResumeConversion", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("ResumeConversion : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("ResumeConversion : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint SaveExternalKeyToFile(string DriveLetter, ref string VolumeKeyProtectorID, ref string Path)
        {
            return SaveExternalKeyToFile(GetManagementObjectFromDriveLetter(DriveLetter), ref VolumeKeyProtectorID, ref Path);
        }
        /// <summary>
        /// Path is passed as given. LoadExternalKeyProtectors passes a folder here and afterwards
        /// expects a file named after the protector ID inside it.
        /// </summary>
        public uint SaveExternalKeyToFile(ManagementObject managementObject, ref string VolumeKeyProtectorID, ref string Path)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("SaveExternalKeyToFile : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("SaveExternalKeyToFile");
                inParams["VolumeKeyProtectorID"] = VolumeKeyProtectorID;
                inParams["Path"] = Path;
                AgentUtil.LoggerUtil.DebugLog("SaveExternalKeyToFile : VolumeKeyProtectorID : {0}", VolumeKeyProtectorID);
                AgentUtil.LoggerUtil.DebugLog("SaveExternalKeyToFile : Path : {0}", Path);
                ManagementBaseObject outParams = managementObject.InvokeMethod("SaveExternalKeyToFile", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("SaveExternalKeyToFile : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("SaveExternalKeyToFile : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint UnlockWithExternalKey(string DriveLetter, ref byte[] ExternalKey)
        {
            return UnlockWithExternalKey(GetManagementObjectFromDriveLetter(DriveLetter), ref ExternalKey);
        }
        /// <summary>
        /// Sends the key bytes unchanged; unlike ProtectKeyWithExternalKey, no length check is
        /// made.
        /// </summary>
        public uint UnlockWithExternalKey(ManagementObject managementObject, ref byte[] ExternalKey)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("UnlockWithExternalKey : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("UnlockWithExternalKey");
                inParams["ExternalKey"] = ExternalKey;
                AgentUtil.LoggerUtil.DebugLog("UnlockWithExternalKey : ExternalKey : {0}", ExternalKey);
                ManagementBaseObject outParams = managementObject.InvokeMethod("UnlockWithExternalKey", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("UnlockWithExternalKey : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("UnlockWithExternalKey : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint UnlockWithPassphrase(string DriveLetter, ref string Passphrase)
        {
            return UnlockWithPassphrase(GetManagementObjectFromDriveLetter(DriveLetter), ref Passphrase);
        }
        /// <summary>
        /// Sends the passphrase as given, even when empty, and logs it only through
        /// PrintSensitiveData.
        /// </summary>
        public uint UnlockWithPassphrase(ManagementObject managementObject, ref string Passphrase)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("UnlockWithPassphrase : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("UnlockWithPassphrase");
                inParams["Passphrase"] = Passphrase;
                AgentUtil.LoggerUtil.DebugLog("UnlockWithPassphrase : Passphrase : {0}", AgentUtil.GlobalVariables.PrintSensitiveData(Passphrase));
                ManagementBaseObject outParams = managementObject.InvokeMethod("UnlockWithPassphrase", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("UnlockWithPassphrase : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("UnlockWithPassphrase : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }

        public uint UnlockWithNumericalPassword(string DriveLetter, ref string NumericalPassword)
        {
            return UnlockWithNumericalPassword(GetManagementObjectFromDriveLetter(DriveLetter), ref NumericalPassword);
        }
        /// <summary>
        /// Unlike ProtectKeyWithNumericalPassword, this does not check the password with
        /// IsNumericalPasswordValid first, and it never logs it.
        /// </summary>
        public uint UnlockWithNumericalPassword(ManagementObject managementObject, ref string NumericalPassword)
        {
            uint ReturnValue = 1;
            try
            {
                if (managementObject == null)
                {
                    AgentUtil.LoggerUtil.ErrorLog("UnlockWithNumericalPassword : Management Object is Null.");
                    return ReturnValue;
                }
                ManagementBaseObject inParams = managementObject.GetMethodParameters("UnlockWithNumericalPassword");
                inParams["NumericalPassword"] = NumericalPassword;
                ManagementBaseObject outParams = managementObject.InvokeMethod("UnlockWithNumericalPassword", inParams, null);
                ReturnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                AgentUtil.LoggerUtil.DebugLog("UnlockWithNumericalPassword : ReturnValue : {0}", ReturnValue);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog("UnlockWithNumericalPassword : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return ReturnValue;
        }
    }
}
