using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FileShadow
{
    /// <summary>
    /// Listeners may set the event's HookQueryRemove and Cancel fields, so the sender reads them
    /// back after raising the event.
    /// </summary>
    internal delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    /// <summary>
    /// A drive that arrives, is asked to be removed, or is removed. A DeviceArrived listener sets
    /// HookQueryRemove to be asked before removal; a QueryRemove listener sets Cancel to refuse it.
    /// </summary>
    internal class DriveDetectorEventArgs : EventArgs
    {
        public string Drive;
        public bool HookQueryRemove;
        public bool Cancel;

        public DriveDetectorEventArgs(string drive)
        {
            Drive = drive;
        }
    }

    /// <summary>
    /// The hidden window that receives WM_DEVICECHANGE for the detector; it is never shown.
    /// </summary>
    internal class DetectorForm : Form
    {
        private readonly DriveDetector detector;

        public DetectorForm(DriveDetector detector)
        {
            this.detector = detector;
            // The form is kept out of the taskbar, because it only exists to receive messages.
            ShowInTaskbar = false;
        }

        protected override void WndProc(ref Message m)
        {
            // The base handles the message first, and then the detector sees it. Without a
            // detector, only the base runs.
            base.WndProc(ref m);
            if (detector != null)
            {
                detector.WndProc(ref m);
            }
        }
    }

    /// <summary>
    /// These layouts mirror the native device broadcast headers, which are read from the message's
    /// pointer. Field order and sizes must not change. Bit 0 of dbcv_unitmask stands for drive A.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DEV_BROADCAST_VOLUME
    {
        public int dbcv_size;
        public int dbcv_devicetype;
        public int dbcv_reserved;
        public int dbcv_unitmask;
        public short dbcv_flags;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DEV_BROADCAST_HANDLE
    {
        public int dbch_size;
        public int dbch_devicetype;
        public int dbch_reserved;
        public IntPtr dbch_handle;
        public IntPtr dbch_hdevnotify;
        public Guid dbch_eventguid;
        public int dbch_nameoffset;
        /// <summary>
        /// These two bytes are the start of the variable-length data that follows the header.
        /// </summary>
        public byte dbch_data;
        public byte dbch_data1;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DEV_BROADCAST_OEM
    {
        public int dbco_size;
        public int dbco_devicetype;
        public int dbco_reserved;
        public int dbco_identifier;
        public int dbco_suppfunc;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DEV_BROADCAST_PORT
    {
        public int dbcp_size;
        public int dbcp_devicetype;
        public int dbcp_reserved;
        /// <summary>
        /// These two chars are the start of the name, which runs past the struct's end.
        /// </summary>
        public char dbcp_name;
        public char dbcp_name1;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DEV_BROADCAST_DEVICEINTERFACE
    {
        public int dbcc_size;
        public int dbcc_devicetype;
        public int dbcc_reserved;
        public Guid dbcc_classguid;
        /// <summary>
        /// These two chars are the start of the device name, which runs past the struct's end.
        /// </summary>
        public char dbcc_name;
        public char dbcc_name1;
    }

    /// <summary>
    /// The kernel32 and user32 calls that hook a drive for removal notices.
    /// </summary>
    internal static class Native
    {
        private const uint FILE_SHARE_READ = 1;
        private const uint FILE_SHARE_WRITE = 2;
        private const uint OPEN_EXISTING = 3;
        /// <summary>
        /// CreateFile opens a directory handle only with this flag.
        /// </summary>
        private const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint UnregisterDeviceNotification(IntPtr handle);

        /// <summary>
        /// A handle on the directory (the drive's root), IntPtr.Zero when it can't be opened.
        /// </summary>
        public static IntPtr OpenDirectory(string dirPath)
        {
            // An access value of 0 asks for no read or write; the handle only serves for
            // notifications. Read and write sharing leaves the drive usable by others.
            IntPtr handle = CreateFile(dirPath, 0, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_BACKUP_SEMANTICS, IntPtr.Zero);
            // The invalid-handle value -1 is mapped to IntPtr.Zero, so callers check for Zero
            // only.
            return handle == new IntPtr(-1) ? IntPtr.Zero : handle;
        }

        public static bool CloseDirectoryHandle(IntPtr handle)
        {
            return CloseHandle(handle);
        }
    }
}
