/*
 * Maps a volume GUID path to the physical disk that holds it, and then to that disk's Plug and
 * Play device ID. GetDiskNumber opens the volume through CreateFileA, asks DeviceIoControl for the
 * volume's disk extents and reads the disk number of the first extent. GetDeviceInstancePath calls
 * GetDiskNumber and looks that number up over WMI as the Index of a Win32_DiskDrive row, returning
 * the row's PNPDeviceID. Both methods log and swallow errors and signal failure through the return
 * value: UInt32.MaxValue for the disk number and an empty string for the path.
 */
using System;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    class VolumeToDiskUtil
    {
        /// <summary>
        /// Mirrors the native disk extent record; the fields must keep this order and these types
        /// because PtrToStructure copies the native bytes by layout.
        /// </summary>
        private struct DISK_EXTENT
        {
            public UInt32 DiskNumber;
            public UInt64 StartingOffset;
            public UInt64 ExtentLength;
        }

        /// <summary>
        /// The array is marshaled as exactly one inline element (SizeConst = 1), so Marshal.SizeOf
        /// of this struct gives a buffer with room for a single extent.
        /// </summary>
        private struct VOLUME_DISK_EXTENTS
        {
            public UInt32 NumberOfDiskExtents;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public DISK_EXTENT[] Extent;
        }

        /// <summary>
        /// Win32 flag and control-code values, passed unchanged to CreateFileA and DeviceIoControl
        /// below.
        /// </summary>
        private static uint FILE_FLAG_OVERLAPPED = 0x40000000;
        private static uint FILE_SHARE_READ = 0x00000001;
        private static uint FILE_SHARE_WRITE = 0x00000002;
        private static uint GENERIC_READ = 0x80000000;
        private static uint IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS = 0x00560000;
        private static uint OPEN_EXISTING = 3;

        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error read the error code this call leaves,
        /// which GetDiskNumber uses to decide success; the path is passed as an ANSI string.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileA", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern IntPtr CreateFileA(
                                    [MarshalAs(UnmanagedType.LPStr)] string lpFileName,
                                    uint dwDesiredAccess,
                                    uint dwShareMode,
                                    IntPtr lpSecurityAttributes,
                                    uint dwCreationDisposition,
                                    uint dwFlagsAndAttributes,
                                    IntPtr hTemplateFile
                                    );

        /// <summary>
        /// Called with no input buffer and no OVERLAPPED pointer; lpBytesReturned receives the
        /// count of bytes written to the output buffer.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern Boolean DeviceIoControl(
                                                IntPtr hDevice,
                                                uint dwIoControlCode,
                                                IntPtr lpInBuffer,
                                                uint nInBufferSize,
                                                IntPtr lpOutBuffer,
                                                uint nOutBufferSize,
                                                ref uint lpBytesReturned,
                                                IntPtr lpOverlapped
                                                );

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern Boolean CloseHandle(IntPtr hObject);

        public static String GetDeviceInstancePath(String vGuid)
        {
            String dip = String.Empty;
            String queryStr = String.Empty;
            UInt32 diskNumber = UInt32.MaxValue;
            System.Management.ManagementScope scope = null;
            System.Management.ManagementObjectSearcher searcher = null;
            System.Management.ObjectQuery query = null;
            try
            {
                // A failed lookup returns UInt32.MaxValue, and the query below still runs with
                // Index=4294967295; if no row matches, dip stays empty.
                diskNumber = GetDiskNumber(vGuid);

                scope = new System.Management.ManagementScope(@"\\.\ROOT\CIMV2");

                queryStr = String.Format("SELECT * FROM Win32_DiskDrive WHERE Index={0}", diskNumber);

                query = new System.Management.ObjectQuery(queryStr);

                searcher = new System.Management.ManagementObjectSearcher(scope, query);
                // If several rows match, each one overwrites dip, so the last row's PNPDeviceID is
                // returned.
                foreach (System.Management.ManagementObject WmiObject in searcher.Get())
                {
                    dip = Convert.ToString(WmiObject["PNPDeviceID"]);
                }
                LoggerUtil.InfoLog("GetDeviceInstancePath : Device instance path : {0}", dip);
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed; the caller gets whatever dip held, which is
                // empty unless the loop had already set it.
                LoggerUtil.ErrorLog("GetDeviceInstancePath : Exception caught : {0}", e.Message);
            }
            return dip;
        }

        /// <summary>
        /// Returns the disk number for the given volume path, or UInt32.MaxValue when opening the
        /// volume or the extent query fails or throws.
        /// </summary>
        public static UInt32 GetDiskNumber(String vGuid)
        {
            UInt32 diskNum = UInt32.MaxValue;
            UInt32 byteReturned = 0;
            int lastErrorCode = 0;
            String volumeGUID = String.Empty;
            IntPtr handle = System.IntPtr.Zero;
            IntPtr buffer = System.IntPtr.Zero;
            bool isIoControlSuccessful = false;

            VOLUME_DISK_EXTENTS vDiskExtents = new VOLUME_DISK_EXTENTS();

            try
            {
                // Every '?' becomes '.' and one '.' is appended, so an input of \\?\V becomes
                // \\.\V. before CreateFileA opens it.
                volumeGUID = vGuid.Replace("?", ".");
                volumeGUID = volumeGUID + '.';

                handle = CreateFileA(volumeGUID,
                                     GENERIC_READ,
                                     FILE_SHARE_READ | FILE_SHARE_WRITE,
                                     IntPtr.Zero, OPEN_EXISTING,
                                     FILE_FLAG_OVERLAPPED,
                                     IntPtr.Zero);

                // Success is judged by the thread's last Win32 error rather than by the returned
                // handle, so this read has to come right after CreateFileA, before another call
                // can change that error.
                lastErrorCode = Marshal.GetLastWin32Error();
                if (lastErrorCode == 0)
                {
                    LoggerUtil.InfoLog("GetDiskNumber : Volumes handle retrieved successfully");

                    // The unmanaged buffer is sized to the struct's marshaled size, which is one
                    // extent's worth; it is freed below after the struct has been copied out.
                    buffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(vDiskExtents));

                    isIoControlSuccessful = DeviceIoControl(
                                                            handle, 
                                                            IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS,
                                                            IntPtr.Zero, 
                                                            0, 
                                                            buffer, 
                                                            (UInt32)Marshal.SizeOf(vDiskExtents),
                                                            ref byteReturned, 
                                                            IntPtr.Zero
                                                            );
                    if (isIoControlSuccessful)
                    {
                        LoggerUtil.InfoLog("GetDiskNumber : Volume's disk information retrieved successfully");
                        // Copies the native bytes into a managed struct; this has to happen before
                        // FreeCoTaskMem releases the buffer.
                        vDiskExtents = (VOLUME_DISK_EXTENTS)Marshal.PtrToStructure(buffer, typeof(VOLUME_DISK_EXTENTS));
                        // Only the first extent's disk is reported.
                        diskNum = vDiskExtents.Extent[0].DiskNumber;
                    }
                    else
                    {
                        lastErrorCode = Marshal.GetLastWin32Error();
                        LoggerUtil.ErrorLog("GetDiskNumber : Failed Getting volume's disk information, win32 error code : {0}", Marshal.GetLastWin32Error());
                    }
                    // The buffer and the handle are released whether or not the IOCTL succeeded.
                    Marshal.FreeCoTaskMem(buffer);
                    CloseHandle(handle);
                    LoggerUtil.InfoLog("GetDiskNumber : Disk Number : {0}", diskNum);
                }
                else
                {
                    LoggerUtil.ErrorLog("GetDiskNumber : CreateFile Failed with Win32 error code : {0}", lastErrorCode);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; diskNum keeps UInt32.MaxValue unless the
                // extent had already been read.
                LoggerUtil.ErrorLog("GetDiskNumber : Exception caught : {0}", e.Message);
            }
            return diskNum;
        }
    }
}
