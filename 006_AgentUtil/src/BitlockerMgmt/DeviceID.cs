namespace BitlockerMgmt
{
    /// <summary>
    /// A volume's full WMI DeviceID and its "{GUID}" part (BitlockerHandler.GetOnlyDeviceID).
    /// </summary>
    class DeviceID
    {
        public string deviceID;
        public string deviceIDOnly;
    }
}
