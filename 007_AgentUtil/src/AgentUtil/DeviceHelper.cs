/*
 * Enumerates the machine's devices through the SetupAPI device-information functions and sorts
 * each into a DeviceClasEnum category. The category comes from its class name, description and
 * instance ID, and for ports from its driver service; the devices that pass the caller's filters
 * become BasicDeviceInfo records. Both public LoadBlockedDeviceInfo overloads open a device set,
 * snapshot its entries into the static deviceInfoDatas array, then read properties entry by entry;
 * GetParentDeviceInstanceId resolves parents against that array, so the snapshot must come from
 * the same set first. Property reads go through GetDeviceProperty, whose unmanaged buffer the
 * caller frees. Vendor, product and serial text is parsed from the parent's instance ID, with the
 * device's own ID as fallback, and errors are logged with the partial result returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    #region DeviceHelper
    /// <summary>
    /// Every member is static; the only state kept between calls is the deviceInfoDatas snapshot.
    /// </summary>
    class DeviceHelper
    {
        #region Fields

        /// <summary>
        /// Byte size of the first buffer GetDeviceProperty allocates; a larger property makes it
        /// retry with the size SetupAPI reports.
        /// </summary>
        private const int BUFFER_SIZE = 260;

        /// <summary>
        /// Substrings looked for, ignoring case, anywhere in a Net-class device's description; a
        /// hit on any of the six makes the device WIFI.
        /// </summary>
        private static string CLASSDESC_WIFI_1 = "wireless";

        private static string CLASSDESC_WIFI_2 = "wlan";
        private static string CLASSDESC_WIFI_3 = "wifi";

        private static string CLASSDESC_WIFI_4 = "wi fi";

        private static string CLASSDESC_WIFI_5 = "wi-fi";

        private static string CLASSDESC_WIFI_6 = "802.11";
        // class name
        private static string CLASSNAME_APPLE = "Apple";

        /// <summary>
        /// Class names are compared, ignoring case, with both the SPDRP_CLASS value and the device
        /// description in GetDeviceEnumClass.
        /// </summary>
        private static string CLASSNAME_BIOMETRIC = "Biometric";

        private static string CLASSNAME_BLUETOOTH = "Bluetooth";

        private static string CLASSNAME_CAMERA = "Camera";

        private static string CLASSNAME_CDROM = "CDROM";
        private static string CLASSNAME_DISKDRIVE = "DiskDrive";
        private static string CLASSNAME_FLPYDISK = "FloppyDisk";

        /// <summary>
        /// Compared only with the description of USB-class entries that carry the Apple vendor
        /// marker; such hub and composite nodes get UNKNOWN instead of APPLE.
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
        /// <summary>
        /// A USB-class entry with exactly this description, ignoring case, is classed as PRINTER.
        /// </summary>
        private static string CLASSNAME_PRINTING_SUPPORT = "USB Printing Support";

        private static string CLASSNAME_SMARTCARD_READER = "SmartCardReader";

        private static string CLASSNAME_TAPEDRIVE = "TapeDrive";

        private static string CLASSNAME_UNKNOWN = "Unknown";

        private static string CLASSNAME_USB = "USB";

        private static string CLASSNAME_USB_COMPOSITE_DEVICE = "USB Composite Device";

        /// <summary>
        /// Compared with the description only, in the same branch that matches the Wireless
        /// Communication Devices class name.
        /// </summary>
        private static string CLASSNAME_USB_PHONE = "USB Phone";

        private static string CLASSNAME_WIRELESS_COM_DEVICES = "Wireless Communication Devices";

        private static string CLASSNAME_WPD = "WPD";
        //service name
        private static string SERVICENAME_SERIAL_PORTS = "serial";
        /// <summary>
        /// Driver service names read through SPDRP_SERVICE that split Ports-class devices: this one
        /// and "serial" mean COM, parport means LPT.
        /// </summary>
        private static string SERVICENAME_USB_SERIAL_PORTS = "usbser";
        private static string SERVICENAME_PARALLEL_PORTS = "parport";
        /// <summary>
        /// Searched for anywhere in an instance path, ignoring case, in the WPD and USB branches to
        /// mark a device as APPLE.
        /// </summary>
        private static string VID_APPLE_DEVICE = "VID_05AC";
        /// <summary>
        /// Searched the same way, only in the Wireless Communication Devices / USB Phone branch,
        /// where a hit yields WPD.
        /// </summary>
        private static string VID_NOKIA_DEVICE = "VID_0421";

        /// <summary>
        /// Snapshot of the current device set, overwritten by each LoadBlockedDeviceInfo call and
        /// left in place afterwards; GetParentDeviceInstanceId searches it to map a parent DevInst
        /// back to an entry of the same set.
        /// </summary>
        private static DeviceInfoData[] deviceInfoDatas;
        /// <summary>
        /// Win32 error code for a buffer that is too small; both SetupAPI readers retry once with
        /// the reported size only when they get this error.
        /// </summary>
        private const Int32 ERROR_INSUFFICIENT_BUFFER = 122;



        #endregion

        #region Private Methods

        /// <summary>
        /// Parses base-16 text: "1A2B" gives 6699. Null gives 0 directly; empty text, non-hex
        /// characters or more than 16 digits throw and the catch also yields 0. Callers therefore
        /// read 0 as "no usable ID", and an ID that really is all zeros is treated the same way.
        /// </summary>
        private static long ConvertHexStringToLong(string hexNumber)
        {
            long longValue = 0;
            try
            {
                longValue = Convert.ToInt64(hexNumber, 16);
            }
            catch
            {
                longValue = 0;
            }

            return longValue;
        }

        /// <summary>
        /// Gets if the device class from name
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        private static int GetDeviceEnumClass(string className, string classDescription, string deviceInstancePath, DeviceInfoData deviceInfoData, SafeDeviceInfoSetHandle deviceInfoSet)
        {
            // Stays UNKNOWN where a branch finds no subtype (other USB devices, non-Nokia phones,
            // ports with other services, wired adapters), and the catch returns whatever value was
            // reached when an exception occurs.
            DeviceClasEnum deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_UNKNOWN;

            try
            {
                // Branches are tried in order and the first match wins. Each compares the class
                // name or the description with a constant, ignoring case; the static string.Equals
                // accepts null, so an unreadable property simply fails to match.
                if (string.Equals(className, CLASSNAME_MOUSE, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_MOUSE, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_MOUSE;
                    
                }
                else if (string.Equals(className, CLASSNAME_KEYBOARD, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_KEYBOARD, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_KEYBOARD;
                    
                }
                else if (string.Equals(className, CLASSNAME_DISKDRIVE, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_DISKDRIVE, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_DISKDRIVE;
                    
                }
                else if (string.Equals(className, CLASSNAME_CDROM, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_CDROM, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_CDROM;
                    
                }
                else if (string.Equals(className, CLASSNAME_WPD, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_WPD, StringComparison.OrdinalIgnoreCase))
                {
                    // Portable devices are split by vendor: a path containing VID_APPLE_DEVICE in
                    // any case becomes APPLE, every other one WPD.
                    if (deviceInstancePath.IndexOf(VID_APPLE_DEVICE, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_APPLE;
                    }
                    else
                    {
                        deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_WPD;
                    }
                    
                }
                else if (string.Equals(className, CLASSNAME_FLPYDISK, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_FLPYDISK, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_FLPYDISK;
                    
                }
                else if (string.Equals(className, CLASSNAME_BLUETOOTH, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_BLUETOOTH, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_BLUETOOTH;
                    
                }
                else if (string.Equals(className, CLASSNAME_IMAGE, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_IMAGE, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(className, CLASSNAME_CAMERA, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_CAMERA, StringComparison.OrdinalIgnoreCase))
                {
                    // Image and Camera both map to IMAGE, whether the word appears as class name
                    // or as description.
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_IMAGE;
                    
                }
                else if (string.Equals(className, CLASSNAME_PRINTER, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_PRINTER, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_PRINTER;
                    
                }
                else if (string.Equals(className, CLASSNAME_MODEM, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_MODEM, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_MODEM;
                    
                }
                else if (string.Equals(className, CLASSNAME_BIOMETRIC, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_BIOMETRIC, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_BIOMETRIC;
                    
                }
                else if (string.Equals(className, CLASSNAME_INFRARED, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_INFRARED, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_INFRARED;
                    
                }
                else if (string.Equals(className, CLASSNAME_SMARTCARD_READER, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_SMARTCARD_READER, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_SMARTCARD_READER;
                    
                }
                else if (string.Equals(className, CLASSNAME_TAPEDRIVE, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_TAPEDRIVE, StringComparison.OrdinalIgnoreCase))
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_TAPEDRIVE;
                    
                }
                else if (string.Equals(className, CLASSNAME_PORTS, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_PORTS, StringComparison.OrdinalIgnoreCase))
                {
                    // The service name is read from the caller's set, the one deviceInfoData
                    // belongs to; SetupAPI fails the read on any other set.
                    SafeDeviceInfoSetHandle handle = null;

                    try
                    {
                        Guid classGuid;
                        classGuid = new Guid();

                        handle = NativeMethods.SetupDiGetClassDevs(ref classGuid, null, IntPtr.Zero, SetupDiGetClassDevsFlags.Present | SetupDiGetClassDevsFlags.AllClasses);

                        string serviceName = "";
                        IntPtr serviceNamePtr = GetDeviceProperty(deviceInfoSet, deviceInfoData, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_SERVICE);
                        // When the service cannot be read GetDeviceProperty returns IntPtr.Zero:
                        // PtrToStringAuto then gives null, the StringBuilder turns that into "",
                        // FreeHGlobal ignores the zero pointer, and no service name matches, so
                        // the class stays UNKNOWN.
                        serviceName = new StringBuilder(IntPtrToString(serviceNamePtr)).ToString();
                        Marshal.FreeHGlobal(serviceNamePtr);

                        // Both serial and usbser mean a COM port, parport an LPT port; any other
                        // service leaves UNKNOWN.
                        if (string.Equals(serviceName, SERVICENAME_SERIAL_PORTS,
                            StringComparison.OrdinalIgnoreCase)
                            || string.Equals(serviceName, SERVICENAME_USB_SERIAL_PORTS,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_SERIALPORTS_COM;
                            
                        }
                        else if (string.Equals(serviceName, SERVICENAME_PARALLEL_PORTS,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_PARALLELPORTS_LPT;
                            
                        }
                    }
                    finally
                    {
                        if (handle != null)
                        {
                            if (!handle.IsClosed)
                                handle.Close();
                            handle.Dispose();
                        }
                    }
                }
                else if (string.Equals(className, CLASSNAME_NET, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_NET, StringComparison.OrdinalIgnoreCase))
                {
                    // A Net device counts as Wi-Fi when its description contains any marker: "USB
                    // Wi-Fi Adapter" matches "wi-fi". A description with none stays UNKNOWN, and a
                    // null description throws here, so the catch returns UNKNOWN.
                    if (classDescription.IndexOf(CLASSDESC_WIFI_1, StringComparison.OrdinalIgnoreCase) != -1
                        || classDescription.IndexOf(CLASSDESC_WIFI_2, StringComparison.OrdinalIgnoreCase) != -1
                        || classDescription.IndexOf(CLASSDESC_WIFI_3, StringComparison.OrdinalIgnoreCase) != -1
                        || classDescription.IndexOf(CLASSDESC_WIFI_4, StringComparison.OrdinalIgnoreCase) != -1
                        || classDescription.IndexOf(CLASSDESC_WIFI_5, StringComparison.OrdinalIgnoreCase) != -1
                        || classDescription.IndexOf(CLASSDESC_WIFI_6, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_WIFI;
                    }
                    else
                    {
                        deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_UNKNOWN;
                    }
                }
                else if (string.Equals(className, CLASSNAME_USB, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_USB, StringComparison.OrdinalIgnoreCase))
                {
                    // USB-class entries get a type in only two cases. With the Apple vendor marker
                    // in the path, every node except a composite device or generic hub becomes
                    // APPLE. Without it, a USB Printing Support description counts as a printer;
                    // other USB entries keep UNKNOWN.
                    if (deviceInstancePath.IndexOf(VID_APPLE_DEVICE, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        if (string.Equals(classDescription, CLASSNAME_USB_COMPOSITE_DEVICE, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(classDescription, CLASSNAME_GENERIC_USB_HUB, StringComparison.OrdinalIgnoreCase))
                        {
                            deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_UNKNOWN;
                        }
                        else
                        {
                            deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_APPLE;
                        }
                    }
                    else if (string.Equals(classDescription, CLASSNAME_PRINTING_SUPPORT, StringComparison.OrdinalIgnoreCase))
                    {
                        deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_PRINTER;
                    }
                    
                }
                else if (string.Equals(className, CLASSNAME_WIRELESS_COM_DEVICES, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(classDescription, CLASSNAME_USB_PHONE, StringComparison.OrdinalIgnoreCase))
                {
                    // Only a Nokia vendor marker in the path turns such an entry into WPD; any
                    // other vendor leaves UNKNOWN.
                    if (deviceInstancePath.IndexOf(VID_NOKIA_DEVICE, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_WPD;
                    }
                }
                else
                {
                    deviceClasEnum = DeviceClasEnum.EM_DEVICECLASS_UNKNOWN;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the method still returns the class reached so far, so a
                // failure looks like an ordinary result to callers.
                LoggerUtil.ErrorLog("GetDeviceEnumClass : Exception Caught : {0}\n{1}",
                    ex.Message, ex.StackTrace);
            }
            return (int)deviceClasEnum;
        }

        /// <summary>
        /// Gets the device instance list collected in this machine
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        private static DeviceInfoData[] GetDeviceInfoData(SafeDeviceInfoSetHandle handle)
        {
            // Walks the set by index from 0 until SetupDiEnumDeviceInfo returns false, which ends
            // the list, and copies each filled struct. An empty or unusable set gives an empty
            // array.
            List<DeviceInfoData> deviceInfoDatas = new List<DeviceInfoData>();

            DeviceInfoData deviceInfoData = new DeviceInfoData();
            int deviceInfoDataSize = Marshal.SizeOf(deviceInfoData);
            // The Size field must hold the marshalled structure size before each call, so it is
            // set here and again on every fresh struct in the loop.
            deviceInfoData.Size = deviceInfoDataSize;
            int i = 0;
            while (NativeMethods.SetupDiEnumDeviceInfo(handle, i, ref deviceInfoData))
            {
                deviceInfoDatas.Add(deviceInfoData);
                i++;

                deviceInfoData = new DeviceInfoData();
                deviceInfoData.Size = deviceInfoDataSize;
            }

            return deviceInfoDatas.ToArray();
        }

        /// <summary>
        /// Gets the device instance Id from the given handle and device handle
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="deviceInfoData"></param>
        /// <returns></returns>
        private static string GetDeviceInstanceId(SafeDeviceInfoSetHandle handle,
            DeviceInfoData deviceInfoData)
        {
            // Capacity 1 only holds a terminator, so for any non-empty ID the first call fails
            // with ERROR_INSUFFICIENT_BUFFER and reports the needed length in pRequiredSize.
            StringBuilder pDeviceID = new StringBuilder(1);
            int pRequiredSize = 0;

            try
            {
                bool ok = NativeMethods.SetupDiGetDeviceInstanceId(handle.DangerousGetHandle(),
                    ref deviceInfoData, pDeviceID, pDeviceID.Capacity, out pRequiredSize);

                // Only that error leads to the second call with the reported length. Any other
                // failure, or a failing retry, is not checked further; the builder's text is
                // returned and callers use it as the instance ID.
                if (!ok && Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                {
                    pDeviceID.Capacity = pRequiredSize;
                    ok = NativeMethods.SetupDiGetDeviceInstanceId(handle.DangerousGetHandle(),
                        ref deviceInfoData, pDeviceID, pDeviceID.Capacity, out pRequiredSize);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetDeviceInstanceId : Exception Caught : {0}\n{1}",
                    ex.Message, ex.StackTrace);
            }

            return pDeviceID.ToString();
        }

        /// <summary>
        /// Gets device property from the given handle and device instance data
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="deviceInfoData"></param>
        /// <returns></returns>
        private static IntPtr GetDeviceProperty(SafeDeviceInfoSetHandle handle, DeviceInfoData deviceInfoData,
            SetupDiGetDeviceRegistryPropertyEnum setupDiGetDeviceRegistryPropertyEnum)
        {
            // Returns an HGLOBAL buffer with the raw property bytes, or IntPtr.Zero when the read
            // fails. On success the caller owns the buffer and must free it with
            // Marshal.FreeHGlobal, as GetDevicePropertyString, GetDevicePropertyInt32 and the
            // Ports branch do. The registry data type is read but not returned, so callers decide
            // how to interpret the bytes.
            IntPtr property = IntPtr.Zero;
            UInt32 regDataType = 0;
            int requiredSize = 0;


            try
            {
                // The first attempt uses BUFFER_SIZE bytes; a larger property fails with
                // ERROR_INSUFFICIENT_BUFFER and reports its byte count in requiredSize for the
                // retry below.
                property = Marshal.AllocHGlobal(BUFFER_SIZE);

                Boolean ok = NativeMethods.SetupDiGetDeviceRegistryProperty(handle.DangerousGetHandle(),
                    ref deviceInfoData, (int)setupDiGetDeviceRegistryPropertyEnum, out regDataType,
                    property, BUFFER_SIZE, out requiredSize);

                if (!ok && Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                {
                    // Re-allocate buffer using required size 
                    Marshal.FreeHGlobal(property);
                    property = Marshal.AllocHGlobal(requiredSize);
                    ok = NativeMethods.SetupDiGetDeviceRegistryProperty(handle.DangerousGetHandle(),
                        ref deviceInfoData, (int)setupDiGetDeviceRegistryPropertyEnum, out regDataType,
                        property, requiredSize, out requiredSize);
                }

                // A failed final read frees the buffer here, so the caller gets IntPtr.Zero and
                // has nothing to release.
                if (!ok)
                {
                    Marshal.FreeHGlobal(property);
                    property = IntPtr.Zero;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetDeviceProperty : Exception Caught : {0}\n{1}",
                    ex.Message, ex.StackTrace);
            }

            return property;
        }

        /// <summary>
        /// Gets device Type String From Enum
        /// </summary>
        /// <param name="deviceEnum"></param>
        /// <returns></returns>
        private static string GetDeviceTypeStringFromEnum(int deviceEnum)
        {
            // Turns a class code into the display text stored as deviceTypeStr. UNKNOWN and any
            // code without a case here fall to the default "Unknown".
            string deviceTypeName = "Unknown";

            try
            {
                switch (deviceEnum)
                {
                    case (int)DeviceClasEnum.EM_DEVICECLASS_MOUSE:
                        deviceTypeName = "Mouse";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_DISKDRIVE:
                        deviceTypeName = "Disk Drive (Removable Storage Devices)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_CDROM:
                        deviceTypeName = "CD-ROM";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_WPD:
                        deviceTypeName = "Portable Devices (WPD)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_FLPYDISK:
                        deviceTypeName = "Floppy Disk";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_BLUETOOTH:
                        deviceTypeName = "Bluetooth";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_IMAGE:
                        deviceTypeName = "Imaging Devices (Cameras)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_PRINTER:
                        deviceTypeName = "Printer";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_MODEM:
                        deviceTypeName = "Modem";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_APPLE:
                        deviceTypeName = "Apple Devices (WPD)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_BIOMETRIC:
                        deviceTypeName = "Biometric";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_INFRARED:
                        deviceTypeName = "Infrared";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_SMARTCARD_READER:
                        deviceTypeName = "SmartCard Reader";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_TAPEDRIVE:
                        deviceTypeName = "TapeDrive";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_SERIALPORTS_COM:
                        deviceTypeName = "Serial Ports (COM)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_PARALLELPORTS_LPT:
                        deviceTypeName = "Parallel Ports (LPT)";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_WIFI:
                        deviceTypeName = "Wireless Network Adapters";
                        break;
                    case (int)DeviceClasEnum.EM_DEVICECLASS_KEYBOARD:
                        deviceTypeName = "Keyboard";
                        break;
                    default:
                        deviceTypeName = "Unknown";
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return deviceTypeName;
        }

        /// <summary>
        /// To Get parent device instance ID
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="deviceInfoData"></param>
        /// <returns></returns>
        private static string GetParentDeviceInstanceId(SafeDeviceInfoSetHandle handle,
            DeviceInfoData deviceInfoData)
        {
            // Finds the parent through the configuration manager, where 0 means success, then
            // looks the parent's DevInst up in the static snapshot; that snapshot must come from
            // the same set before this runs. A parent outside the set, a failed call or an
            // exception gives an empty string. The loop does not stop at a match, so the last
            // matching entry wins.
            string deviceInstanceId = string.Empty;

            try
            {
                uint parentDevInst;
                uint childDevInst = (uint)deviceInfoData.DevInst;

                if (NativeMethods.CM_Get_Parent(out parentDevInst, childDevInst, 0) == 0)
                {
                    foreach (DeviceInfoData deviceData in deviceInfoDatas)
                    {
                        if (deviceData.DevInst == (int)parentDevInst)
                        {
                            deviceInstanceId = GetDeviceInstanceId(handle, deviceData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetParentDeviceInstanceId : Exception Caught : {0}\n{1}",
                    ex.Message, ex.StackTrace);
            }

            return deviceInstanceId;
        } 

        /// <summary>
        /// Extracts a product ID from an instance ID. Each of DEV_, PROD_ and PID_ goes to
        /// StringUtil.getSubString with '&amp;' as end marker, and the first result of four or more
        /// characters is kept. Otherwise the last marker's result stays, even a short non-empty
        /// one, which also skips the fallback below.
        /// </summary>
        private static string getProductId(string devInstId)
        {
            string productId = string.Empty;

            try
            {
                Dictionary<string, string> productIdParams =
                new Dictionary<string, string> {
                        {"DEV_", "&"},
                        {"PROD_", "&"},
                        {"PID_", "&"} };

                foreach (KeyValuePair<string, string> productParam in productIdParams)
                {
                    productId = StringUtil.getSubString(devInstId,
                        productParam.Key, productParam.Value);
                    if (!string.IsNullOrEmpty(productId) && productId.Length >= 4)
                    {
                        break;
                    }
                }

                // Runs only when the marker results left productId empty. A marker must occur past
                // position 0 with text after it, and the first four characters after it are kept:
                // "ROOT\PID_ABCDEF" finds PID_ at 5, leaves "ABCDEF" and returns "ABCD". This
                // search is case-sensitive.
                if (string.IsNullOrEmpty(productId))
                {
                    foreach (KeyValuePair<string, string> productParam in productIdParams)
                    {
                        int startIndex = devInstId.IndexOf(productParam.Key);
                        if (startIndex > 0 && startIndex + productParam.Key.Length < devInstId.Length)
                        {
                            string usbVid = devInstId.Substring(startIndex + productParam.Key.Length);
                            if (!string.IsNullOrEmpty(usbVid) && usbVid.Length >= 4)
                            {
                                productId = usbVid.Remove(4);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("getVendorId : Exception Caught : {0}\n{1}",
                ex.Message, ex.StackTrace);
            }

            return productId;
        }

        /// <summary>
        /// Takes the serial from the last backslash-separated segment, split on '&amp;', keeping
        /// the first piece of at least four characters. "USB\VID_1234&amp;PID_5678\AB12CD34" gives
        /// "AB12CD34"; a last segment "6&amp;1A2B3C&amp;0&amp;0000" gives "1A2B3C".
        /// </summary>
        private static string getSerialNumber(string devInstId)
        {
            string serialNumber = string.Empty;

            try
            {
                string[] splitDeviceId = devInstId.Split("\\".ToCharArray());
                if (splitDeviceId.Length > 1)
                {
                    string serialPortStr = splitDeviceId[splitDeviceId.Length - 1];
                    string[] splitSerailPort = serialPortStr.Split("&".ToCharArray());
                    foreach (string port in splitSerailPort)
                    {
                        if (!string.IsNullOrEmpty(port) && port.Length >= 4)
                        {
                            serialNumber = port;
                            break;
                        }
                    }
                }

                // With no backslash or no piece long enough, the whole ID becomes the serial; an
                // empty ID stays empty, and a null ID throws in Split, so the catch returns empty.
                if (string.IsNullOrEmpty(serialNumber))
                {
                    serialNumber = devInstId;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("getSerialNumber : Exception Caught : {0}\n{1}",
                ex.Message, ex.StackTrace);
            }

            return serialNumber;
        }

        /// <summary>
        /// Extracts a vendor ID: VEN_ and VID_ end at '&amp;', CDROM and DISK at '_', each passed
        /// to StringUtil.getSubString. The first result of four or more characters wins; if none
        /// does, the last marker's result is returned as is, with no position-based fallback as in
        /// getProductId.
        /// </summary>
        private static string getVendorId(string devInstId)
        {
            string vendorId = string.Empty;

            try
            {
                Dictionary<string, string> vendorParams =
                    new Dictionary<string, string> { { "VEN_", "&" }, 
                                                     { "VID_", "&" },
                                                     { "CDROM", "_" }, 
                                                     { "DISK", "_" } };

                foreach (KeyValuePair<string, string> venderParam in vendorParams)
                {
                    vendorId = StringUtil.getSubString(devInstId,
                        venderParam.Key, venderParam.Value);
                    if (!string.IsNullOrEmpty(vendorId) && vendorId.Length >= 4)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("getVendorId : Exception Caught : {0}\n{1}",
                ex.Message, ex.StackTrace);
            }

            return vendorId;
        }

        /// <summary>
        /// Fills the three identity fields of a record. Each starts as "--", which vendor and
        /// product keep when no non-zero hex value is found. The parent's instance ID is parsed
        /// first.
        /// </summary>
        private static void getVendorIdProductIdSerialNumber(string parentDevInstId, string devInstId,
            out string vendorId, out string productId, out string serialNumber)
        {
            vendorId = "--";
            productId = "--";
            serialNumber = "--";

            try
            {
                string vendorIdStr = getVendorId(parentDevInstId);
                long vId = ConvertHexStringToLong(vendorIdStr);
                string productIdStr = getProductId(parentDevInstId);
                long pid = ConvertHexStringToLong(productIdStr);
                serialNumber = getSerialNumber(parentDevInstId);
                // A vendor value of 0 discards all three parent results and parses the device's
                // own ID instead. That happens with no marker, with non-hex text, or with an empty
                // parent ID when no parent was found. Example: parent vendor text "1A2B" parses to
                // 6699, so the device's ID is not consulted and the parent's serial is kept.
                if (vId == 0)
                {
                    vendorIdStr = getVendorId(devInstId);
                    vId = ConvertHexStringToLong(vendorIdStr);
                    productIdStr = getProductId(devInstId);
                    pid = ConvertHexStringToLong(productIdStr);
                    serialNumber = getSerialNumber(devInstId);
                }

                // The hex value only decides whether the text is used; the text itself is stored,
                // so "1A2B" is reported as "1A2B", not 6699. The serial has no such check and
                // replaces "--" with getSerialNumber's result, which may be empty.
                if (vId != 0)
                {
                    vendorId = vendorIdStr;
                }

                if (pid != 0)
                {
                    productId = productIdStr;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("getVendorIdProductIdSerialNumber : Exception Caught : {0}\n{1}",
                ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Changes intptr to string
        /// </summary>
        /// <param name="intPtr"></param>
        /// <returns></returns>
        private static string IntPtrToString(IntPtr intPtr)
        {
            // PtrToStringAuto reads a null-terminated string in the platform's default character
            // set and returns null for IntPtr.Zero.
            return Marshal.PtrToStringAuto(intPtr);
        }

        /// <summary>
        /// Reads a text property and frees the buffer in finally, even when conversion throws. An
        /// unreadable property comes back as null, not empty; callers use string.Equals or
        /// IsNullOrEmpty, which accept null.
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
        /// Reads the first four bytes of a property as an Int32, as done for SPDRP_CONFIGFLAGS. A
        /// stored 0 and an unreadable property both give 0, so the two cannot be told apart.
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

        #endregion

        #region API

        /// <summary>
        /// Lists devices for the caller's filters. A deviceTypeIdToCompare of 0 accepts any class
        /// code above 0, otherwise only that code. EM_CONFIGFLAGS_UNKNOWN accepts any flags,
        /// otherwise only an exact match. Two passes run over one snapshot: the first collects
        /// disk-drive IDs and the second builds records, using those IDs to drop portable-device
        /// entries for the same storage.
        /// </summary>
        public static List<BasicDeviceInfo> LoadBlockedDeviceInfo(int deviceTypeIdToCompare,
            int configFlagsToCompare, bool showConnectedDevicesAlone)
        {
            SafeDeviceInfoSetHandle handle = null;
            Guid classGuid;
            List<BasicDeviceInfo> listBlockedDeviceInfo = new List<BasicDeviceInfo>();

            try
            {
                classGuid = new Guid();
                // Without Present the set also holds devices that are installed but not attached
                // at the moment.
                if (showConnectedDevicesAlone)
                {
                    handle = NativeMethods.SetupDiGetClassDevs(ref classGuid, null, IntPtr.Zero,
                       SetupDiGetClassDevsFlags.Present | SetupDiGetClassDevsFlags.AllClasses);
                }
                else
                {
                    handle = NativeMethods.SetupDiGetClassDevs(ref classGuid, null, IntPtr.Zero,
                        SetupDiGetClassDevsFlags.AllClasses);
                }

                // Stored in the static field so GetParentDeviceInstanceId can resolve parents from
                // this same set; it stays there after the call.
                deviceInfoDatas = GetDeviceInfoData(handle);
                List<string> diskList = new List<string>();

                foreach (DeviceInfoData deviceInfoData in deviceInfoDatas)
                {
                    string className = GetDevicePropertyString(handle, deviceInfoData,
                        SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CLASS);
                    string classDescription = GetDevicePropertyString(handle, deviceInfoData,
                        SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                    string deviceInstanceId = GetDeviceInstanceId(handle, deviceInfoData);

                    if (GetDeviceEnumClass(className, classDescription, deviceInstanceId, deviceInfoData, handle)
                        == (int)DeviceClasEnum.EM_DEVICECLASS_DISKDRIVE)
                    {
                        // Only disk IDs carrying a VID_, VEN_, CDROM or DISK marker
                        // (case-sensitive) are collected; the list is used only by the WPD check
                        // in the second pass.
                        if (deviceInstanceId.Contains("VID_") || deviceInstanceId.Contains("VEN_")
                            || deviceInstanceId.Contains("CDROM") || deviceInstanceId.Contains("DISK"))
                        {
                            diskList.Add(deviceInstanceId);
                        }
                    }
                }

                foreach (DeviceInfoData deviceInfoData in deviceInfoDatas)
                {
                    string className = GetDevicePropertyString(handle, deviceInfoData,
                        SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CLASS);
                    string classDescription = GetDevicePropertyString(handle, deviceInfoData,
                        SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                    string deviceInstancePath = GetDeviceInstanceId(handle, deviceInfoData);
                    // Each entry is classified again in this pass, so its class name, description
                    // and instance ID are read twice per call.
                    int deviceTypeId = GetDeviceEnumClass(className, classDescription,
                        deviceInstancePath, deviceInfoData, handle);

                    // Class codes above 0 only: with 0 requested, any such code passes, otherwise
                    // the codes must be equal. Asking for 0 lists a mouse, while asking for the
                    // mouse code rejects a keyboard.
                    if ((deviceTypeIdToCompare == 0 && deviceTypeId > 0) ||
                        (deviceTypeIdToCompare != 0 && deviceTypeId > 0 && deviceTypeIdToCompare == deviceTypeId))
                    {
                        bool skipDevice = false;
                        // A device is kept only when its instance path holds one of the hardware
                        // markers or it is a smart-card reader; every other device is skipped and
                        // logged.
                        if (deviceInstancePath.Contains("VID_") || deviceInstancePath.Contains("VEN_")
                                || deviceInstancePath.Contains("CDROM") || deviceInstancePath.Contains("DISK"))
                        {
                            skipDevice = false;
                        }
                        else if (deviceTypeId == (int)DeviceClasEnum.EM_DEVICECLASS_SMARTCARD_READER)
                        {
                            skipDevice = false;
                        }
                        else
                        {
                            skipDevice = true;
                        }

                        if (deviceTypeId == (int)DeviceClasEnum.EM_DEVICECLASS_WPD)
                        {
                            // A WPD entry is dropped when its uppercased ID, with '#' turned into
                            // '\', contains a collected disk ID:
                            // "..._??_USBSTOR#DISK&VEN_ABC&PROD_XYZ#0001" becomes
                            // "...USBSTOR\DISK&VEN_ABC&PROD_XYZ\0001", which holds that disk's ID.
                            // Contains is ordinal, and the disk IDs are not uppercased, so a disk
                            // ID with lower-case letters never matches.
                            string devinstId = deviceInstancePath.ToUpperInvariant().Replace("#", "\\");
                            if (diskList.Any(i => devinstId.Contains(i)))
                            {
                                skipDevice = true;
                            }
                        }

                        if (!skipDevice)
                        {
                            // A property that cannot be read gives 0, so the device is still
                            // listed.
                            int configFlags = GetDevicePropertyInt32(handle, deviceInfoData,
                            SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CONFIGFLAGS);

                            // EM_CONFIGFLAGS_UNKNOWN as the filter means any flags are accepted;
                            // otherwise the device's value must equal the requested one exactly.
                            if (configFlagsToCompare == (int)DevconfigFlagsEnum.EM_CONFIGFLAGS_UNKNOWN
                                || configFlags == configFlagsToCompare)
                            {
                                string status = string.Empty;
                                // "Disabled" only when the flags equal exactly 1; any other value,
                                // including 1 combined with other bits such as 3, reads as
                                // "Enabled".
                                if (configFlags == 1)
                                {
                                    status = "Disabled";
                                }
                                else
                                {
                                    status = "Enabled";
                                }

                                string parentDeviceInstancePath = GetParentDeviceInstanceId(handle, deviceInfoData);

                                string deviceTypeStr = GetDeviceTypeStringFromEnum(deviceTypeId);
                                string deviceName = string.Empty;
                                deviceName = GetDevicePropertyString(handle, deviceInfoData,
                                    SetupDiGetDeviceRegistryPropertyEnum.SPDRP_FRIENDLYNAME);

                                // The name falls back from friendly name to device description and
                                // finally to "Unknown"; a null or empty read moves to the next
                                // source.
                                if (string.IsNullOrEmpty(deviceName))
                                {
                                    deviceName = GetDevicePropertyString(handle, deviceInfoData,
                                        SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                                }

                                if (string.IsNullOrEmpty(deviceName))
                                    deviceName = "Unknown";

                                string VendorId = "";
                                string ProductId = "";
                                string SerialNumber = "";
                                getVendorIdProductIdSerialNumber(parentDeviceInstancePath, deviceInstancePath,
                                    out VendorId, out ProductId, out SerialNumber);
                                // Two duplicate checks: the same instance and parent paths, or the
                                // same vendor, product and serial. The second drops sibling nodes
                                // of one device: two children of one parent both take VID, PID and
                                // serial from that parent, so only the first is listed.
                                if (listBlockedDeviceInfo.Any(i => i.deviceInstancePath == deviceInstancePath &&
                                    i.parentDeviceInstancePath == parentDeviceInstancePath))
                                {
                                    LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device Instance details are same and already added.");
                                }
                                else if (listBlockedDeviceInfo.Any(i => i.ProductId == ProductId &&
                                    i.SerialNumber == SerialNumber && i.VendorId == VendorId))
                                {
                                    LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Vendor details are same and already added.");
                                }
                                else
                                {
                                    BasicDeviceInfo blockedDeviceInfo = new BasicDeviceInfo();

                                    blockedDeviceInfo.configFlags = configFlags;
                                    blockedDeviceInfo.deviceClassDescription = classDescription;
                                    blockedDeviceInfo.deviceClassName = className;
                                    blockedDeviceInfo.deviceInstancePath = deviceInstancePath;
                                    blockedDeviceInfo.deviceName = deviceName;
                                    blockedDeviceInfo.deviceTypeId = deviceTypeId;
                                    blockedDeviceInfo.deviceTypeStr = deviceTypeStr;
                                    blockedDeviceInfo.parentDeviceInstancePath = parentDeviceInstancePath;
                                    blockedDeviceInfo.ProductId = ProductId;
                                    blockedDeviceInfo.SerialNumber = SerialNumber;
                                    blockedDeviceInfo.Status = status;
                                    blockedDeviceInfo.VendorId = VendorId;

                                    listBlockedDeviceInfo.Add(blockedDeviceInfo);
                                }
                            }
                            else
                            {
                                LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device Status : {0} not monitored", configFlags);
                            }
                        }
                        else
                        {
                            LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device ID : {0} skipped to add", deviceInstancePath);
                        }
                    }
                    else
                    {
                        LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device Type : {0} not monitored", deviceTypeId);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception ends the scan, but the records added so far are still returned.
                LoggerUtil.ErrorLog("LoadBlockedDeviceInfo : Exception Caught : {0}\n{1}",
                    ex.Message, ex.StackTrace);
            }
            finally
            {
                // The set is closed and disposed whether or not the scan finished.
                if (handle != null)
                {
                    if (!handle.IsClosed)
                        handle.Close();
                    handle.Dispose();
                }
            }

            return listBlockedDeviceInfo;
        }

        /// <summary>
        /// Looks up one present device by instance path, ignoring case. It builds the same record
        /// as the list overload but without the marker, disk, flags or duplicate filters; only a
        /// class code above 0 is required. Returns null when no entry matches, when the match has
        /// no code above 0, or when an exception comes first.
        /// </summary>
        public static BasicDeviceInfo LoadBlockedDeviceInfo(string deviceInstancePathToCompare)
        {
            SafeDeviceInfoSetHandle handle = null;
            Guid classGuid;
            BasicDeviceInfo blockedDeviceInfo = null;

            try
            {
                classGuid = new Guid();

                handle = NativeMethods.SetupDiGetClassDevs(ref classGuid, null, IntPtr.Zero,
                   SetupDiGetClassDevsFlags.Present | SetupDiGetClassDevsFlags.AllClasses);

                // Refreshes the static snapshot so the parent lookup below searches this set.
                deviceInfoDatas = GetDeviceInfoData(handle);
                // The loop does not stop at a match: every other entry is still logged as not
                // matched, and a later match would replace the record.
                for (int i = 0; i < deviceInfoDatas.Length; i++)
                {
                    DeviceInfoData deviceInfoData = deviceInfoDatas[i];

                    string deviceInstanceId = GetDeviceInstanceId(handle, deviceInfoData);

                    // string.Compare with ignoreCase true compares under the current culture; a
                    // result of 0 means the paths are equal apart from case.
                    if (string.Compare(deviceInstanceId, deviceInstancePathToCompare, true) == 0)
                    {
                        // Same read as in the list scan: an unreadable property gives 0.
                        int configFlags = GetDevicePropertyInt32(handle, deviceInfoData,
                            SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CONFIGFLAGS);
                        string className = GetDevicePropertyString(handle, deviceInfoData,
                            SetupDiGetDeviceRegistryPropertyEnum.SPDRP_CLASS);
                        string classDescription = GetDevicePropertyString(handle, deviceInfoData,
                            SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                        int deviceTypeId = GetDeviceEnumClass(className, classDescription,
                            deviceInstanceId, deviceInfoData, handle);

                        if (deviceTypeId > 0)
                        {
                            string status = string.Empty;
                            // Same rule as the list scan: only flags equal to exactly 1 read as
                            // "Disabled".
                            if (configFlags == 1)
                            {
                                status = "Disabled";
                            }
                            else
                            {
                                status = "Enabled";
                            }

                            // Resolved against the snapshot taken above; an empty result makes
                            // getVendorIdProductIdSerialNumber fall back to the device's own ID.
                            string parentDeviceInstancePath = GetParentDeviceInstanceId(handle, deviceInfoData);

                            string deviceTypeStr = GetDeviceTypeStringFromEnum(deviceTypeId);
                            string deviceName = string.Empty;
                            deviceName = GetDevicePropertyString(handle, deviceInfoData,
                                SetupDiGetDeviceRegistryPropertyEnum.SPDRP_FRIENDLYNAME);

                            if (string.IsNullOrEmpty(deviceName))
                            {
                                deviceName = GetDevicePropertyString(handle, deviceInfoData,
                                    SetupDiGetDeviceRegistryPropertyEnum.SPDRP_DEVICEDESC);
                            }

                            if (string.IsNullOrEmpty(deviceName))
                                deviceName = "Unknown";

                            string VendorId = "";
                            string ProductId = "";
                            string SerialNumber = "";
                            getVendorIdProductIdSerialNumber(parentDeviceInstancePath, deviceInstanceId,
                                out VendorId, out ProductId, out SerialNumber);

                            blockedDeviceInfo = new BasicDeviceInfo();
                            blockedDeviceInfo.configFlags = configFlags;
                            blockedDeviceInfo.deviceClassDescription = classDescription;
                            blockedDeviceInfo.deviceClassName = className;
                            blockedDeviceInfo.deviceInstancePath = deviceInstanceId;
                            blockedDeviceInfo.deviceName = deviceName;
                            blockedDeviceInfo.deviceTypeId = deviceTypeId;
                            blockedDeviceInfo.deviceTypeStr = deviceTypeStr;
                            blockedDeviceInfo.parentDeviceInstancePath = parentDeviceInstancePath;
                            blockedDeviceInfo.ProductId = ProductId;
                            blockedDeviceInfo.SerialNumber = SerialNumber;
                            blockedDeviceInfo.Status = status;
                            blockedDeviceInfo.VendorId = VendorId;
                        }
                    }
                    else
                    {
                        LoggerUtil.DebugLog("LoadBlockedDeviceInfo : Device ID : {0} not matched",
                            deviceInstanceId);
                    }
                }
            }
            catch (Exception ex)
            {
                // The record is only assigned after all reads succeed, so an exception during them
                // leaves null as the result.
                LoggerUtil.ErrorLog("LoadBlockedDeviceInfo : Exception Caught : {0}\n{1}",
                    ex.Message, ex.StackTrace);
            }
            finally
            {
                if (handle != null)
                {
                    if (!handle.IsClosed)
                        handle.Close();
                    handle.Dispose();
                }
            }

            return blockedDeviceInfo;
        }

        #endregion
    }
    #endregion
}
