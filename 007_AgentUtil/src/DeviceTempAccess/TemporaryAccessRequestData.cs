/*
 * Carries the details of a temporary device access request: the device's instance path and parent
 * path, its vendor, product and serial identifiers, the requesting user, domain and reason, the
 * duration and expiry, and the platform. Properties marked JsonProperty are serialized by
 * Newtonsoft.Json under the given names, and the rest keep their C# names.
 */
using AgentUtil;
using Newtonsoft.Json;

namespace DeviceTempAccess
{
    public class TemporaryAccessRequestData
    {
        [JsonProperty("DIP")]
        public string device_instance_path { get; set; }

        public string domain { get; set; }

        public int duration_time { get; set; }

        public int duration_type { get; set; }

        public long expiry_time { set; get; }

        [JsonProperty("OS_PLATFORM")]
        public int os_platform { get; set; }

        [JsonProperty("PARENTID")]
        public string parent_device_instance_path { get; set; }

        [JsonProperty("PRODID")]
        public string product_id { set; get; }

        public string reason { get; set; }

        public string resource_id { get; set; }

        [JsonProperty("SERIALNO")]
        public string serial_number { set; get; }

        public int supported_device_id { get; set; }

        public string user { set; get; }

        [JsonProperty("VENDORID")]
        public string vendor_id { set; get; }
    }
}
