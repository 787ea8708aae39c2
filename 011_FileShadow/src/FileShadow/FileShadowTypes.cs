using System;
using System.IO;
using System.Collections.Generic;
using AgentUtil;

namespace FileShadow
{
    /// <summary>
    /// State of a file's shadow copy (LST, RST) and of its record (STS); sent as numbers.
    /// </summary>
    public enum FileStatus
    {
        YetToStart,
        Rejected,
        Waiting,
        Ready,
        InProgress,
        Success,
        Error,
        Canceled
    }

    /// <summary>
    /// The Win32 error codes that a failed copy reports (the low word of the exception's HResult).
    /// </summary>
    public enum ErrorCode
    {
        INCORRECT_FUNCTION = 1,
        FILE_NOT_FOUND = 2,
        PATH_NOT_FOUND = 3,
        CANNOT_OPEN_THE_FILE = 4,
        ACCESS_DENIED = 5,
        INVALID_HANDLE = 6,
        INSUFFICIENT_MEMORY = 8,
        FILE_IN_USE = 32
    }

    /// <summary>
    /// The file event that produced a record (ET), as WatcherChangeTypes numbers them.
    /// </summary>
    public enum FileType
    {
        Created = 1,
        Deleted = 2,
        Changed = 4,
        Renamed = 8
    }

    /// <summary>
    /// The command the agent service starts FileShadow with (first argument).
    /// </summary>
    public enum Command
    {
        FileShadow_Start = 1,
        FileShadow_Stop = 2
    }

    /// <summary>
    /// The device lists of a whitelist file (keys of WHITELISTTODEVICE).
    /// </summary>
    public enum WhiteListType
    {
        TRUSTED = 1
    }

    /// <summary>
    /// State shared by the policy, the records and the start.
    /// </summary>
    static class GlobalData
    {
        public static PolicySettings DevicePolicy = new PolicySettings();
        public static List<string> Arguments = new List<string>();
        public static ralleTix.ConnectToSharedFolder ConnectToSharedFolder = null;

        public static DateTime MilliSecondsToDateTime(string milliseconds)
        {
            return GlobalVariables.MilliSecondsToDateTime(milliseconds);
        }

        public static string ConvertToI18NKey(string key)
        {
            return I18Handler.ConvertToI18NKey(key);
        }
    }

    static class FileHelper
    {
        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
