using Newtonsoft.Json;

namespace FileShadow
{
    /// <summary>
    /// Whitelist entry that is keyed only by device instance ID.
    /// </summary>
    public class IndividualWhiteListDeviceVendorName
    {
        /// <summary>
        /// Device Instance ID.
        /// </summary>
        [JsonProperty("DEVICE_INSTANCE_ID")]
        public string DeviceInstanceID = string.Empty;
        /// <summary>
        /// Encrypt device criteria
        /// </summary>
        [JsonProperty("ENCRYPT_OPTION")]
        public int EncryptDeviceCriteria;
    }
}
