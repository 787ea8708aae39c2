namespace AgentUtil
{
    /// <summary>
    /// Device classes the agent controls; the numbers are the device-type ids the programs send
    /// and show.
    /// </summary>
    enum DeviceClasEnum
    {
        EM_DEVICECLASS_UNKNOWN = 0,
        EM_DEVICECLASS_MOUSE = 1,
        EM_DEVICECLASS_DISKDRIVE = 2,
        EM_DEVICECLASS_CDROM = 4,
        EM_DEVICECLASS_WPD = 8,
        EM_DEVICECLASS_FLPYDISK = 16,
        EM_DEVICECLASS_BLUETOOTH = 32,
        EM_DEVICECLASS_IMAGE = 64,
        EM_DEVICECLASS_PRINTER = 128,
        EM_DEVICECLASS_MODEM = 256,
        EM_DEVICECLASS_APPLE = 512,
        EM_DEVICECLASS_BIOMETRIC = 1024,
        EM_DEVICECLASS_INFRARED = 2048,
        EM_DEVICECLASS_SMARTCARD_READER = 4096,
        EM_DEVICECLASS_TAPEDRIVE = 8192,
        EM_DEVICECLASS_SERIALPORTS_COM = 16384,
        EM_DEVICECLASS_PARALLELPORTS_LPT = 32768,
        EM_DEVICECLASS_WIFI = 65536,
        EM_DEVICECLASS_KEYBOARD = 524288
    }

    enum DevconfigFlagsEnum
    {
        // Any config flags value.
        EM_CONFIGFLAGS_UNKNOWN = -1
    }

    /// <summary>
    /// One device as DeviceHelper lists it; properties, so that the lists bind and sort.
    /// </summary>
    public class BasicDeviceInfo
    {
        public int configFlags { get; set; }
        public int deviceTypeId { get; set; }
        public string deviceClassDescription { get; set; }
        public string deviceClassName { get; set; }
        public string deviceInstancePath { get; set; }
        public string deviceName { get; set; }
        public string deviceTypeStr { get; set; }
        public string parentDeviceInstancePath { get; set; }
        public string ProductId { get; set; }
        public string SerialNumber { get; set; }
        public string Status { get; set; }
        public string VendorId { get; set; }
    }
}
