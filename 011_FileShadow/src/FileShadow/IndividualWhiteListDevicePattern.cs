using Newtonsoft.Json;

namespace FileShadow
{
    /// <summary>
    /// Pattern-based whitelist entry with the same JSON keys as IndividualWhiteListDeviceID, where
    /// "DIP" holds a pattern rather than an exact instance ID.
    /// </summary>
    public class IndividualWhiteListDevicePattern
    {
        /// <summary>
        /// Pattern string. If null, it should be ignored.
        /// </summary>
        [JsonProperty("DIP")]
        public string DevicePattern = string.Empty;
        /// <summary>
        /// Encrypt device criteria
        /// </summary>
        [JsonProperty("ENCRYPT_OPTION")]
        public int EncryptDeviceCriteria;
        /// <summary>
        /// Parent Device's instance path.
        /// </summary>
        [JsonProperty("PARENTID")]
        public string ParentDeviceInstancePath = string.Empty;
        /// <summary>
        /// Product ID
        /// </summary>
        [JsonProperty("PRODID")]
        public string ProductId = string.Empty;
        /// <summary>
        /// Serial Number
        /// </summary>
        [JsonProperty("SERIALNO")]
        public string SerialNumber = string.Empty;
        /// <summary>
        /// Vendor ID
        /// </summary>
        [JsonProperty("VENDORID")]
        public string VendorId = string.Empty;
    }
}
