/*
 * Holds one tracked file's record (source path, name, extension, size, timestamp, local and remote
 * shadow paths and statuses, overall status and remarks) and serializes it to JSON under short
 * property names. The constructors fill the path-derived fields and stamp the time, and
 * UpdateFileLength refreshes the size from disk. SetStatusAndRemarks should run after
 * LocalShadowStatus, RemoteShadowStatus and LastErrorCode are set, because it derives Status and
 * Remarks from them and fills blank shadow paths with "-". Each method catches and logs its own
 * exceptions instead of throwing, so a failure can leave fields partly updated.
 */
namespace FileShadow
{
    using Newtonsoft.Json;
    using System;
    using System.Globalization;
    using System.IO;

    public class File_Info
    {
        [JsonProperty("ET")]
        public FileType EventType;
        /// <summary>
        /// Marked JsonIgnore, so it is not written out, and a deserialized record holds the enum's
        /// default value here until a caller sets it.
        /// </summary>
        [JsonIgnore]
        public ErrorCode LastErrorCode;
        /// <summary>
        /// Stored without the leading dot and lowercased, so it can be matched directly against the
        /// policy's excluded-extension list in SetStatusAndRemarks.
        /// </summary>
        [JsonProperty("EXT")]
        public string Extension = string.Empty;
        /// <summary>
        /// A decimal byte count kept as text; empty means unknown, and SetStatusAndRemarks parses
        /// it with long.Parse when a rejected file is checked against the size limit.
        /// </summary>
        [JsonProperty("FL")]
        public string FileLength = string.Empty;
        [JsonProperty("FN")]
        public string FileName = string.Empty;
        /// <summary>
        /// Set from the agent's current-time string when the record is built, not from the file
        /// system's timestamp.
        /// </summary>
        [JsonProperty("MT")]
        public string LastModifiedTime = string.Empty;
        [JsonProperty("LP")]
        public string LocalShadowPath = string.Empty;
        [JsonProperty("LST")]
        public FileStatus LocalShadowStatus = FileStatus.YetToStart; 
        [JsonProperty("RM")]
        public string Remarks = string.Empty;
        [JsonProperty("RP")]
        public string RemoteShadowPath = string.Empty;
        [JsonProperty("RST")]
        public FileStatus RemoteShadowStatus = FileStatus.YetToStart; 
        [JsonProperty("SP")]
        public string SourceFilePath = string.Empty;
        [JsonProperty("STS")]
        public FileStatus Status = FileStatus.YetToStart; 

        /// <summary>
        /// Leaves every field at its initializer; Newtonsoft.Json uses a public parameterless
        /// constructor when rebuilding a record from JSON.
        /// </summary>
        public File_Info()
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside File_Info @@@");
            AgentUtil.LoggerUtil.DebugLog("@@@ End of File_Info @@@");
        }

        /// <summary>
        /// Derives name and extension from the path, e.g. "C:\Docs\Report.PDF" gives FileName
        /// "Report.PDF" and Extension "pdf"; FileLength stays empty until UpdateFileLength runs.
        /// </summary>
        public File_Info(string srcPath, FileType fileType)
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside File_Info @@@");
            try
            {
                SourceFilePath = srcPath;
                FileName = Path.GetFileName(srcPath);
                // A path with no extension yields an empty Extension, which then matches no
                // excluded extension.
                Extension = Path.GetExtension(srcPath).TrimStart(new char[] { '.' }).ToLowerInvariant().Trim();
                EventType = fileType;
                UpdateLastModifiedTime();
            }
            catch (Exception exception)
            {
                AgentUtil.LoggerUtil.ErrorLog("File_Info : Exception Caught : {0}\n{1}",
                new object[] 
                { 
                    exception.Message, exception.StackTrace
                });
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of File_Info @@@");
        }

        /// <summary>
        /// Same as the two-argument constructor but also takes the length; it must be a plain
        /// base-10 integer if the record may later be rejected, since SetStatusAndRemarks parses
        /// it.
        /// </summary>
        public File_Info(string srcPath, FileType fileType, string Length)
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside File_Info @@@");
            try
            {
                SourceFilePath = srcPath;
                FileName = Path.GetFileName(srcPath);
                Extension = Path.GetExtension(srcPath).TrimStart(new char[] { '.' }).ToLowerInvariant().Trim();
                EventType = fileType;
                FileLength = Length;
                UpdateLastModifiedTime();
            }
            catch (Exception exception)
            {
                AgentUtil.LoggerUtil.ErrorLog("File_Info : Exception Caught : {0}\n{1}",
                new object[] 
                { 
                    exception.Message, exception.StackTrace
                });
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of File_Info @@@");
        }

        /// <summary>
        /// Called last in both constructors, so a failure here cannot stop the path fields from
        /// being filled.
        /// </summary>
        private void UpdateLastModifiedTime()
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside UpdateLastModifiedTime @@@");
            try
            {
                LastModifiedTime = AgentUtil.GlobalVariables.CurrentTimeInString();
            }
            catch (Exception exception)
            {
                AgentUtil.LoggerUtil.ErrorLog("UpdateLastModifiedTime : Exception Caught : {0}\n{1}",
                new object[] 
                { 
                    exception.Message, exception.StackTrace
                });
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of UpdateLastModifiedTime @@@");
        }

        /// <summary>
        /// Maps the local status, plus the remote status and error code when relevant, to an
        /// overall Status and a localization key; every branch sets both before the key is turned
        /// into Remarks.
        /// </summary>
        public void SetStatusAndRemarks()
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside SetStatusAndRemarks @@@");
            try
            {
                string key;
                if (LocalShadowStatus == FileStatus.YetToStart)
                {
                    Status = FileStatus.YetToStart;
                    key = "smp.agent.fs.YET_TO_START";
                }
                else if (LocalShadowStatus == FileStatus.Rejected)
                {
                    Status = FileStatus.Rejected;
                    // The extension check comes first, so a file that is both excluded and
                    // oversized is reported as excluded.
                    if (GlobalData.DevicePolicy.FileExtensionsExclude.Contains(Extension))
                    {
                        key = "smp.agent.fs.FILE_EXTENSION_EXCLUDED";
                    }
                    else if ((!string.IsNullOrEmpty(FileLength)) && ((long.Parse(FileLength)) > (GlobalData.DevicePolicy.FileSizeLimit * 1024L)))
                    {
                        key = "smp.agent.fs.FILE_SIZE_EXCEEDED";
                    }
                    else
                    {
                        // Rejected with a known size within the limit, or with no size at all, and
                        // an allowed extension.
                        key = "smp.agent.fs.UNKNOWN_FILE";
                    }
                }
                else if (LocalShadowStatus == FileStatus.Waiting)
                {
                    Status = FileStatus.Waiting;
                    key = "smp.agent.fs.WAIT";
                }
                else if (LocalShadowStatus == FileStatus.Ready)
                {
                    Status = FileStatus.Ready;
                    key = "smp.agent.fs.READY";
                }
                else if (LocalShadowStatus == FileStatus.InProgress)
                {
                    Status = FileStatus.InProgress;
                    key = "smp.agent.fs.LOCAL_INPROGRESS_REMOTE_PENDING";
                }
                else if (LocalShadowStatus == FileStatus.Success)
                {
                    // Once the local copy has succeeded, the overall status follows the remote
                    // copy, and only a remote Success makes the whole record Success.
                    if (RemoteShadowStatus == FileStatus.InProgress)
                    {
                        Status = FileStatus.InProgress;
                        key = "smp.agent.fs.LOCAL_SUCCESS_REMOTE_IN_PROGRESS";
                    }
                    else if (RemoteShadowStatus == FileStatus.Success)
                    {
                        Status = FileStatus.Success;
                        key = "smp.agent.fs.SUCCESS";
                    }
                    else if (RemoteShadowStatus == FileStatus.Error)
                    {
                        // A remote failure still reports the record as InProgress; only the
                        // remarks carry which error code was last seen.
                        Status = FileStatus.InProgress;
                        switch (LastErrorCode)
                        {
                            case ErrorCode.INCORRECT_FUNCTION:
                                key = "smp.agent.fs.LS_RF_INCORRECT_FUNCTION";
                                break;
                            case ErrorCode.FILE_NOT_FOUND:
                                key = "smp.agent.fs.LS_RF_FILE_NOT_FOUND";
                                break;
                            case ErrorCode.FILE_IN_USE:
                                key = "smp.agent.fs.LS_RF_FILE_IN_USE";
                                break;
                            case ErrorCode.PATH_NOT_FOUND:
                                key = "smp.agent.fs.LS_RF_PATH_NOT_FOUND";
                                break;
                            case ErrorCode.CANNOT_OPEN_THE_FILE:
                                key = "smp.agent.fs.LS_RF_CANNOT_OPEN_THE_FILE";
                                break;
                            case ErrorCode.ACCESS_DENIED:
                                key = "smp.agent.fs.LS_RF_ACCESS_DENIED";
                                break;
                            case ErrorCode.INVALID_HANDLE:
                                key = "smp.agent.fs.LS_RF_INVALID_HANDLE";
                                break;
                            case ErrorCode.INSUFFICIENT_MEMORY:
                                key = "smp.agent.fs.LS_RF_INSUFFICIENT_MEMORY";
                                break;
                            // Error codes outside the eight listed ones fall back to the generic
                            // remote-failed remark.
                            default:
                                key = "smp.agent.fs.LOCAL_SUCCESS_REMOTE_FAILED";
                                break;
                        }
                    }
                    else if (RemoteShadowStatus == FileStatus.Canceled)
                    {
                        Status = FileStatus.InProgress;
                        key = "smp.agent.fs.LOCAL_SUCCESS_REMOTE_RETRY_FAILED";
                    }
                    else
                    {
                        Status = FileStatus.InProgress;
                        key = "smp.agent.fs.LOCAL_SUCCESS_REMOTE_PENDING";
                    }
                }
                else if (LocalShadowStatus == FileStatus.Error)
                {
                    // A local failure makes the record Error regardless of the remote status, with
                    // the same eight error codes selecting specific remarks.
                    Status = FileStatus.Error;
                    switch (LastErrorCode)
                    {
                        case ErrorCode.INCORRECT_FUNCTION:
                            key = "smp.agent.fs.LOCAL_FAILED_INCORRECT_FUNCTION";
                            break;
                        case ErrorCode.FILE_NOT_FOUND:
                            key = "smp.agent.fs.LOCAL_FAILED_FILE_NOT_FOUND";
                            break;
                        case ErrorCode.FILE_IN_USE:
                            key = "smp.agent.fs.LOCAL_FAILED_FILE_IN_USE";
                            break;
                        case ErrorCode.PATH_NOT_FOUND:
                            key = "smp.agent.fs.LOCAL_FAILED_PATH_NOT_FOUND";
                            break;
                        case ErrorCode.CANNOT_OPEN_THE_FILE:
                            key = "smp.agent.fs.LOCAL_FAILED_CANNOT_OPEN_THE_FILE";
                            break;
                        case ErrorCode.ACCESS_DENIED:
                            key = "smp.agent.fs.LOCAL_FAILED_ACCESS_DENIED";
                            break;
                        case ErrorCode.INVALID_HANDLE:
                            key = "smp.agent.fs.LOCAL_FAILED_INVALID_HANDLE";
                            break;
                        case ErrorCode.INSUFFICIENT_MEMORY:
                            key = "smp.agent.fs.LOCAL_FAILED_INSUFFICIENT_MEMORY";
                            break;
                        // Any other error code gives the generic local-failed remark.
                        default:
                            key = "smp.agent.fs.LOCAL_FAILED";
                            break;
                    }
                }
                else
                {
                    Status = FileStatus.Canceled;
                    key = "smp.agent.fs.LOCAL_RETRY_FAILED";
                }
                // The chosen key is passed through GlobalData.ConvertToI18NKey, so Remarks holds
                // the converted text rather than the raw key.
                Remarks = GlobalData.ConvertToI18NKey(key);
                // Empty or whitespace-only shadow paths are replaced with "-" so a displayed
                // record never shows a blank path.
                if (string.IsNullOrEmpty(LocalShadowPath.Trim())) 
                {
                    LocalShadowPath = "-";
                }
                if (string.IsNullOrEmpty(RemoteShadowPath.Trim())) 
                {
                    RemoteShadowPath = "-";
                }
            }
            catch (Exception exception)
            {
                AgentUtil.LoggerUtil.ErrorLog("SetStatusAndRemarks : Exception Caught : {0}\n{1}",
                new object[] 
                { 
                    exception.Message, exception.StackTrace
                });
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of SetStatusAndRemarks @@@");
        }

        /// <summary>
        /// Reads the current size of SourceFilePath; if the file cannot be read, the earlier
        /// FileLength is kept rather than cleared.
        /// </summary>
        public void UpdateFileLength()
        {
            AgentUtil.LoggerUtil.DebugLog("@@@ Inside UpdateFileLength @@@");
            try
            {
                string fLength = string.Empty;
                try
                {
                    FileInfo fileInfo = new FileInfo(SourceFilePath);
                    // Formatted with the invariant culture so the digits always parse back with
                    // long.Parse, e.g. a 2048-byte file gives "2048".
                    fLength = fileInfo.Length.ToString(CultureInfo.InvariantCulture);
                }
                catch
                {
                    fLength = string.Empty;
                }
                // Only a value actually read from disk overwrites FileLength.
                if (!string.IsNullOrEmpty(fLength.Trim()))
                {
                    FileLength = fLength;
                }
            }
            catch (Exception exception)
            {
                AgentUtil.LoggerUtil.ErrorLog("UpdateFileLength : Exception Caught : {0}\n{1}", new object[] { exception.Message, exception.StackTrace });
            }
            AgentUtil.LoggerUtil.DebugLog("@@@ End of UpdateFileLength @@@");
        }
    }
}
