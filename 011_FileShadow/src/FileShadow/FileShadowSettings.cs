using System.Collections.Generic;
using Newtonsoft.Json;

namespace FileShadow
{
    /// <summary>
    /// Per-whitelist shadow-copy rules, which ProcessFileShadowSettings applies to the trusted
    /// devices of WhiteListID, and only while EnableFileShadow is set.
    /// </summary>
    public class FileShadowSettings
    {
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
        /// List of UUIDs of Credentials.
        /// </summary>
        [JsonProperty("CR_UUID")]
        public List<string> CredentialUUIDs = new List<string>();
        /// <summary>
        /// List of Credential IDs.
        /// </summary>
        [JsonProperty("CR_ID")]
        public List<int> CredentialIds = new List<int>();
        /// <summary>
        /// Extension to exclude shadowing
        /// </summary>
        [JsonProperty("EXT_EXC")]
        public List<string> FileExtensionsExclude = new List<string>();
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
        /// Remote shadow paths where shadow data gets copied.
        /// </summary>
        [JsonProperty("RSP")]
        public List<string> RemoteShadowPaths = new List<string>();
        /// <summary>
        /// Unique ID which maps to White List.
        /// </summary>
        [JsonProperty("WHITELIST_ID")]
        public int WhiteListID;
    }
}
