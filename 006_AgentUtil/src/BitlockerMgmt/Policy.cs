/*
 * Holds the BitLocker policy read from the BitLockerMgmt\data folder under the agent directory.
 * LoadJSON first reads policy.json, decrypts it with ClientAuthHandlerUtil.Aes256Decrypt and
 * parses it; if that yields no object, it parses policy.json_tmp as plain JSON, without decrypting
 * it. Fields bind to the JSON keys named in their JsonProperty attributes. A key that is absent
 * keeps the field's initializer, so "{}" gives 1, 1, 3 and 30 for the initialized fields and zero
 * or false for the rest. PrintPolicy writes the loaded values to the info log.
 */
using AgentUtil;
using Newtonsoft.Json;
using System;
using System.IO;

namespace BitlockerMgmt
{
    class Policy
    {
        [JsonProperty("action")]
        public int Action;

        [JsonProperty("bitlocker_policy_id")]
        public long BitlockerPolicyID;

        [JsonProperty("domain_controller_sync")]
        public bool DomainControllerSync;

        [JsonProperty("drive_type")]
        public int DriveType;

        /// <summary>
        /// Defaults of 1 apply only when the key is missing from the JSON.
        /// </summary>
        [JsonProperty("encryptWin10AndAboveId")]
        public uint EncryptionMethodWindows10Above = 1;

        [JsonProperty("encryptWin8_1AndBelowId")]
        public uint EncryptionMethodWindows8Below = 1;

        [JsonProperty("encryption_level")]
        public int EncryptionLevel;

        [JsonProperty("is_recovery_key_rotate")]
        public bool IsRecoveryKeyRotate;

        /// <summary>
        /// Defaults to 3 when absent; the unit is not set in this class.
        /// </summary>
        [JsonProperty("password_grace_period")]
        public int PasswordGracePeriod = 3;

        [JsonProperty("policy_id")]
        public long PolicyID;

        [JsonProperty("protection_type_with_tpm")]
        public int ProtectionType_With_TPM;

        [JsonProperty("protection_type_without_tpm")]
        public int ProtectionType_Without_TPM;

        /// <summary>
        /// Defaults to 30 when absent.
        /// </summary>
        [JsonProperty("recovery_key_expiry_period")]
        public int RecoveryKeyExpiryPeriod = 30;

        [JsonProperty("tpm_protection_type")]
        public int TPM_ProtectionType;

        public static Policy LoadJSON()
        {
            Policy policy = null;
            LoggerUtil.DebugLog("@@@ Inside Policy.LoadJSON @@@");

            try
            {
                // E.g. an agentDirectoryPath of C:\Agent gives C:\Agent\BitLockerMgmt\data\ before
                // the file name is appended.
                string policyFilePath = GlobalVariables.agentDirectoryPath + "\\BitLockerMgmt\\data\\";

                if (File.Exists(policyFilePath + "policy.json"))
                {
                    string jsonValue = FileUtil.ConvertFileToString(policyFilePath + "policy.json");
                    // Any exception from decryption or parsing jumps straight to the catch, so the
                    // _tmp fallback is not tried in that case.
                    jsonValue = ClientAuthHandlerUtil.Aes256Decrypt(jsonValue);
                    policy = JsonConvert.DeserializeObject<Policy>(jsonValue);
                }

                // The fallback runs when policy.json is missing or parses to null; its content is
                // deserialized as-is, with no decryption.
                if (policy == null && File.Exists(policyFilePath + "policy.json_tmp"))
                {
                    LoggerUtil.ErrorLog("Policy.LoadJSON : Policy Load failed");
                    string jsonValue = FileUtil.ConvertFileToString(policyFilePath + "policy.json_tmp");
                    policy = JsonConvert.DeserializeObject<Policy>(jsonValue);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("Policy.LoadJSON : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of Policy.LoadJSON @@@");
            // Null when neither file produced a policy.
            return policy;
        }

        /// <summary>
        /// Logs every field except TPM_ProtectionType.
        /// </summary>
        public void PrintPolicy()
        {
            LoggerUtil.DebugLog("@@@ Inside PrintPolicy @@@");

            try
            {
                LoggerUtil.InfoLog("Action                              : " + Action);
                LoggerUtil.InfoLog("Bitlocker Policy ID                 : " + BitlockerPolicyID);
                LoggerUtil.InfoLog("Domain Controller Sync              : " + DomainControllerSync);
                LoggerUtil.InfoLog("Drive Type                          : " + DriveType);
                LoggerUtil.InfoLog("Encryption Level                    : " + EncryptionLevel);
                LoggerUtil.InfoLog("Encryption method windows 10 Above  : " + EncryptionMethodWindows10Above);
                LoggerUtil.InfoLog("Encryption method windows 8.1 Below : " + EncryptionMethodWindows8Below);
                LoggerUtil.InfoLog("Recovery Key Rotate                 : " + IsRecoveryKeyRotate);
                LoggerUtil.InfoLog("Password Grace Period               : " + PasswordGracePeriod);
                LoggerUtil.InfoLog("Policy ID                           : " + PolicyID);
                LoggerUtil.InfoLog("Protection Type With TPM            : " + ProtectionType_With_TPM);
                LoggerUtil.InfoLog("Protection Type Without TPM         : " + ProtectionType_Without_TPM);
                LoggerUtil.InfoLog("Recovery Key Expiry Period          : " + RecoveryKeyExpiryPeriod);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("PrintPolicy : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of PrintPolicy @@@");
        }
    }
}
