using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using AgentUtil;

namespace FileShadow
{
    /// <summary>
    /// Generic device policy loaded from policy.json. TrustedDevices is marked JsonIgnore, so it is
    /// never read from or written to the file and is rebuilt by the Process methods from the TD_FAS
    /// and TD_FSS whitelists.
    /// </summary>
    public class Policy
    {
        /// <summary>
        /// Allowed Bus Types
        /// </summary>
        [JsonProperty("ALLOWED_BUS")]
        public Dictionary<long, List<long>> AllowedBustypes = new Dictionary<long, List<long>>();
        /// <summary>
        /// Audit Type. Basic or Extended.
        /// </summary>
        [JsonProperty("AUDIT_TYPE")]
        public int AuditType;
        /// <summary>
        /// List of Credential's IDs .
        /// </summary>
        [JsonProperty("CR_ID")]
        public List<int> CredentialIds = new List<int>();
        /// <summary>
        /// List of UUIDs of Credentials.
        /// </summary>
        [JsonProperty("CR_UUID")]
        public List<string> CredentialUUIDs = new List<string>();
        /// <summary>
        /// Block Copy File from USB Operation
        /// </summary>
        [JsonProperty("BLOCK_COPY_FILE_FROM_USB_OPERATION")]
        public bool BlockCopyFile;
        /// <summary>
        /// Block Create file Operation.
        /// </summary>
        [JsonProperty("BLOCK_CREATE_FILE_OPERATION")]
        public bool BlockCreateFile;
        /// <summary>
        /// Block Create File if the file size is greater than the limit.
        /// </summary>
        [JsonProperty("BLOCK_CREATE_FILE_SIZE")]
        public long BlockCreateFileSize; //In MB.
        /// <summary>
        /// Block Delete file Operation.
        /// </summary>
        [JsonProperty("BLOCK_DELETE_FILE_OPERATION")]
        public bool BlockDeleteFile;
        /// <summary>
        /// Block Modify File Operation.
        /// </summary>
        [JsonProperty("BLOCK_MODIFY_FILE_OPERATION")]
        public bool BlockModifyFile;
        /// <summary>
        /// Block read file operation.
        /// </summary>
        [JsonProperty("BLOCK_READ_FILE_OPERATION")]
        public bool BlockReadFile;
        /// <summary>
        /// Block Rename File Operation
        /// </summary>
        [JsonProperty("BLOCK_RENAME_FILE_OPERATION")]
        public bool BlockRenameFile;
        /// <summary>
        /// Data Collection Interval
        /// </summary>
        [JsonProperty("DATA_COLLECTION_INTERVAL")]
        public long DataCollectionInterval = 24 * 3600;
        /// <summary>
        /// Disable autorun on disabled devices 
        /// </summary>
        [JsonProperty("DISABLE_AUTORUN")]
        public long DisableAutorun;
        /// <summary>
        /// Disabled devices in write policy
        /// </summary>
        [JsonProperty("DISABLED_DEVICES")]
        public long DisabledDevices;
        /// <summary>
        /// Enabled devices in write policy
        /// </summary>
        [JsonProperty("ENABLED_DEVICES")]
        public long EnabledDevices;
        /// <summary>
        /// Files Extensions supported.
        /// This list contains all the file types which will be monitored for various actions. Eg: .doc, .docx, .exe etc.
        /// </summary>
        [JsonProperty("EXT_SUPPORTED")]
        public List<string> ExtensionSupported = new List<string>();
        /// <summary>
        /// Extension to exclude shadowing
        /// </summary>
        [JsonProperty("EXT_EXC")]
        public List<string> FileExtensionsExclude = new List<string>();
        /// <summary>
        /// Flag to enabled \ disable File Shadow.
        /// </summary>
        [JsonProperty("EN_FS")]
        public bool EnableFileShadow;
        /// <summary>
        /// Maximum file size allowed in MBs.
        /// </summary>
        [JsonProperty("MAX_FS_SIZE")]
        public long FileSizeLimit;
        /// <summary>
        /// If enabled, only files of above listed extensions will be monitored otherwise file type filtering is disabled.
        /// </summary>
        [JsonProperty("FILE_TYPE_FILTERING_ENABLED")]
        public bool IsFileTypeFilteringEnabled;
        /// <summary>
        /// If enabled, hidden files are copied as part of shadowing.
        /// </summary>
        [JsonProperty("INC_HID_FILES")]
        public bool IncludeHiddenFiles = true;
        /// <summary>
        /// If enabled, sub in directories are also shadowed across.
        /// </summary>
        [JsonProperty("INC_SUB_DIR")]
        public bool IncludeSubdirectories = true;
        /// <summary>
        /// If set to enabled, then the device info reports will be generated in directory specified.
        /// </summary>
        [JsonProperty("IS_REPORT_ENABLED")]
        public bool IsReportEnabled = true;
        /// <summary>
        /// Unchanged devices in write policy
        /// </summary>
        [JsonProperty("NO_CHANGE_DEVICES")]
        public long NoChangeDevices;
        /// <summary>
        /// List of Policy IDs.
        /// </summary>
        [JsonProperty("POLICY_ID")]
        public List<long> PolicyIDs = new List<long>();
        /// <summary>
        /// Readonly devices in write policy
        /// </summary>
        [JsonProperty("READONLY_DEVICES")]
        public long ReadonlyDevices;
        /// <summary>
        /// Remote shadow paths where shadow data gets copied.
        /// </summary>
        [JsonProperty("RSP")]
        public List<string> RemoteShadowPaths = new List<string>();
        /// <summary>
        /// List of Trusted Devices
        /// </summary>
        [JsonIgnore]
        public List<TrustedDevice> TrustedDevices = new List<TrustedDevice>();
        /// <summary>
        /// Trusted Device File Access Settings.
        /// </summary>
        [JsonProperty("TD_FAS")]
        public List<FileAccessSettings> TrustedDevicesFileAccessSettings = new List<FileAccessSettings>();
        /// <summary>
        /// Trusted Device File Shadow Settings.
        /// </summary>
        [JsonProperty("TD_FSS")]
        public List<FileShadowSettings> TrustedDevicesFileShadowSettings = new List<FileShadowSettings>();
        /// <summary>
        /// List of White List IDs.
        /// </summary>
        [JsonProperty("WHITELIST_ID")]
        public List<long> WhiteListIDs = new List<long>();

        /// <summary>
        /// Loads File access settings where the fileData info matches the settings.
        /// </summary>
        /// <param name="fileData">File Data</param>
        /// <returns>File Access Settings</returns>
        public PolicySettings LoadPolicySettings(FileData fileData)
        {
            // Devices are checked in list order and the first match wins, so the order in which
            // Process calls added devices decides which settings apply.
            bool match = false;
            PolicySettings pS = new PolicySettings();
            LoggerUtil.DebugLog("@@@ Inside LoadPolicySettings @@@");
            try
            {
                foreach (TrustedDevice tD in this.TrustedDevices)
                {
                    IndividualWhiteListDeviceID iWL = tD.IndividualWhiteListDeviceID;
                    // Unlike Compare, empty fields are compared here too. If both the whitelist
                    // entry and the file data have empty vendor, product and serial, the device
                    // matches.
                    bool vEquals = string.Compare(iWL.VendorId, fileData.VendorId, true) == 0;
                    bool pEquals = string.Compare(iWL.ProductId, fileData.ProductId, true) == 0;
                    bool sEquals = string.Compare(iWL.SerialNumber, fileData.SerialNumber, true) == 0;
                    // A null on both sides also counts as equal, because string.Compare treats two
                    // nulls as equal.
                    bool dEquals = string.Compare(iWL.DeviceInstanceID, fileData.DeviceInstancePath, true) == 0;
                    if (vEquals && pEquals && sEquals)
                    {
                        pS = tD.PolicySettings;
                        match = true;
                        break;
                    }
                    else if (dEquals)
                    {
                        pS = tD.PolicySettings;
                        match = true;
                        break;
                    }
                }
                if (match)
                {
                    LoggerUtil.InfoLog("LoadPolicySettings : TD FSS Loaded : V : {0} : P : {1} : S : {2}.", fileData.VendorId, fileData.ProductId, fileData.SerialNumber);
                }
                else
                {
                    // With no trusted-device match, the policy-wide settings are merged into a
                    // fresh PolicySettings.
                    pS.MergePolicy(this);
                    LoggerUtil.InfoLog("LoadPolicySettings : FSS Loaded : V : {0} : P : {1} : S : {2}.", fileData.VendorId, fileData.ProductId, fileData.SerialNumber);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("LoadPolicySettings : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                // On any failure an empty PolicySettings is returned, never a partly filled one.
                pS = new PolicySettings();
            }
            LoggerUtil.DebugLog("@@@ End of LoadPolicySettings @@@");
            return pS;
        }

        /// <summary>
        /// Load Policy information from Generic Policy persistent store.
        /// </summary>
        /// <param name="PolicyDir">Policy directory</param>
        /// <returns>Policy</returns>
        public static Policy LoadJSON(string PolicyDir)
        {
            // p is still null at the .json_tmp check, so whenever .json_tmp exists it replaces the
            // data read from policy.json.
            Policy p = null;
            string data = string.Empty;
            LoggerUtil.DebugLog("@@@ Inside Policy.LoadJSON @@@");
            try
            {
                if (System.IO.File.Exists(PolicyDir + @"policy.json"))
                {
                    data = FileUtil.ConvertFileToString(PolicyDir + @"policy.json");
                    // Only policy.json is decrypted. The .json_tmp branch passes the raw file text
                    // straight to the JSON parser.
                    data = ClientAuthHandlerUtil.Aes256Decrypt(data);
                }
                if (p == null && System.IO.File.Exists(PolicyDir + @"policy.json_tmp"))
                {
                    data = FileUtil.ConvertFileToString(PolicyDir + @"policy.json_tmp");
                }
                // Returns null when no file was found or the data came out empty.
                if (!string.IsNullOrEmpty(data))
                {
                    // This logs the full decrypted policy text.
                    LoggerUtil.InfoLog("Policy.LoadJSON : Policy Data : {0}", data);
                    p = JsonConvert.DeserializeObject<Policy>(data);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Policy.LoadJSON : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of Policy.LoadJSON @@@");
            return p;
        }

        /// <summary>
        /// Process File Access Settings JSON. Updates the trusted devices with the FAS policies. 
        /// </summary>
        public void ProcessFileAccessSettings()
        {
            LoggerUtil.DebugLog("@@@ Inside ProcessFileAccessSettings @@@");
            try
            {
                // WhiteListID 0 means the entry is tied to no whitelist, so it is skipped.
                foreach (FileAccessSettings fAS in TrustedDevicesFileAccessSettings)
                {
                    if (fAS.WhiteListID != 0)
                    {
                        Whitelist whitelist = Whitelist.LoadJSON(fAS.WhiteListID);
                        // Only the TRUSTED list of the whitelist is used. A whitelist that cannot
                        // be loaded or has no TRUSTED list is skipped.
                        if (whitelist != null && whitelist.DeviceInstWhiteList.ContainsKey((int)WhiteListType.TRUSTED))
                        {
                            List<IndividualWhiteListDeviceID> iDs = whitelist.DeviceInstWhiteList[(int)WhiteListType.TRUSTED];
                            foreach (IndividualWhiteListDeviceID individualWhiteListDeviceID in iDs)
                            {
                                // Devices are matched with Compare, so an entry with the same
                                // vendor, product and serial, or the same instance ID, updates the
                                // existing device instead of adding a duplicate.
                                if (!this.TrustedDevices.Any(i => IndividualWhiteListDeviceID.Compare(i.IndividualWhiteListDeviceID, individualWhiteListDeviceID)))
                                {
                                    TrustedDevice tD = new TrustedDevice
                                    {
                                        IndividualWhiteListDeviceID = individualWhiteListDeviceID,
                                        PolicySettings = new PolicySettings(fAS)
                                    };
                                    this.TrustedDevices.Add(tD);
                                }
                                else
                                {
                                    // Of the devices that match, the first one in list order is
                                    // the one updated.
                                    TrustedDevice tD = this.TrustedDevices.Where(i => IndividualWhiteListDeviceID.Compare(i.IndividualWhiteListDeviceID, individualWhiteListDeviceID)).First();
                                    // If several FAS entries cover the same device, their settings
                                    // are merged into one instead of the last entry replacing the
                                    // rest.
                                    tD.PolicySettings.MergeFileAccessSettings(fAS);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ProcessFileAccessSettings : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ProcessFileAccessSettings @@@");
        }

        /// <summary>
        /// Process File Shadow Settings JSON. Updates the trusted devices with the FSS policies. 
        /// </summary>
        public void ProcessFileShadowSettings()
        {
            LoggerUtil.DebugLog("@@@ Inside ProcessFileShadowSettings @@@");
            try
            {
                foreach (FileShadowSettings fSS in TrustedDevicesFileShadowSettings)
                {
                    // Shadow entries with shadowing turned off are skipped completely, so they
                    // neither add devices nor change existing ones.
                    if (fSS.WhiteListID != 0 && fSS.EnableFileShadow)
                    {
                        Whitelist whitelist = Whitelist.LoadJSON(fSS.WhiteListID);
                        if (whitelist != null && whitelist.DeviceInstWhiteList.ContainsKey((int)WhiteListType.TRUSTED))
                        {
                            List<IndividualWhiteListDeviceID> iDs = whitelist.DeviceInstWhiteList[(int)WhiteListType.TRUSTED];
                            foreach (IndividualWhiteListDeviceID individualWhiteListDeviceID in iDs)
                            {
                                if (!this.TrustedDevices.Any(i => IndividualWhiteListDeviceID.Compare(i.IndividualWhiteListDeviceID, individualWhiteListDeviceID)))
                                {
                                    TrustedDevice tD = new TrustedDevice
                                    {
                                        IndividualWhiteListDeviceID = individualWhiteListDeviceID,
                                        PolicySettings = new PolicySettings(fSS)
                                    };
                                    // Devices added here start with only shadow settings. Devices
                                    // already added by ProcessFileAccessSettings have these shadow
                                    // settings merged into them.
                                    this.TrustedDevices.Add(tD);
                                }
                                else
                                {
                                    TrustedDevice tD = this.TrustedDevices.Where(i => IndividualWhiteListDeviceID.Compare(i.IndividualWhiteListDeviceID, individualWhiteListDeviceID)).First();
                                    // If an exception stops either loop partway, the devices
                                    // processed before it keep their updates.
                                    tD.PolicySettings.MergeFileShadowSettings(fSS);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ProcessFileShadowSettings : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ProcessFileShadowSettings @@@");
        }
    }
}
