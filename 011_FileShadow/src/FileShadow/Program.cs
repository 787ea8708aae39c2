using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AgentUtil;

namespace FileShadow
{
    /// <summary>
    /// FileShadow.exe &lt;command&gt;: stop run, posts the records kept from earlier watches.
    /// FileShadow.exe &lt;command&gt; &lt;drive root&gt; [&lt;device instance path&gt;]: watch run, copies the
    /// files written to the drive into the shadow folders until the drive is removed, then keeps
    /// the records for the next stop run.
    /// </summary>
    static class Program
    {
        internal static Policy policy = null;
        internal static FileData fileData = null;
        internal static DriveDetector detector = null;
        private static FileSystemWatcher watcher = null;

        [STAThread]
        static void Main(string[] args)
        {
            GlobalVariables.Initialize();
            GlobalVariables.LoadGlobalVariablesJSON();
            GlobalVariables.logFilePath = GlobalVariables.agentDirectoryPath + @"logs\";
            GlobalVariables.logFileName = AgentConstants.LOG_FILE_SHADOW;
            LoggerUtil.initialize();
            GlobalData.Arguments = args.ToList();

            try
            {
                if (args.Length == 1)
                {
                    foreach (FileData storedFileData in FileData.LoadJSON())
                    {
                        storedFileData.CreateShadowPath();
                        storedFileData.Exit();
                    }
                }
                else if (args.Length > 1)
                {
                    policy = Policy.LoadJSON(GlobalVariables.agentDirectoryPath + @"device\fs\") ?? new Policy();
                    policy.ProcessFileAccessSettings();
                    policy.ProcessFileShadowSettings();

                    using (detector = new DriveDetector())
                    {
                        detector.DeviceArrived += OnDeviceArrived;
                        detector.QueryRemove += OnDriveRemoved;
                        detector.DeviceRemoved += OnDriveRemoved;
                        detector.InitDrive(args[1]);
                        if (watcher != null)
                        {
                            Application.Run();
                        }
                    }
                }
                else
                {
                    LoggerUtil.ErrorLog("Main : Usage : FileShadow.exe <command> [<drive root> [<device instance path>]]");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Main : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.uninitialize();
        }

        /// <summary>
        /// Starts the shadowing of a drive when its policy enables it.
        /// </summary>
        static void OnDeviceArrived(object sender, DriveDetectorEventArgs e)
        {
            FileData newFileData = new FileData
            {
                DeviceLetter = e.Drive,
                ConnectionTime = GlobalVariables.CurrentTimeInString(),
                ComputerName = GlobalVariables.computerName,
                ResourceID = GlobalVariables.agentResourceID
            };
            BasicDeviceInfo device = null;
            if (GlobalData.Arguments.Count > 2)
            {
                newFileData.DeviceInstancePath = GlobalData.Arguments[2];
                device = DeviceHelper.LoadBlockedDeviceInfo(GlobalData.Arguments[2]);
            }
            if (device != null)
            {
                newFileData.ParentDeviceInstancePath = device.parentDeviceInstancePath;
                newFileData.VendorId = device.VendorId;
                newFileData.ProductId = device.ProductId;
                newFileData.SerialNumber = device.SerialNumber;
                newFileData.DeviceName = device.deviceName;
            }
            else
            {
                // The drive's own name: "E:\" gives "E", a folder standing in for a drive its name.
                string root = e.Drive.TrimEnd('\\', '/');
                newFileData.DeviceName = Path.GetFileName(root) != string.Empty ? Path.GetFileName(root) : root.TrimEnd(':');
            }
            UserUtil.GetUserDetails(out newFileData.UserName, out newFileData.UserDomainName);

            GlobalData.DevicePolicy = policy.LoadPolicySettings(newFileData);
            if (!GlobalData.DevicePolicy.EnableFileShadow)
            {
                LoggerUtil.InfoLog("OnDeviceArrived : File shadowing is not enabled for " + e.Drive);
                return;
            }
            GlobalData.DevicePolicy.PrintPolicy();
            // The remote folder is known only once a share has connected.
            GlobalData.DevicePolicy.LoadInputCredentialFromServer();
            newFileData.CreateShadowPath();
            fileData = newFileData;

            watcher = new FileSystemWatcher(e.Drive);
            watcher.IncludeSubdirectories = GlobalData.DevicePolicy.IncludeSubdirectories;
            watcher.Created += OnFileEvent;
            watcher.Changed += OnFileEvent;
            watcher.EnableRaisingEvents = true;
            e.HookQueryRemove = true;
        }

        static void OnFileEvent(object sender, FileSystemEventArgs e)
        {
            if (Directory.Exists(e.FullPath))
            {
                return;
            }
            ShadowFile(fileData, e.FullPath, e.ChangeType == WatcherChangeTypes.Created ? FileType.Created : FileType.Changed);
        }

        /// <summary>
        /// Copies one file of the drive to the local shadow folder and, once a share is connected,
        /// to the remote one; a file the policy excludes, that is too large, or hidden when hidden
        /// files are not shadowed is only recorded as rejected.
        /// </summary>
        internal static void ShadowFile(FileData data, string sourcePath, FileType fileType)
        {
            // One file at a time: the watcher reports a file's creation and changes on several
            // threads, and two copies to the same shadow file would collide.
            lock (data)
            {
                CopyFile(data, sourcePath, fileType);
            }
        }

        private static void CopyFile(FileData data, string sourcePath, FileType fileType)
        {
            File_Info fileInfo = new File_Info(sourcePath, fileType);
            fileInfo.UpdateFileLength();
            PolicySettings settings = GlobalData.DevicePolicy;
            string relativePath = sourcePath.Substring(data.DeviceLetter.TrimEnd('\\', '/').Length).TrimStart('\\', '/');
            string relativeFolder = Path.GetDirectoryName(relativePath);
            try
            {
                bool isHidden = (File.GetAttributes(sourcePath) & FileAttributes.Hidden) == FileAttributes.Hidden;
                if (settings.FileExtensionsExclude.Contains(fileInfo.Extension)
                    || (!string.IsNullOrEmpty(fileInfo.FileLength) && long.Parse(fileInfo.FileLength) > settings.FileSizeLimit * 1024L)
                    || (isHidden && !settings.IncludeHiddenFiles))
                {
                    fileInfo.LocalShadowStatus = FileStatus.Rejected;
                }
                else
                {
                    fileInfo.LocalShadowPath = data.LocalShadowPath + relativePath;
                    FileHelper.CreateDirectory(data.LocalShadowPath + relativeFolder);
                    File.Copy(sourcePath, fileInfo.LocalShadowPath, true);
                    fileInfo.LocalShadowStatus = FileStatus.Success;
                }
            }
            catch (Exception ex)
            {
                fileInfo.LocalShadowStatus = FileStatus.Error;
                fileInfo.LastErrorCode = (ErrorCode)(ex.HResult & 0xFFFF);
                LoggerUtil.ErrorLog("ShadowFile : Local copy of " + sourcePath + " failed : " + ex.Message);
            }

            if (fileInfo.LocalShadowStatus == FileStatus.Success && !string.IsNullOrEmpty(settings.RemoteShadowPath))
            {
                try
                {
                    fileInfo.RemoteShadowPath = data.RemoteShadowPath + relativePath;
                    FileHelper.CreateDirectory(data.RemoteShadowPath + relativeFolder);
                    File.Copy(sourcePath, fileInfo.RemoteShadowPath, true);
                    fileInfo.RemoteShadowStatus = FileStatus.Success;
                }
                catch (Exception ex)
                {
                    fileInfo.RemoteShadowStatus = FileStatus.Error;
                    fileInfo.LastErrorCode = (ErrorCode)(ex.HResult & 0xFFFF);
                    LoggerUtil.ErrorLog("ShadowFile : Remote copy of " + sourcePath + " failed : " + ex.Message);
                }
            }

            if (fileInfo.LocalShadowStatus == FileStatus.Rejected)
            {
                data.RejectedFiles[sourcePath] = fileInfo;
            }
            else if (fileInfo.LocalShadowStatus == FileStatus.Error || fileInfo.RemoteShadowStatus == FileStatus.Error)
            {
                data.FailedFiles[sourcePath] = fileInfo;
            }
            else if (fileInfo.RemoteShadowStatus == FileStatus.Success)
            {
                data.RemoteSuccessFiles[sourcePath] = fileInfo;
            }
            else
            {
                data.LocalSuccessFiles[sourcePath] = fileInfo;
            }
            LoggerUtil.InfoLog("ShadowFile : " + sourcePath + " : local " + fileInfo.LocalShadowStatus + " : remote " + fileInfo.RemoteShadowStatus);
        }

        /// <summary>
        /// The watched drive is going away (or is gone): the watch ends and the records are kept.
        /// DeviceRemoved comes for every volume, so only the watched one counts.
        /// </summary>
        static void OnDriveRemoved(object sender, DriveDetectorEventArgs e)
        {
            if (fileData == null || string.Compare(e.Drive, fileData.DeviceLetter, true) != 0)
            {
                return;
            }
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
            lock (fileData)
            {
                fileData.TerminationTime = GlobalVariables.CurrentTimeInString();
                fileData.Exit();
            }
            fileData = null;
            Application.ExitThread();
        }
    }
}
