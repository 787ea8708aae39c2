/*
 * Watches volumes through WM_DEVICECHANGE and lets subscribers refuse removal of one hooked drive
 * at a time. A DetectorForm supplies the window handle that notifications are registered against,
 * and WndProc decodes the device-change messages passed to it. InitDrive raises DeviceArrived; if
 * a subscriber sets HookQueryRemove, the drive's directory is opened and registered for handle
 * notifications. A later query-remove on that handle raises QueryRemove, where Cancel refuses the
 * removal and anything else releases the hook. Volume removal raises DeviceRemoved with a drive
 * root path. The directory handle, notification handle and HookedDrive are the shared state, set
 * when hooking and cleared together by the unregister path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;
using System.Windows.Forms;


namespace FileShadow
{
    internal class DriveDetector : IDisposable
    {
        /// <summary>
        /// Raised only from InitDrive, where a subscriber can set HookQueryRemove on the arguments
        /// to have that drive hooked.
        /// </summary>
        internal event DriveDetectorEventHandler DeviceArrived;
        internal event DriveDetectorEventHandler DeviceRemoved;
        /// <summary>
        /// Raised for a query-remove or custom event on the hooked handle; a subscriber sets Cancel
        /// to keep the drive from being removed.
        /// </summary>
        internal event DriveDetectorEventHandler QueryRemove;
        
        /// <summary>
        /// Placed in Message.Result to refuse a query-remove request.
        /// </summary>
        private const Int32 BROADCAST_QUERY_DENY = 0x424D5144;
        internal const int WM_DEVICECHANGE = 0x0219;
        
        /// <summary>
        /// Window handle of the DetectorForm and the target of every RegisterDeviceNotification
        /// call. It stays IntPtr.Zero if the form could not be created.
        /// </summary>
        readonly IntPtr mRecipientHandle;
        /// <summary>
        /// Directory handle opened on the hooked drive, kept so that the unregister path can close
        /// it.
        /// </summary>
        IntPtr mDirHandle = IntPtr.Zero;
        /// <summary>
        /// Registration returned by RegisterDeviceNotification. It is nonzero only after a
        /// registration succeeded, and it is cleared on teardown.
        /// </summary>
        IntPtr mDeviceNotifyHandle = IntPtr.Zero;

        /// <summary>
        /// True only while a handle registration is held. It is false after a failed open or a
        /// failed RegisterDeviceNotification, even though HookedDrive may be set.
        /// </summary>
        internal bool IsQueryHooked
        {
            get
            {
                if (mDeviceNotifyHandle == IntPtr.Zero)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }


        /// <summary>
        /// Drive passed to the last RegisterQuery call. It is reported in QueryRemove events and
        /// reset to empty by the unregister path.
        /// </summary>
        String HookedDrive = String.Empty;

        
        /// <summary>
        /// Reading Handle makes the form create its window so the handle can be registered. If
        /// either step throws, the error is logged and mRecipientHandle stays IntPtr.Zero.
        /// </summary>
        internal DriveDetector()
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside DriveDetector @@@");
            try
            {
                DetectorForm detectorRecipient = new DetectorForm(this);
                mRecipientHandle = detectorRecipient.Handle;
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "DriveDetector : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of DriveDetector @@@");
        }


        /// <summary>
        /// Announces a drive to DeviceArrived subscribers and hooks it for removal queries if they
        /// ask for that. The drive string is passed on exactly as given.
        /// </summary>
        internal void InitDrive(String drive)
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside InitDrive @@@");
            try
            {
                // Fire event
                DriveDetectorEventHandler handler = DeviceArrived;
                // With no DeviceArrived subscriber, nothing is hooked and nothing beyond the debug
                // lines is logged.
                if (handler != null)
                {
                    var driveDetectorEventArgs = new DriveDetectorEventArgs(drive);
                    handler(this, driveDetectorEventArgs);
                    if (driveDetectorEventArgs.HookQueryRemove)
                    {
                        // Only one drive is hooked at a time. An existing registration is released
                        // first, which closes its directory handle and clears HookedDrive before
                        // the new drive is opened.
                        if (mDeviceNotifyHandle != IntPtr.Zero)
                        {
                            RegisterForDeviceChange(false, null);
                        }

                        RegisterQuery(drive);

                        AgentUtil.LoggerUtil.InfoLog("New Drive : {0} detected.", drive);
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "InitDrive : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of InitDrive @@@");
        }


        /// <summary>
        /// Releases the directory handle and the notification registration. A repeated call finds
        /// both handles zero and only resets the fields.
        /// </summary>
        public void Dispose()
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside DriveDetector.Dispose @@@");
            try
            {
                RegisterForDeviceChange(false, null);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "DriveDetector.Dispose : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of DriveDetector.Dispose @@@");
        }


        /// <summary>
        /// Acts only on WM_DEVICECHANGE. Other messages are left untouched, including m.Result as
        /// the caller set it.
        /// </summary>
        internal void WndProc(ref Message m)
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside DriveDetector.WndProc @@@");
            try
            {
                if (m.Msg == WM_DEVICECHANGE)
                {
                    // WParam carries an event code from ENUM_WM_DEVICECHANGE. LParam points at a
                    // broadcast record whose header starts with a 32-bit size followed by the
                    // 32-bit device type, the same order DEV_BROADCAST_HANDLE is filled in below.
                    switch (m.WParam.ToInt32())
                    {
                        case ENUM_WM_DEVICECHANGE.DBT_DEVICEARRIVAL:
                            // Offset 4 skips the size field to read the device type, so LParam is
                            // marshaled as a volume record only when it really is one.
                            if (Marshal.ReadInt32(m.LParam, 4) == ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_VOLUME)
                            {
                                var data = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(
                                    m.LParam,
                                    typeof(DEV_BROADCAST_VOLUME));
                                DriveMaskToLetter(data.dbcv_unitmask);
                            }
                            break;

                        case ENUM_WM_DEVICECHANGE.DBT_DEVICEQUERYREMOVE:
                        case ENUM_WM_DEVICECHANGE.DBT_CUSTOMEVENT:
                            // Handle-type records come from the registration made for the hooked
                            // directory. The event therefore reports HookedDrive instead of
                            // decoding a drive from LParam.
                            if (Marshal.ReadInt32(m.LParam, 4) == ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_HANDLE)
                            {
                                DriveDetectorEventHandler handler1 = QueryRemove;
                                // Without a QueryRemove subscriber the request is neither refused
                                // nor unhooked.
                                if (handler1 != null)
                                {
                                    var driveDetectorEventArgs = new DriveDetectorEventArgs(HookedDrive);
                                    handler1(this, driveDetectorEventArgs);
                                    // A Cancel result returns BROADCAST_QUERY_DENY to refuse the
                                    // removal. Otherwise the directory handle is closed and the
                                    // registration dropped; HookedDrive is cleared only after the
                                    // event has reported it.
                                    if (driveDetectorEventArgs.Cancel)
                                    {
                                        m.Result = (IntPtr)BROADCAST_QUERY_DENY;
                                    }
                                    else
                                    {
                                        RegisterForDeviceChange(false, null);
                                    }
                                }
                            }
                            break;

                       case ENUM_WM_DEVICECHANGE.DBT_DEVICEREMOVECOMPLETE:
                            // Volume removals are reported whether or not the volume was the
                            // hooked drive.
                            if (Marshal.ReadInt32(m.LParam, 4) == ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_VOLUME)
                            {
                                DriveDetectorEventHandler handler2 = DeviceRemoved;
                                if (handler2 != null)
                                {
                                    var h1Data = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(
                                        m.LParam,
                                        typeof(DEV_BROADCAST_VOLUME));
                                    // dbcv_unitmask holds one bit per drive letter. For mask 16
                                    // (bit 4) this yields 'E', and the event receives the root
                                    // path E:\.
                                    var driveName1 = DriveMaskToLetter(h1Data.dbcv_unitmask);

                                    var driveDetectorEventArgs = new DriveDetectorEventArgs(driveName1 + ":\\");
                                    handler2(this, driveDetectorEventArgs);
                                }
                            }
                            break;

                        // Every other event code, such as DBT_DEVNODES_CHANGED, is logged at error
                        // level and otherwise ignored. This includes arrivals and removals of
                        // non-volume devices that fall into the cases above.
                        default:
                            AgentUtil.LoggerUtil.ErrorLog(
                                "DriveDetector.WndProc : WParam field of the message : {0}",
                                m.WParam);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "DriveDetector.WndProc : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of DriveDetector.WndProc @@@");
        }


        /// <summary>
        /// Diagnostic dump of a device-change message. It logs the event name for WParam, then
        /// re-marshals LParam as the structure matching its device type and logs every field of it.
        /// Marshal failures, such as a zero LParam, are caught and logged.
        /// </summary>
        void PrintMessage(IntPtr WParam, IntPtr LParam)
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside PrintMessage @@@");
            try
            {
                AgentUtil.LoggerUtil.DebugLog("PrintMessage : WParam field of the message : {0}", WParam);

                switch(WParam.ToInt32())
                {
                    case ENUM_WM_DEVICECHANGE.DBT_CONFIGCHANGECANCELED:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_CONFIGCHANGECANCELED");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_CONFIGCHANGED:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_CONFIGCHANGED");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_CUSTOMEVENT:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_CUSTOMEVENT");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_DEVICEARRIVAL:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_DEVICEARRIVAL");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_DEVICEQUERYREMOVE:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_DEVICEQUERYREMOVE");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_DEVICEQUERYREMOVEFAILED:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_DEVICEQUERYREMOVEFAILED");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_DEVICEREMOVECOMPLETE:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_DEVICEREMOVECOMPLETE");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_DEVICEREMOVEPENDING:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_DEVICEREMOVEPENDING");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_DEVICETYPESPECIFIC:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_DEVICETYPESPECIFIC");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_DEVNODES_CHANGED:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_DEVNODES_CHANGED");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_QUERYCHANGECONFIG:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_QUERYCHANGECONFIG");
                        break;

                    case ENUM_WM_DEVICECHANGE.DBT_USERDEFINED:
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : WParam field of the message : DBT_USERDEFINED");
                        break;

                    default:
                        AgentUtil.LoggerUtil.ErrorLog(
                            "PrintMessage : WParam unknown field of the message : ",
                            WParam);
                        break;
                }

                // Only dbch_devicetype is used from this read, because the broadcast structures
                // share the same leading size and device-type fields.
                var devType = (DEV_BROADCAST_HANDLE)Marshal.PtrToStructure(LParam, typeof (DEV_BROADCAST_HANDLE));
                AgentUtil.LoggerUtil.DebugLog("PrintMessage : LParam field of the message : {0}", devType.dbch_devicetype);

                switch (devType.dbch_devicetype)
                {
                    case ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_DEVICEINTERFACE:
                        var deviceInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(LParam, typeof (DEV_BROADCAST_DEVICEINTERFACE));
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_DEVICEINTERFACE dbcc_size : {0}",
                            deviceInterface.dbcc_size);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_DEVICEINTERFACE dbcc_devicetype : {0}",
                            deviceInterface.dbcc_devicetype);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_DEVICEINTERFACE dbcc_reserved : {0}",
                            deviceInterface.dbcc_reserved);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_DEVICEINTERFACE dbcc_classguid : {0}",
                            deviceInterface.dbcc_classguid);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_DEVICEINTERFACE dbcc_name : {0}",
                            deviceInterface.dbcc_name);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_DEVICEINTERFACE dbcc_name1 : {0}",
                            deviceInterface.dbcc_name1);
                        break;

                    case ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_HANDLE:
                        var deviceHandle = (DEV_BROADCAST_HANDLE)Marshal.PtrToStructure(LParam, typeof (DEV_BROADCAST_HANDLE));
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_size : {0}",
                            deviceHandle.dbch_size);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_devicetype : {0}",
                            deviceHandle.dbch_devicetype);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_reserved : {0}",
                            deviceHandle.dbch_reserved);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_handle : {0}",
                            deviceHandle.dbch_handle);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_hdevnotify : {0}",
                            deviceHandle.dbch_hdevnotify);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_eventguid : {0}",
                            deviceHandle.dbch_eventguid);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_nameoffset : {0}",
                            deviceHandle.dbch_nameoffset);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_data : {0}",
                            deviceHandle.dbch_data);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_HANDLE dbch_data1 : {0}",
                            deviceHandle.dbch_data1);
                        break;

                    case ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_OEM:
                        var deviceOem = (DEV_BROADCAST_OEM)Marshal.PtrToStructure(LParam, typeof(DEV_BROADCAST_OEM));
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_OEM dbco_size : {0}",
                            deviceOem.dbco_size);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_OEM dbco_devicetype : {0}",
                            deviceOem.dbco_devicetype);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_OEM dbco_reserved : {0}",
                            deviceOem.dbco_reserved);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_OEM dbco_identifier : {0}",
                            deviceOem.dbco_identifier);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_OEM dbco_suppfunc : {0}",
                            deviceOem.dbco_suppfunc);
                        break;

                    case ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_PORT:
                        var devicePort = (DEV_BROADCAST_PORT)Marshal.PtrToStructure(LParam, typeof(DEV_BROADCAST_PORT));
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_PORT dbcp_size : {0}",
                            devicePort.dbcp_size);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_PORT dbcp_devicetype : {0}",
                            devicePort.dbcp_devicetype);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_PORT dbcp_reserved : {0}",
                            devicePort.dbcp_reserved);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_PORT dbcp_name : {0}",
                            devicePort.dbcp_name);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_PORT dbcp_name1 : {0}",
                            devicePort.dbcp_name1);
                        break;

                    case ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_VOLUME:
                        var deviceVolume = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(LParam, typeof(DEV_BROADCAST_VOLUME));
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_VOLUME dbcv_size : {0}",
                            deviceVolume.dbcv_size);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_VOLUME dbcv_devicetype : {0}",
                            deviceVolume.dbcv_devicetype);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_VOLUME dbcv_reserved : {0}",
                            deviceVolume.dbcv_reserved);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_VOLUME dbcv_unitmask : {0}",
                            deviceVolume.dbcv_unitmask);
                        AgentUtil.LoggerUtil.InfoLog(
                            "PrintMessage : DEV_BROADCAST_VOLUME dbcv_flags : {0}",
                            deviceVolume.dbcv_flags);
                        break;

                    default:
                        AgentUtil.LoggerUtil.ErrorLog(
                            "PrintMessage : LParam unknown field of the message : ",
                            devType.dbch_devicetype);
                        break;
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "PrintMessage : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of PrintMessage @@@");
        }


        /// <summary>
        /// HookedDrive is recorded even when the directory could not be opened.
        /// RegisterForDeviceChange reports failure only by leaving mDeviceNotifyHandle zero, so
        /// IsQueryHooked is what tells whether the hook took.
        /// </summary>
        void RegisterQuery(String drive)
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside RegisterQuery @@@");
            try
            {
                RegisterForDeviceChange(drive);
                HookedDrive = drive;
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "RegisterQuery : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of RegisterQuery @@@");
        }


        /// <summary>
        /// Opens dirPath through Native.OpenDirectory and registers the resulting handle for
        /// notifications sent to the detector window. On a zero handle it clears
        /// mDeviceNotifyHandle and returns without changing mDirHandle.
        /// </summary>
        void RegisterForDeviceChange(String dirPath)
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside RegisterForDeviceChange @@@");
            try
            {
                IntPtr handle = Native.OpenDirectory(dirPath);

                if (handle == IntPtr.Zero)
                {
                    mDeviceNotifyHandle = IntPtr.Zero;
                    return;
                }

                mDirHandle = handle;

                var hInterface = new DEV_BROADCAST_HANDLE();
                hInterface.dbch_devicetype = ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_HANDLE;
                hInterface.dbch_reserved = 0;
                hInterface.dbch_nameoffset = 0;
                hInterface.dbch_handle = handle;
                hInterface.dbch_hdevnotify = IntPtr.Zero;

                // dbch_size must already hold the marshaled size when the structure is copied to
                // unmanaged memory. The size is therefore measured on the value and then written
                // back into it.
                int iSize = Marshal.SizeOf(hInterface);
                hInterface.dbch_size = iSize;

                IntPtr ipHandle = Marshal.AllocHGlobal(iSize);
                Marshal.StructureToPtr(hInterface, ipHandle, true);

                // Flags 0 makes mRecipientHandle a window handle, so notifications arrive as
                // WM_DEVICECHANGE messages. A zero return leaves IsQueryHooked false.
                mDeviceNotifyHandle = Native.RegisterDeviceNotification(
                    mRecipientHandle, 
                    ipHandle, 
                    0);
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "RegisterForDeviceChange : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of RegisterForDeviceChange @@@");
        }


        /// <summary>
        /// With register true, it builds the same handle registration for an already open
        /// SafeFileHandle, without recording that handle in mDirHandle; a null fileHandle then
        /// throws and is only logged. With register false, it is the one teardown path, used by
        /// InitDrive, Dispose and WndProc.
        /// </summary>
        void RegisterForDeviceChange(bool register, SafeFileHandle fileHandle)
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside RegisterForDeviceChange @@@");
            try
            {
                if (register)
                {
                    var hInterface = new DEV_BROADCAST_HANDLE();
                    hInterface.dbch_devicetype = ENUM_DBCH_DEVICETYPE.DBT_DEVTYP_HANDLE;
                    hInterface.dbch_reserved = 0;
                    hInterface.dbch_nameoffset = 0;
                    hInterface.dbch_handle = fileHandle.DangerousGetHandle();
                    hInterface.dbch_hdevnotify = IntPtr.Zero;

                    int iSize = Marshal.SizeOf(hInterface);
                    hInterface.dbch_size = iSize;

                    IntPtr ipHandle = Marshal.AllocHGlobal(iSize);
                    Marshal.StructureToPtr(hInterface, ipHandle, true);

                    mDeviceNotifyHandle = Native.RegisterDeviceNotification(
                        mRecipientHandle, 
                        ipHandle, 
                        0);
                }
                else
                {
                    // Each handle is released only if set, and then all three fields are reset
                    // together. Teardown can therefore run on a detector that holds no hook.
                    if (mDirHandle != IntPtr.Zero)
                    {
                        Native.CloseDirectoryHandle(mDirHandle);
                    }
                    if (mDeviceNotifyHandle != IntPtr.Zero)
                    {
                        Native.UnregisterDeviceNotification(mDeviceNotifyHandle);
                    }

                    mDeviceNotifyHandle = IntPtr.Zero;
                    mDirHandle = IntPtr.Zero;
                    HookedDrive = String.Empty;
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "RegisterForDeviceChange : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of RegisterForDeviceChange @@@");
        }


        /// <summary>
        /// Returns the letter for the highest set bit of mask by counting how many halvings mask/2
        /// needs to reach zero. For mask 16, the halvings run 8, 4, 2, 1, 0, giving cnt 4 and 'E'.
        /// Masks 0 and 1 both give 'A'. A highest bit of 26 or above, including a negative mask,
        /// gives '?'.
        /// </summary>
        static Char DriveMaskToLetter(int mask)
        {
            Char driveLetter = (Char)0;
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside DriveMaskToLetter @@@");
            try
            {
                string drvs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                int cnt = 0;
                int pom = mask / 2;
                while (pom != 0)
                {
                    pom = pom / 2;
                    cnt++;
                }

                if (cnt < drvs.Length)
                {
                    driveLetter = drvs[cnt];
                }
                else
                {
                    driveLetter = '?';
                }
            }
            catch (Exception e)
            {
                AgentUtil.LoggerUtil.ErrorLog(
                    "DriveMaskToLetter : Exception caught : {0}\n{1}", 
                    e.Message, 
                    e.StackTrace);

            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of DriveMaskToLetter @@@");

            return driveLetter;
        }
    }
}
