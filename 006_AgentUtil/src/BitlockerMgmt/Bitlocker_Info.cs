/*
 * Holds one agent's BitLocker state and persists it as AES-encrypted JSON under the agent
 * directory. The state covers recovery-password and passphrase maps, per-action error codes, the
 * last recovery-key boot-up, retry counters and timestamps. LoadJSON reads, decrypts and
 * deserializes the whole object, returning null when the file is absent or any step fails.
 * SaveJSON serializes, encrypts and overwrites the same file, then deletes a sibling file with a
 * "_tmp" suffix. All state sits in public fields so that Json.NET round-trips every one of them.
 * Timestamps are strings made by GlobalVariables.DateTimeToSecondsString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using AgentUtil;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;

namespace BitlockerMgmt
{
    /// <summary>
    /// The root object written to and read from BitLocker_Info.json.
    /// </summary>
    class BitLocker_Info
    {
        /// <summary>
        /// A two-level map keyed by strings. Each inner value records, through three flags, where
        /// that entry has been stored.
        /// </summary>
        public Dictionary<string, Dictionary<string, KeyProtectorDetails>> Numerical_Password = new Dictionary<string, Dictionary<string, KeyProtectorDetails>>();
        public Dictionary<string, Dictionary<string, string>> Passphrase = new Dictionary<string, Dictionary<string, string>>();

        public long LastErrorCode = 0;
        /// <summary>
        /// Holds at most one entry per ErrorType, kept current by AddOrUpdateErrorDetails.
        /// </summary>
        public Dictionary<ErrorType, Error_Info> ErrorInfo = new Dictionary<ErrorType, Error_Info>();
        public RecoveryKeyBootUpInfo lastRecKeyBootUpInfo = new RecoveryKeyBootUpInfo();
        public Retry retry = new Retry();
        public string lastPasswordProtectorAddedTime = string.Empty;
        public bool isEnhancedPin = false;
           public string TPM_LastDataPostedTime = string.Empty;
        public int tpmDataPostSkipCount = 0;
        public string lastPinOrEnhancedPinKpId = string.Empty;
        /// <summary>
        /// Json.NET also runs this constructor during LoadJSON and then overwrites the fields
        /// present in the file. The current time therefore survives only when the file lacks this
        /// field.
        /// </summary>
        public BitLocker_Info()
        {
            lastPasswordProtectorAddedTime = GlobalVariables.DateTimeToSecondsString(DateTime.Now);
        }

        /// <summary>
        /// Error_Info is a class, so changing the stored instance updates the entry without
        /// reinserting it. Repeated calls for the same action keep one entry holding the latest
        /// code; for example, 5 then 7 leaves 7.
        /// </summary>
        public void AddOrUpdateErrorDetails(ErrorType action, uint errorCode)
        {
            LoggerUtil.DebugLog("@@@ Inside AddOrUpdateErrorDetails @@@");

            try
            {
                if(ErrorInfo.ContainsKey(action))
                {
                    Error_Info info = ErrorInfo[action];
                    info.ErrorCode = errorCode;
                }
                else
                {
                    Error_Info info = new Error_Info {Action = action, ErrorCode = errorCode};
                    ErrorInfo.Add(action, info);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("AddOrUpdateErrorDetails : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of AddOrUpdateErrorDetails @@@");
        }

        /// <summary>
        /// Returns null when the file is missing or when reading, decryption or parsing fails, so
        /// every caller must handle null. The error is only logged.
        /// </summary>
        public static BitLocker_Info LoadJSON()
        {
            BitLocker_Info bitLockerInfo = null;
            
            LoggerUtil.DebugLog("@@@ Inside BitLocker_Info.LoadJSON @@@");

            try 
            {
                // load JSON data from the file which is present inside the data folder.
            if (File.Exists(GlobalVariables.agentDirectoryPath + @"\BitLockerMgmt\data\BitLocker_Info.json"))
            {
                // The file holds encrypted text, so it must be decrypted before the JSON can be
                // parsed.
                string fileContent = FileUtil.ConvertFileToString(GlobalVariables.agentDirectoryPath + @"\BitLockerMgmt\data\BitLocker_Info.json");
                fileContent = ClientAuthHandlerUtil.Aes256DecryptS(fileContent);
                bitLockerInfo = JsonConvert.DeserializeObject<BitLocker_Info>(fileContent);
            }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("BitLocker_Info.LoadJSON : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of BitLocker_Info.LoadJSON @@@");

            return bitLockerInfo;
        }

        /// <summary>
        /// Failures are logged and swallowed, so the caller cannot tell whether the save happened.
        /// </summary>
        public void SaveJSON()
        {
            LoggerUtil.DebugLog("@@@ Inside SaveJSON @@@");

            try
            {
                // Convert this object to JSON format
                string jsonPassphrase = JsonConvert.SerializeObject(this);
                // Encrypted with the same helper family that LoadJSON uses to decrypt, so the two
                // stay symmetric.
                string encPassphrase = ClientAuthHandlerUtil.Aes256EncryptS(jsonPassphrase);

                // Creates the data folder if it is missing and does nothing if it already exists.
                Directory.CreateDirectory(GlobalVariables.agentDirectoryPath + @"\BitLockerMgmt\data\");

                // StreamWriter truncates any existing file, so each save replaces the whole
                // previous content.
                using (StreamWriter sw = new StreamWriter(GlobalVariables.agentDirectoryPath + @"\BitLockerMgmt\data\BitLocker_Info.json"))
                {
                    sw.Write(encPassphrase);
                    sw.Close();
                }

                // Runs only after the main file has been written. File.Delete does not throw when
                // the "_tmp" file is absent.
                File.Delete(GlobalVariables.agentDirectoryPath + @"\BitLockerMgmt\data\BitLocker_Info.json_tmp");

                LoggerUtil.InfoLog("SaveJSON : BitLocker_Info Saved Successfully");
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("SaveJSON : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of SaveJSON @@@");
        }
    }

    class Error_Info
    {
        public ErrorType Action = ErrorType.Unknown;
        public uint ErrorCode;
    }

    /// <summary>
    /// One flag per storage location for a numerical-password entry.
    /// </summary>
    class KeyProtectorDetails
    {
        public bool StoredInServer;
        public bool StoredInAzureAd;
        public bool StoredInWindowsAd;
    }

    /// <summary>
    /// Records which key protector was last used at boot and when. Equality on this type compares
    /// only kpId and usedTime.
    /// </summary>
    class RecoveryKeyBootUpInfo
    {
        public string kpId = string.Empty;
        public string usedTime = string.Empty;
        public bool isResetPromptShowed = false;
        /// <summary>
        /// Also used by Json.NET, and by BitLocker_Info's field initializer, so a fresh record is
        /// stamped with the local current time.
        /// </summary>
        public RecoveryKeyBootUpInfo()
        {
            usedTime = GlobalVariables.DateTimeToSecondsString(DateTime.Now);
        }
        public RecoveryKeyBootUpInfo(string kpId, string usedTime, bool isResetPromptShowed)
        {
            this.kpId                 = kpId;
            this.usedTime             = usedTime;
            this.isResetPromptShowed = isResetPromptShowed;
        }
   
    /// <summary>
    /// Compares only kpId and usedTime and ignores isResetPromptShowed. When exactly one side is
    /// null the result is true; when both are null it is false.
    /// </summary>
    public static bool operator !=(RecoveryKeyBootUpInfo inFo1, RecoveryKeyBootUpInfo inFo2)
        {
            // ReferenceEquals is used here because writing inFo1 == null would call this class's
            // own == operator. For example, the same kpId with a different usedTime returns true.
            if (ReferenceEquals(inFo1, inFo2)) return false;
            if (ReferenceEquals(inFo1, null) || ReferenceEquals(inFo2, null)) return true;
            bool isDiff = false; ;
            try
            {
                if (inFo1.kpId != inFo2.kpId || inFo1.usedTime != inFo2.usedTime)
                {
                    isDiff = true;
                }
            }
            catch(Exception e)
            {
                LoggerUtil.ErrorLog("operator != : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return isDiff;
        }
        /// <summary>
        /// Two null operands are equal; a single null operand is not equal to a non-null one.
        /// </summary>
        public static bool operator ==(RecoveryKeyBootUpInfo inFo1, RecoveryKeyBootUpInfo inFo2)
        {
            // Because isResetPromptShowed is ignored, two records that differ only in that flag
            // compare equal.
            if (ReferenceEquals(inFo1, inFo2)) return true;
            if (ReferenceEquals(inFo1, null) || ReferenceEquals(inFo2, null)) return false;
            bool isEqual = false;
            try
            {
                if (inFo1.kpId == inFo2.kpId && inFo1.usedTime == inFo2.usedTime)
                {
                    isEqual = true;
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("operator == : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            return isEqual;
        }
    }

    /// <summary>
    /// lastModifiedDate is stamped from DateTime.UtcNow, whereas the other timestamps here use
    /// local DateTime.Now.
    /// </summary>
    class RetryDetails
    {
        public int retryCount = 0;
        public string lastModifiedDate = string.Empty;
        public RetryDetails()
        {
            retryCount       = 0;
            lastModifiedDate = GlobalVariables.DateTimeToSecondsString(DateTime.UtcNow);
        }
    }

    class Retry
    {
        /// <summary>
        /// The only retry counter kept, created with a count of 0 and the current UTC time.
        /// </summary>
        public RetryDetails adBackup = new RetryDetails();
    }
}
