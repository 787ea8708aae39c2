/*
 * Enumerates Windows devices through the SetupAPI, sorts each one into a device category, and
 * builds BasicDeviceInfo records holding name, enabled status, parent path and vendor, product and
 * serial details. Both public LoadBlockedDeviceInfo overloads open a device information set and
 * copy its entries into the static deviceInfoDatas array. For each device they read the class,
 * description and instance ID, classify it with GetDeviceEnumClass, and fill a record from further
 * property reads. GetParentDeviceInstanceId resolves parents by searching that shared array, so it
 * only gives a useful answer after a load has filled it from the same set. Vendor, product and
 * serial values are parsed from instance-ID text, preferring the parent's ID, and native property
 * buffers from GetDeviceProperty are freed by whichever helper reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;

namespace AgentUtil
{
    /// <summary>
    /// Every member is static, and the one piece of mutable state is the deviceInfoDatas array.
    /// </summary>
    class DeviceHelper
    {
        /// <summary>
        /// Class-name constants are compared, ignoring case, against both the SPDRP_CLASS name and
        /// the SPDRP_DEVICEDESC description of a device, so a match on either string selects the
        /// category.
        /// </summary>
        private static string CLASSNAME_APPLE = "Apple";
        private static string CLASSNAME_BIOMETRIC = "Biometric";
        private static string CLASSNAME_BLUETOOTH = "Bluetooth";
        private static string CLASSNAME_CAMERA = "Camera";
        private static string CLASSNAME_CDROM = "CDROM";
        private static string CLASSNAME_DISKDRIVE = "DiskDrive";
        private static string CLASSNAME_FLPYDISK = "FloppyDisk";
        /// <summary>
        /// Generic USB Hub, USB Printing Support, USB Composite Device and USB Phone are compared
        /// only against the device description, never against the class name.
        /// </summary>
        private static string CLASSNAME_GENERIC_USB_HUB = "Generic USB Hub";
        private static string CLASSNAME_HIDCLASS = "HIDClass";
        private static string CLASSNAME_IMAGE = "Image";
        private static string CLASSNAME_INFRARED = "Infrared";
        private static string CLASSNAME_MODEM = "Modem";
        private static string CLASSNAME_MOUSE = "Mouse";
        private static string CLASSNAME_KEYBOARD = "Keyboard";
        private static string CLASSNAME_NET = "Net";
        private static string CLASSNAME_PORTS = "Ports";
        private static string CLASSNAME_PRINTER = "Printer";
        private static string CLASSNAME_PRINTING_SUPPORT = "USB Printing Support";
        private static string CLASSNAME_SMARTCARD_READER = "SmartCardReader";
        private static string CLASSNAME_TAPEDRIVE = "TapeDrive";
        private static string CLASSNAME_UNKNOWN = "Unknown";
        private static string CLASSNAME_USB = "USB";
        private static string CLASSNAME_USB_COMPOSITE_DEVICE = "USB Composite Device";
        private static string CLASSNAME_USB_PHONE = "USB Phone";
        private static string CLASSNAME_WIRELESS_COM_DEVICES = "Wireless Communication Devices";
        private static string CLASSNAME_WPD = "WPD";
        /// <summary>
        /// Lower-case fragments searched for anywhere in a Net-class device description, ignoring
        /// case; a hit on any one of them marks the adapter as WiFi.
        /// </summary>
        private static string CLASSDESC_WIFI_1 = "wireless";
        private static string CLASSDESC_WIFI_2 = "wlan";
        private static string CLASSDESC_WIFI_3 = "wifi";
        private static string CLASSDESC_WIFI_4 = "wi fi";
        private static string CLASSDESC_WIFI_5 = "wi-fi";
        private static string CLASSDESC_WIFI_6 = "802.11";
        /// <summary>
        /// Driver service names compared with the SPDRP_SERVICE property of Ports-class devices:
        /// serial and usbser mean COM ports, parport means LPT.
        /// </summary>
        private static string SERVICENAME_SERIAL_PORTS = "serial";
        private static string SERVICENAME_USB_SERIAL_PORTS = "usbser";
        private static string SERVICENAME_PARALLEL_PORTS = "parport";
        /// <summary>
        /// USB vendor-ID fragments searched for, ignoring case, as substrings of the device
        /// instance path.
        /// </summary>
        private static string VID_APPLE_DEVICE = "VID_05AC";
        private static string VID_NOKIA_DEVICE = "VID_0421";

        /// <summary>
        /// Size in bytes of the unmanaged buffer that GetDeviceProperty allocates for one registry
        /// property.
        /// </summary>
        private const int BUFFER_SIZE = 260;
        /// <summary>
        /// Win32 error code a SetupAPI call reports when the supplied buffer is too small; callers
        /// test Marshal.GetLastWin32Error against it to decide on a second call.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Anything Convert.ToInt64 rejects in base 16 comes back as 0, so callers treat 0 as "no
        /// usable hex id": "0781" gives 1921, while "Generic" gives 0, and a literal "0000" also
        /// gives 0.
        /// </summary>
        private static long ConvertHexStringToLong(string hexNumber)
        {
            long result = 0;

            try
            {
                result = Convert.ToInt64(hexNumber, 16);
            }
            catch
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// The branches are tested top to bottom, and the first one whose constant matches either
        /// className or classDescription wins, so order matters: a device with class "Mouse" and
        /// description "Keyboard" becomes MOUSE. Several branches add a second test on the instance
        /// path or driver service and stay UNKNOWN when it fails. Any exception is logged and the
        /// value held at that point is returned.
        /// </summary>
        private static int GetDeviceEnumClass(string className, string classDescription, string deviceInstancePath, DeviceInfoData deviceInfoData)
        {
            DeviceClasEnum result = DeviceClasEnum.EM_DEVICECLASS_UNKNOWN;

            try
            {
                if (String.Equals(className, DeviceHelper.CLASSNAME_MOUSE, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_MOUSE, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_MOUSE;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_KEYBOARD, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_KEYBOARD, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_KEYBOARD;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_DISKDRIVE, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_DISKDRIVE, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_DISKDRIVE;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_CDROM, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_CDROM, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_CDROM;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_WPD, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_WPD, StringComparison.OrdinalIgnoreCase))
                {
                    // Found Apple Devices
                    if (deviceInstancePath.IndexOf(VID_APPLE_DEVICE, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        result = DeviceClasEnum.EM_DEVICECLASS_APPLE;
                    }
                    else
                    {
                        result = DeviceClasEnum.EM_DEVICECLASS_WPD;
                    }
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_FLPYDISK, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_FLPYDISK, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_FLPYDISK;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_BLUETOOTH, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_BLUETOOTH, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_BLUETOOTH;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_IMAGE, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_IMAGE, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(className, DeviceHelper.CLASSNAME_CAMERA, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_CAMERA, StringComparison.OrdinalIgnoreCase))
                {
                    // Image and Camera names, in either the class or the description, both fold
                    // into the single IMAGE category.
                    result = DeviceClasEnum.EM_DEVICECLASS_IMAGE;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_PRINTER, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_PRINTER, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_PRINTER;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_MODEM, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_MODEM, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_MODEM;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_BIOMETRIC, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_BIOMETRIC, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_BIOMETRIC;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_INFRARED, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_INFRARED, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_INFRARED;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_SMARTCARD_READER, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_SMARTCARD_READER, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_SMARTCARD_READER;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_TAPEDRIVE, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_TAPEDRIVE, StringComparison.OrdinalIgnoreCase))
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_TAPEDRIVE;
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_PORTS, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_PORTS, StringComparison.OrdinalIgnoreCase))
                {
                    // Telling COM from LPT needs the driver service name, which needs a device
                    // information set, so a fresh set of all present devices is opened on every
                    // call for a Ports device and closed in the finally below.
                    SafeDeviceInfoSetHandle deviceInfoSet = null;
                    try
                    {
                        Guid guid = new Guid();
                        deviceInfoSet = NativeMethods.SetupDiGetClassDevs(ref guid, null, IntPtr.Zero, SetupDiGetClassDevsFlags.Present | SetupDiGetClassDevsFlags.AllClasses);
                        // The device is found again in the new set by comparing instance IDs
                        // ignoring case. deviceInfoData is a by-value parameter, so the found
                        // entry replaces it only inside this call; if nothing matches, the value
                        // passed in is used unchanged.
                        foreach (DeviceInfoData data in GetDeviceInfoData(deviceInfoSet))
                        {
                            if (String.Equals(GetDeviceInstanceId(deviceInfoSet, data), deviceInstancePath, StringComparison.OrdinalIgnoreCase))
                            {
                                deviceInfoData = data;
                                break;
                            }
                        }

                        string driverServiceName = "";

                        // GetDeviceProperty returns IntPtr.Zero when the read fails.
                        // PtrToStringAuto then yields null, the StringBuilder turns that into an
                        // empty string, and freeing a zero pointer does nothing, so a missing
                        // service name leaves the result UNKNOWN.
                        IntPtr ptr = GetDeviceProperty(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_SERVICE);
                        driverServiceName = new StringBuilder(IntPtrToString(ptr)).ToString();
                        Marshal.FreeHGlobal(ptr);

                        // Check whether the device is Serial Ports
                        if (String.Equals(driverServiceName, SERVICENAME_SERIAL_PORTS, StringComparison.OrdinalIgnoreCase) || string.Equals(driverServiceName, SERVICENAME_USB_SERIAL_PORTS, StringComparison.OrdinalIgnoreCase))
                        {
                            result = DeviceClasEnum.EM_DEVICECLASS_SERIALPORTS_COM;
                        }

                        // Check whether the device is Parallel Ports
                        if (String.Equals(driverServiceName, SERVICENAME_PARALLEL_PORTS, StringComparison.OrdinalIgnoreCase))
                        {
                            // The service name can equal at most one of these constants, so at
                            // most one of the two checks sets the result; any other service leaves
                            // UNKNOWN.
                            result = DeviceClasEnum.EM_DEVICECLASS_PARALLELPORTS_LPT;
                        }
                    }
                    finally
                    {
                        // Close is skipped when the handle already reports closed, and Dispose
                        // follows in either case.
                        if (deviceInfoSet != null)
                        {
                            if (!deviceInfoSet.IsClosed)
                            {
                                deviceInfoSet.Close();
                            }
                            deviceInfoSet.Dispose();
                        }
                    }
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_NET, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_NET, StringComparison.OrdinalIgnoreCase))
                {
                    // If Class Description having Wireless/wlan/wifi or wi-fi like information, then
                    // mark is as WiFi Adapter.
                    if (classDescription.IndexOf(DeviceHelper.CLASSDESC_WIFI_1, StringComparison.OrdinalIgnoreCase) != -1 ||
                        classDescription.IndexOf(DeviceHelper.CLASSDESC_WIFI_2, StringComparison.OrdinalIgnoreCase) != -1 ||
                        classDescription.IndexOf(DeviceHelper.CLASSDESC_WIFI_3, StringComparison.OrdinalIgnoreCase) != -1 ||
                        classDescription.IndexOf(DeviceHelper.CLASSDESC_WIFI_4, StringComparison.OrdinalIgnoreCase) != -1 ||
                        classDescription.IndexOf(DeviceHelper.CLASSDESC_WIFI_5, StringComparison.OrdinalIgnoreCase) != -1 ||
                        classDescription.IndexOf(DeviceHelper.CLASSDESC_WIFI_6, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        result = DeviceClasEnum.EM_DEVICECLASS_WIFI;
                    }
                    else
                    {
                        // A Net device whose description has none of the fragments, such as
                        // "Gigabit Ethernet Controller", is left UNKNOWN.
                        result = DeviceClasEnum.EM_DEVICECLASS_UNKNOWN;
                    }
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_USB, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_USB, StringComparison.OrdinalIgnoreCase))
                {
                    // Found Apple Devices
                    if (deviceInstancePath.IndexOf(VID_APPLE_DEVICE, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        // Apple USB nodes whose description is exactly the composite parent or the
                        // generic hub text stay UNKNOWN; every other USB node with the Apple
                        // vendor ID becomes APPLE.
                        if (String.Equals(classDescription, DeviceHelper.CLASSNAME_USB_COMPOSITE_DEVICE, StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(classDescription, DeviceHelper.CLASSNAME_GENERIC_USB_HUB, StringComparison.OrdinalIgnoreCase))
                        {
                            result = DeviceClasEnum.EM_DEVICECLASS_UNKNOWN;
                        }
                        else
                        {
                            result = DeviceClasEnum.EM_DEVICECLASS_APPLE;
                        }
                    }
                    else if (String.Equals(classDescription, DeviceHelper.CLASSNAME_PRINTING_SUPPORT, StringComparison.OrdinalIgnoreCase))
                    {
                        // In USB section, found printer then add printer
                        result = DeviceClasEnum.EM_DEVICECLASS_PRINTER;
                    }
                }
                else if (String.Equals(className, DeviceHelper.CLASSNAME_WIRELESS_COM_DEVICES, StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(classDescription, DeviceHelper.CLASSNAME_USB_PHONE, StringComparison.OrdinalIgnoreCase))
                {
                    // In WIRELESS COMMUNICATION DEVICES section, found nokia device then add device.
                    if (deviceInstancePath.IndexOf(VID_NOKIA_DEVICE, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        result = DeviceClasEnum.EM_DEVICECLASS_WPD;
                    }
                }
                else
                {
                    result = DeviceClasEnum.EM_DEVICECLASS_UNKNOWN;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetDeviceEnumClass : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            // Returned as the int value of the enum, which is the number LoadBlockedDeviceInfo
            // compares with deviceTypeIdToCompare and tests for being positive.
            return (int)result;
        }

        /// <summary>
        /// Walks a SetupAPI device set by index from 0 until SetupDiEnumDeviceInfo returns false,
        /// which happens past the last entry, and returns every entry read. Each struct must have
        /// Size set to its marshalled size before the call, so a new struct with that size is
        /// prepared for each index. An empty set gives an empty array.
        /// </summary>
        private static DeviceInfoData[] GetDeviceInfoData(SafeDeviceInfoSetHandle handle)
        {
            List<DeviceInfoData> devices = new List<DeviceInfoData>();
            DeviceInfoData data = new DeviceInfoData();

            int dataSize = Marshal.SizeOf(data);
            data.Size = dataSize;
            int index = 0;
            while (NativeMethods.SetupDiEnumDeviceInfo(handle, index, ref data))
            {
                devices.Add(data);
                index++;
                data = new DeviceInfoData();
                data.Size = dataSize;
            }
            return devices.ToArray();
        }

        /// <summary>
        /// Uses the two-call pattern: for any real ID the first call, with a one-character buffer,
        /// fails with ERROR_INSUFFICIENT_BUFFER and puts the needed length in ReqSize; the builder
        /// is grown to that length and the call repeated. If the first call fails for another
        /// reason, or an exception is caught, the builder is still empty and an empty string is
        /// returned.
        /// </summary>
        private static string GetDeviceInstanceId(SafeDeviceInfoSetHandle handle, DeviceInfoData deviceInfoData)
        {
            StringBuilder sb = new StringBuilder(1);
            int ReqSize = 0;

            try
            {
                bool bResult = NativeMethods.SetupDiGetDeviceInstanceId(handle.DangerousGetHandle(), ref deviceInfoData, sb, sb.Capacity, out ReqSize);
                if (!bResult && Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                {
                    sb.Capacity = ReqSize;
                    bResult = NativeMethods.SetupDiGetDeviceInstanceId(handle.DangerousGetHandle(), ref deviceInfoData, sb, sb.Capacity, out ReqSize);
                }
            }
            catch (System.Exception ex)
            {
                LoggerUtil.ErrorLog("GetDeviceInstanceId : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads one registry property of a device into a newly allocated unmanaged buffer of
        /// BUFFER_SIZE bytes and hands that buffer to the caller, who must release it with
        /// Marshal.FreeHGlobal. When the read does not succeed, the buffer is freed here and
        /// IntPtr.Zero is returned, so callers either check for zero or rely on FreeHGlobal
        /// ignoring it.
        /// </summary>
        private static IntPtr GetDeviceProperty(SafeDeviceInfoSetHandle handle, DeviceInfoData deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum setupDiGetDeviceRegistryPropertyEnum)
        {
            IntPtr ptrPropertyBuffer = IntPtr.Zero;
            uint dataType = 0;
            int ReqSize = 0;

            try
            {
                ptrPropertyBuffer = Marshal.AllocHGlobal(BUFFER_SIZE);
                bool bResult = NativeMethods.SetupDiGetDeviceRegistryProperty(handle.DangerousGetHandle(), ref deviceInfoData, (int)setupDiGetDeviceRegistryPropertyEnum, out dataType, ptrPropertyBuffer, BUFFER_SIZE, out ReqSize);
                if (!bResult && Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                {
                    bResult = NativeMethods.SetupDiGetDeviceRegistryProperty(handle.DangerousGetHandle(), ref deviceInfoData, (int)setupDiGetDeviceRegistryPropertyEnum, out dataType, ptrPropertyBuffer, BUFFER_SIZE, out ReqSize);
                }

                if (!bResult)
                {
                    Marshal.FreeHGlobal(ptrPropertyBuffer);
                    ptrPropertyBuffer = IntPtr.Zero;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetDeviceProperty : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return ptrPropertyBuffer;
        }

        /// <summary>
        /// Turns a category value from GetDeviceEnumClass into the label stored in
        /// BasicDeviceInfo.deviceTypeStr; any value without a case, including UNKNOWN, gets
        /// "Unknown".
        /// </summary>
        private static string GetDeviceTypeStringFromEnum(int deviceEnum)
        {
            string result = "Unknown";

            try
            {
                switch (deviceEnum)
                {
                    case (int)DeviceClasEnum.EM_DEVICECLASS_MOUSE://1
                        result = "Mouse";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_DISKDRIVE://2
                        result = "Disk Drive (Removable Storage Devices)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_CDROM://4
                        result = "CD-ROM";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_WPD://8
                        result = "Portable Devices (WPD)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_FLPYDISK://16
                        result = "Floppy Disk";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_BLUETOOTH://32
                        result = "Bluetooth";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_IMAGE://64
                        result = "Imaging Devices (Cameras)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_PRINTER://128
                        result = "Printer";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_MODEM://256
                        result = "Modem";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_APPLE://512
                        result = "Apple Devices (WPD)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_BIOMETRIC://1024
                        result = "Biometric";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_INFRARED://2048
                        result = "Infrared";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_SMARTCARD_READER://4096
                        result = "SmartCard Reader";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_TAPEDRIVE://8192
                        result = "TapeDrive";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_SERIALPORTS_COM://16384
                        result = "Serial Ports (COM)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_PARALLELPORTS_LPT://32768
                        result = "Parallel Ports (LPT)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_WIFI://65536
                        result = "Wireless Network Adapters";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_KEYBOARD://524288
                        result = "Keyboard";
                        break;
                    default:
                        result = "Unknown";
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// CM_Get_Parent returns 0 on success and gives the parent's devnode number. The method
        /// then scans the static deviceInfoDatas array for the entry with that DevInst and reads
        /// its instance ID through the handle, so the handle must belong to the set the array came
        /// from. The loop does not stop at a hit, so a later match would overwrite an earlier one.
        /// With no parent, a parent outside the array, or a null array (the foreach throws and the
        /// catch logs it), the result is empty.
        /// </summary>
        private static string GetParentDeviceInstanceId(SafeDeviceInfoSetHandle handle, DeviceInfoData deviceInfoData)
        {
            string parentDeviceInstanceId = string.Empty;

            try
            {
                uint parentDeviceInst = 0;
                uint offspringDeviceInst = (uint)deviceInfoData.DevInst;
                if (NativeMethods.CM_Get_Parent(out parentDeviceInst, offspringDeviceInst, 0) == 0)
                {
                    uint devInst;
                    foreach (DeviceInfoData data in deviceInfoDatas)
                    {
                        devInst = (uint)data.DevInst;
                        if (devInst == parentDeviceInst)
                        {
                            parentDeviceInstanceId = GetDeviceInstanceId(handle, data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetParentDeviceInstanceId : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return parentDeviceInstanceId;
        }

        /// <summary>
        /// The first pass asks StringUtil.getSubString for each key, "DEV_", "PROD_" then "PID_",
        /// with "&amp;" as terminator, in the order the dictionary enumerates them, and stops at
        /// the first result of four or more characters. If none reaches four, pid holds whatever
        /// the last call returned, which may be short or empty.
        /// </summary>
        private static string getProductId(string devInstId)
        {
            string pid = string.Empty;

            try
            {
                Dictionary<string, string> vendorsLookup = new Dictionary<string, string>()
                {
                    { /* USB5550&PID_0121\B03749E2 */ "DEV_", "&" },
                    { /* USB5550&PROD_0451\B03749E2 */ "PROD_", "&" },
                    { /* USB5550&PID_0121\B03749E2 */ "PID_", "&" }
                };

                foreach (KeyValuePair<string, string> vpair in vendorsLookup)
                {
                    pid = StringUtil.getSubString(devInstId, vpair.Key, vpair.Value);
                    if (false == string.IsNullOrEmpty(pid))
                    {
                        if (pid.Length >= 4)
                        {
                            break;
                        }
                    }
                }

                // The fallback runs only when the first pass left pid empty. It finds a key by
                // IndexOf and keeps exactly the four characters after it, so for
                // "USB\VID_0781&PID_5567\1234" it yields "5567". A key at position 0, or one with
                // fewer than four characters after it, is passed over.
                if (string.IsNullOrEmpty(pid))
                {
                    foreach (KeyValuePair<string, string> vpair in vendorsLookup)
                    {
                        int cindex = devInstId.IndexOf(vpair.Key);
                        if (cindex > 0 && cindex + vpair.Key.Length < devInstId.Length)
                        {
                            string str = devInstId.Substring(cindex + vpair.Key.Length);
                            if (false == string.IsNullOrEmpty(str))
                            {
                                if (str.Length >= 4)
                                {
                                    pid = str.Remove(4);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("getVendorId : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return pid;
        }

        /// <summary>
        /// Takes the last backslash-separated segment, splits it on "&amp;", and returns the first
        /// piece of four or more characters. If there is only one segment, or no piece is long
        /// enough, the whole ID is returned. For the example below, the last segment
        /// "36636313227&amp;0" gives "36636313227". A null ID throws inside the try and returns an
        /// empty string.
        /// </summary>
        private static string getSerialNumber(string devInstId)
        {
            string sno = string.Empty;

            try
            {
                // USBSTOR\GENERIC_CF&MS&SM&SD_READER\36636313227&0
                string seperator = "\\";
                string[] strSplitArr = devInstId.Split(seperator.ToCharArray());
                if (strSplitArr.Length > 1)
                {
                    string str = strSplitArr[strSplitArr.Length - 1];
                    string sepSno = "&";
                    string[] subStrSplitArrSno = str.Split(sepSno.ToCharArray());
                    foreach (string sstr in subStrSplitArrSno)
                    {
                        if (false == string.IsNullOrEmpty(sstr))
                        {
                            if (sstr.Length >= 4)
                            {
                                sno = sstr;
                                break;
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(sno))
                {
                    sno = devInstId;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("getSerialNumber : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return sno;
        }

        /// <summary>
        /// Tries "VEN_", "VID_", "CDROM" and "DISK" with their terminators through
        /// StringUtil.getSubString, in the order the dictionary enumerates them, and stops at the
        /// first result of four or more characters. Otherwise the value from the last key tried is
        /// returned, which may be empty or short. Unlike getProductId, there is no second
        /// positional pass.
        /// </summary>
        private static string getVendorId(string devInstId)
        {
            string vid = string.Empty;

            try
            {
                Dictionary<string, string> vendorsLookup = new Dictionary<string, string>()
                {
                    { /* BTHHFENUM\BTHMODEM\8&2a23abae&0&BluetoothDevice */ "VEN_", "&" },
                    { /* BTHHFENUM\BTHMODEM\8&2a23abae&0&BluetoothDevice */ "VID_", "&" },
                    { /* SCSI\\CdRomGENERICMMC\\5&D2E24CC&0&000501 */ "CDROM", "_" },
                    { /* SCSI\\DiskGeneric_Flash_Disk____TED0\\42003A1D3BD&0 */ "DISK", "_" },
                };

                foreach (KeyValuePair<string, string> vpair in vendorsLookup)
                {
                    vid = StringUtil.getSubString(devInstId, vpair.Key, vpair.Value);
                    if (false == string.IsNullOrEmpty(vid))
                    {
                        if (vid.Length >= 4)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("getVendorId : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return vid;
        }

        /// <summary>
        /// Each output defaults to "--". The parent's instance ID is tried first, and all three
        /// values are read again from the device's own ID only when the parent's vendor text does
        /// not parse to nonzero hex. Vendor and product are copied out only when they parse to
        /// nonzero hex, while the serial is kept as getSerialNumber returned it. For instance, if
        /// the parent's vendor text is "0781" (1921) but its product text does not parse, the
        /// parent values are kept and productId stays "--".
        /// </summary>
        private static void getVendorIdProductIdSerialNumber(string parentDevInstId,  string devInstId, out string vendorId, out string productId, out string serialNumber)
        {
            vendorId = "--";
            productId = "--";
            serialNumber = "--";

            try
            {
                // Check VID exists in parent devInst
                string vid = getVendorId(parentDevInstId);
                long hexVal = ConvertHexStringToLong(vid);
                string pid = getProductId(parentDevInstId);
                long pHexVal = ConvertHexStringToLong(pid);
                serialNumber = getSerialNumber(parentDevInstId);

                // Check VID exists in actual devInst
                if (0 == hexVal)
                {
                    vid = getVendorId(devInstId);
                    hexVal = ConvertHexStringToLong(vid);
                    pid = getProductId(devInstId);
                    pHexVal = ConvertHexStringToLong(pid);
                    serialNumber = getSerialNumber(devInstId);
                }

                if (0 != hexVal)
                {
                    vendorId = vid;
                }

                if (0 != pHexVal)
                {
                    productId = pid;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("getVendorIdProductIdSerialNumber : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// PtrToStringAuto reads a null-terminated string in the platform's default character set,
        /// UTF-16 on Windows, and returns null for a zero pointer.
        /// </summary>
        private static string IntPtrToString(IntPtr intPtr)
        {
            return Marshal.PtrToStringAuto(intPtr);
        }

        /// <summary>
        /// The property is copied into a managed string before the finally frees the unmanaged
        /// buffer. A failed read gives null, which callers test with IsNullOrEmpty.
        /// </summary>
        private static string GetDevicePropertyString(SafeDeviceInfoSetHandle handle, DeviceInfoData deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum property)
        {
            IntPtr ptr = GetDeviceProperty(handle, deviceInfoData, property);
            try
            {
                return IntPtrToString(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Reads the first four bytes of the property as an int; a failed read returns 0, so a
        /// device without the property looks the same as one whose value is 0.
        /// </summary>
        private static int GetDevicePropertyInt32(SafeDeviceInfoSetHandle handle, DeviceInfoData deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum property)
        {
            IntPtr ptr = GetDeviceProperty(handle, deviceInfoData, property);
            if (ptr == IntPtr.Zero)
            {
                return 0;
            }
            try
            {
                return Marshal.ReadInt32(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Holds the entries of the device set most recently opened by either LoadBlockedDeviceInfo
        /// overload. GetParentDeviceInstanceId searches it, so it must be filled from the same set
        /// whose handle is passed along with it. Each load overwrites it, and it is not cleared
        /// when that set is closed.
        /// </summary>
        private static DeviceInfoData[] deviceInfoDatas = null;

        /// <summary>
        /// Lists devices of one category, or of every positive category when deviceTypeIdToCompare
        /// is 0, optionally limited to present devices and to one exact ConfigFlags value, where -1
        /// accepts any. The first pass collects instance paths of DISKDRIVE devices that carry a
        /// VID_, VEN_, CDROM or DISK marker; the second classifies every device again, applies the
        /// filters and builds records. Exceptions are logged and the records gathered so far are
        /// returned.
        /// </summary>
        public static List<BasicDeviceInfo> LoadBlockedDeviceInfo(int deviceTypeIdToCompare, int configFlagsToCompare, bool showConnectedDevicesAlone)
        {
            SafeDeviceInfoSetHandle deviceInfoSet = null;
            List<BasicDeviceInfo> deviceInfo = new List<BasicDeviceInfo>();
            try
            {
                // With AllClasses, SetupDiGetClassDevs ignores the empty GUID and returns devices
                // of every setup class; without Present it also includes devices not currently
                // attached.
                Guid guid = new Guid();

                if (showConnectedDevicesAlone)
                {
                    deviceInfoSet = NativeMethods.SetupDiGetClassDevs(ref guid, null, IntPtr.Zero, SetupDiGetClassDevsFlags.Present | SetupDiGetClassDevsFlags.AllClasses);
                }
                else
                {
                    deviceInfoSet = NativeMethods.SetupDiGetClassDevs(ref guid, null, IntPtr.Zero, SetupDiGetClassDevsFlags.AllClasses);
                }

                // Must be set before any GetParentDeviceInstanceId call below, because that method
                // searches this array.
                deviceInfoDatas = GetDeviceInfoData(deviceInfoSet);

                List<string> filterDeviceId = new List<string>();
                foreach (DeviceInfoData deviceInfoData in deviceInfoDatas)
                {
                    string deviceClassName = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CLASS);
                    string deviceClassDesc = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                    string deviceInstancePath = GetDeviceInstanceId(deviceInfoSet, deviceInfoData);
                    int deviceTypeIdFound = GetDeviceEnumClass(deviceClassName, deviceClassDesc, deviceInstancePath, deviceInfoData);
                    // The paths collected here are used by the WPD check in the second pass.
                    if (deviceTypeIdFound == (int)DeviceClasEnum.EM_DEVICECLASS_DISKDRIVE)
                    {
                        if (deviceInstancePath.Contains("VID_") || deviceInstancePath.Contains("VEN_") || deviceInstancePath.Contains("CDROM") || deviceInstancePath.Contains("DISK"))
                        {
                            filterDeviceId.Add(deviceInstancePath);
                        }
                    }
                }

                foreach (DeviceInfoData deviceInfoData in deviceInfoDatas)
                {
                    string deviceClassName = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CLASS);
                    string deviceClassDesc = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                    string deviceInstancePath = GetDeviceInstanceId(deviceInfoSet, deviceInfoData);
                    int deviceTypeIdFound = GetDeviceEnumClass(deviceClassName, deviceClassDesc, deviceInstancePath, deviceInfoData);

                    // Only positive category values pass: any of them when deviceTypeIdToCompare
                    // is 0, otherwise an exact match.
                    if ((deviceTypeIdToCompare == 0 && deviceTypeIdFound > 0) ||
                       (deviceTypeIdToCompare != 0 && deviceTypeIdFound > 0 && deviceTypeIdToCompare == deviceTypeIdFound))
                    {
                        bool skipAdding = false;
                        // The marker test is a case-sensitive Contains on the raw path, and a
                        // device that has none of the four markers is skipped unless it is a smart
                        // card reader.
                        if (deviceInstancePath.Contains("VID_") || deviceInstancePath.Contains("VEN_") || deviceInstancePath.Contains("CDROM") || deviceInstancePath.Contains("DISK"))//device must be getting mounted
                        {
                            skipAdding = false;
                        }
                        else if (deviceTypeIdFound == (int)DeviceClasEnum.EM_DEVICECLASS_SMARTCARD_READER)
                        {
                            skipAdding = false;
                        }
                        else
                        {
                            skipAdding = true;
                        }
                        // A portable-device path is upper-cased and has "#" replaced by "\" so
                        // that it can contain a disk instance path collected in the first pass.
                        // When it does, the WPD entry is dropped and that hardware appears only as
                        // a disk.
                        if (deviceTypeIdFound == (int)DeviceClasEnum.EM_DEVICECLASS_WPD)
                        {

                            string compareStr = deviceInstancePath.ToUpperInvariant().Replace("#", "\\");
                            if (filterDeviceId.Any(i => compareStr.Contains(i)))
                            {
                                skipAdding = true;
                            }
                        }
                        if (!skipAdding)
                        {
                            // Flags are read only for devices that passed the type and skip
                            // filters.
                            int configFlagsFound = GetDevicePropertyInt32(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CONFIGFLAGS);

                            if (configFlagsToCompare == -1 || configFlagsFound == configFlagsToCompare)
                            {
                                string enableDeviceStr = string.Empty;
                                // The status is "Disabled" only when the flags equal
                                // CONFIGFLAGS_DISABLED exactly; any other value, including that
                                // flag combined with others or 0 from a missing property, reads as
                                // "Enabled".
                                if (configFlagsFound == (int)DeviceInstallStatus.CONFIGFLAGS_DISABLED)
                                {
                                    enableDeviceStr = "Disabled";
                                }
                                else
                                {
                                    enableDeviceStr = "Enabled";
                                }

                                // Depends on deviceInfoDatas having been filled from deviceInfoSet
                                // at the start of this call.
                                string parentDeviceInstancePath = GetParentDeviceInstanceId(deviceInfoSet, deviceInfoData);
                                string deviceTypeStr = GetDeviceTypeStringFromEnum(deviceTypeIdFound);
                                string deviceName = string.Empty;

                                // The name falls back from friendly name to description, and then
                                // to "Unknown".
                                deviceName = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_FRIENDLYNAME);
                                if (string.IsNullOrEmpty(deviceName))
                                {
                                    deviceName = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                                }

                                if (string.IsNullOrEmpty(deviceName))
                                {
                                    deviceName = CLASSNAME_UNKNOWN;
                                }

                                string VendorId = "--";
                                string ProductId = "--";
                                string SerialNumber = "--";

                                getVendorIdProductIdSerialNumber(parentDeviceInstancePath, deviceInstancePath, out VendorId, out ProductId, out SerialNumber);

#region Removing same instance path
                                // The if/else chain runs across the #region lines, which only mark
                                // the editor view, so each else binds to the following if. A
                                // record is added only when no earlier record has both the same
                                // instance and parent paths, and none has the same vendor, product
                                // and serial. For example, two entries that both resolve to vendor
                                // "0781", product "5567" and serial "4C53" keep only the first one
                                // reached.
                                if (deviceInfo.Any(i => i.deviceInstancePath == deviceInstancePath && i.parentDeviceInstancePath == parentDeviceInstancePath))
                                {
                                    LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device Instance details are same and already added.");
                                }
                                else
#endregion
#region Removing same vendor Details (Hardware Network Switches return same vendor & product id with different instance path)
                                if (deviceInfo.Any(i => i.ProductId == ProductId && i.SerialNumber == SerialNumber && i.VendorId == VendorId))
                                {
                                    LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Vendor details are same and already added.");
                                }
                                else
#endregion
                                {
                                    BasicDeviceInfo info = new BasicDeviceInfo()
                                    {
                                        configFlags = configFlagsFound,
                                        deviceClassDescription = deviceClassDesc,
                                        deviceClassName = deviceClassName,
                                        deviceInstancePath = deviceInstancePath,
                                        deviceName = deviceName,
                                        deviceTypeId = deviceTypeIdFound,
                                        deviceTypeStr = deviceTypeStr,
                                        parentDeviceInstancePath = parentDeviceInstancePath,
                                        ProductId = ProductId,
                                        SerialNumber = SerialNumber,
                                        Status = enableDeviceStr,
                                        VendorId = VendorId
                                    };

                                    deviceInfo.Add(info);
                                }
                            }
                            else
                            {
                                LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device Status : {0} not monitored", configFlagsFound);
                            }
                        }
                        else
                        {
                            LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device ID : {0} skipped to add", deviceInstancePath);
                        }
                    }
                    else
                    {
                        LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device Type : {0} not monitored", deviceTypeIdFound);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("LoadBlockedDeviceInfo : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            finally
            {
                // The set is closed here whether the loops finished or threw, after every property
                // read through it is done.
                if (deviceInfoSet != null)
                {
                    if (!deviceInfoSet.IsClosed)
                    {
                        deviceInfoSet.Close();
                    }
                    deviceInfoSet.Dispose();
                }
            }

            return deviceInfo;
        }

        /// <summary>
        /// Looks up one present device by instance path, compared ignoring case, and returns its
        /// record; it returns null when nothing matches or when the match has no positive category.
        /// Unlike the list overload, it applies no marker, WPD or ConfigFlags filter. The loop does
        /// not break on a match, so every entry is read and each one that does not match logs a
        /// debug line. deviceInfoDatas is replaced here too, for GetParentDeviceInstanceId.
        /// </summary>
        public static BasicDeviceInfo LoadBlockedDeviceInfo(string deviceInstancePathToCompare)
        {
            SafeDeviceInfoSetHandle deviceInfoSet = null;
            BasicDeviceInfo deviceInfo = null;

            try
            {
                Guid guid = new Guid();
                deviceInfoSet = NativeMethods.SetupDiGetClassDevs(ref guid, null, IntPtr.Zero, SetupDiGetClassDevsFlags.Present | SetupDiGetClassDevsFlags.AllClasses);
                deviceInfoDatas = GetDeviceInfoData(deviceInfoSet);
                for (int i = 0; i < deviceInfoDatas.Length; i++)
                {
                    DeviceInfoData deviceInfoData = deviceInfoDatas[i];
                    string deviceInstancePath = GetDeviceInstanceId(deviceInfoSet, deviceInfoData);

                    // string.Compare with ignoreCase true compares by the rules of the current
                    // culture.
                    if (string.Compare(deviceInstancePath, deviceInstancePathToCompare, true) == 0)
                    {
                        int configFlagsFound = GetDevicePropertyInt32(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CONFIGFLAGS);
                        string deviceClassName = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CLASS);
                        string deviceClassDesc = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                        int deviceTypeIdFound = GetDeviceEnumClass(deviceClassName, deviceClassDesc, deviceInstancePath, deviceInfoData);

                        if (deviceTypeIdFound > 0)
                        {
                            string enableDeviceStr = string.Empty;
                            // The same exact-equality rule as in the list overload decides between
                            // "Disabled" and "Enabled".
                            if (configFlagsFound == (int)DeviceInstallStatus.CONFIGFLAGS_DISABLED)
                            {
                                enableDeviceStr = "Disabled";
                            }
                            else
                            {
                                enableDeviceStr = "Enabled";
                            }

                            string parentDeviceInstancePath = GetParentDeviceInstanceId(deviceInfoSet, deviceInfoData);
                            string deviceTypeStr = GetDeviceTypeStringFromEnum(deviceTypeIdFound);
                            string deviceName = string.Empty;

                            deviceName = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_FRIENDLYNAME);
                            if (string.IsNullOrEmpty(deviceName))
                            {
                                deviceName = GetDevicePropertyString(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                            }

                            if (string.IsNullOrEmpty(deviceName))
                            {
                                deviceName = CLASSNAME_UNKNOWN;
                            }

                            string VendorId = "--";
                            string ProductId = "--";
                            string SerialNumber = "--";

                            getVendorIdProductIdSerialNumber(parentDeviceInstancePath, deviceInstancePath, out VendorId, out ProductId, out SerialNumber);

                            deviceInfo = new BasicDeviceInfo()
                            {
                                configFlags = configFlagsFound,
                                deviceClassDescription = deviceClassDesc,
                                deviceClassName = deviceClassName,
                                deviceInstancePath = deviceInstancePath,
                                deviceName = deviceName,
                                deviceTypeId = deviceTypeIdFound,
                                deviceTypeStr = deviceTypeStr,
                                parentDeviceInstancePath = parentDeviceInstancePath,
                                ProductId = ProductId,
                                SerialNumber = SerialNumber,
                                Status = enableDeviceStr,
                                VendorId = VendorId
                            };
                        }
                    }
                    else
                    {
                        LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device ID : {0} not matched", deviceInstancePath);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("LoadBlockedDeviceInfo : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            finally
            {
                if (deviceInfoSet != null)
                {
                    if (!deviceInfoSet.IsClosed)
                    {
                        deviceInfoSet.Close();
                    }
                    deviceInfoSet.Dispose();
                }
            }

            return deviceInfo;
        }
    }
}
