using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using AgentUtil;

namespace FileShadow
{
    /// <summary>
    /// Per-whitelist file operation rules, which ProcessFileAccessSettings applies to every trusted
    /// device in the whitelist named by WhiteListID.
    /// </summary>
    public class FileAccessSettings
    {
        /// <summary>
        /// Block Copy File from USB Operation
        /// </summary>
        [JsonProperty("BLOCK_COPY_FILE_FROM_USB_OPERATION")]
        public bool BlockCopyFileFromUSB;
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
        /// Files Extensions supported.
        /// This list contains all the file types which will be monitored for various actions. Eg: .doc, .docx, .exe etc.
        /// </summary>
        [JsonProperty("EXT_SUPPORTED")]
        public List<string> ExtensionSupported = new List<string>();
        /// <summary>
        /// If enabled, only files of above listed extensions will be monitored otherwise file type filtering is disabled.
        /// </summary>
        [JsonProperty("FILE_TYPE_FILTERING_ENABLED")]
        public bool IsFileTypeFilteringEnabled;
        /// <summary>
        /// Unique ID which maps to White List.
        /// </summary>
        [JsonProperty("WHITELIST_ID")]
        public int WhiteListID;
    }
}
