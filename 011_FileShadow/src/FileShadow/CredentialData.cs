/*
 * Persists one credential record as AES-encrypted JSON under the agent's device\fs\C\ folder and
 * reads it back. SaveJSON derives the file name from uuID, or from ID while uuID still holds its
 * "--" default. It writes the same encrypted text to a .json_tmp file and then to the .json file.
 * LoadJSON must be given that same derived name. It prefers the .json file and uses the .json_tmp
 * copy only when the main file is absent or yields no object. Both methods log failures rather
 * than throwing.
 */
using System;
using System.IO;
using System.Linq;
using AgentUtil;
using Newtonsoft.Json;

namespace FileShadow
{
    /// <summary>
    /// Stored files are keyed by the JsonProperty strings, not the C# field names, so changing one
    /// of those strings stops earlier saves from filling that field on load.
    /// </summary>
    public class CredentialData
    {
        /// <summary>
        /// added time
        /// </summary>
        [JsonProperty("added_time")]
        public long AddedTime;
        /// <summary>
        /// Credential type
        /// O - Local
        /// 1 - Domain
        /// </summary>
        [JsonProperty("credential_type")]
        public int Type;
        /// <summary>
        /// unique ID
        /// </summary>
        [JsonProperty("credential_uuid")]
        public string uuID = "--";
        /// <summary>
        /// Encryption type
        /// </summary>
        [JsonProperty("crd_enc_type")]
        public int EncryptionType;
        /// <summary>
        /// Credential Name
        /// </summary>
        [JsonProperty("credential_name")]
        public string Name = String.Empty;
        /// <summary>
        /// Credential ID
        /// </summary>
        [JsonProperty("credential_id")]
        public int ID;
        /// <summary>
        /// Password
        /// </summary>
        [JsonProperty("crd_password")]
        public string Password = String.Empty;
        /// <summary>
        /// User's domain NetBIOS name
        /// </summary>
        [JsonProperty("domain_netbios_name")]
        public string DomainName = String.Empty;
        /// <summary>
        /// Username
        /// </summary>
        [JsonProperty("crd_username")]
        public string UserName = String.Empty;
        /// <summary>
        /// last modified time
        /// </summary>
        [JsonProperty("last_modified_time")]
        public long LastModifiedTime;

        /// <summary>
        /// Loading credentials from Persistent store
        /// </summary>
        /// <param name="fileName">File Name</param>
        /// <returns>Credential Data</returns>
        public static CredentialData LoadJSON(string fileName)
        {
            // Stays null when neither file exists or both fail to load, and that null is what the
            // caller receives.
            CredentialData cD = null;
            LoggerUtil.DebugLog("@@@ Inside CredentialData.LoadJSON @@@");
            try
            {
                try
                {
                    // The path is plain string concatenation, so agentDirectoryPath must end with
                    // a separator. fileName is used as given: a record saved with ID 7 and the
                    // default uuID is found by passing "7".
                    if (File.Exists(GlobalVariables.agentDirectoryPath + "device\\fs\\C\\" + fileName + ".json"))
                    {
                        string data = FileUtil.ConvertFileToString(GlobalVariables.agentDirectoryPath + "device\\fs\\C\\" + fileName + ".json");
                        // Decrypts with Aes256DecryptS, the counterpart of the Aes256EncryptS call
                        // in SaveJSON; the text is parsed as JSON only after this step.
                        data = ClientAuthHandlerUtil.Aes256DecryptS(data);
                        cD = JsonConvert.DeserializeObject<CredentialData>(data);
                    }
                }
                // A main file that cannot be read or parsed (a cut-short write) leaves the
                // .json_tmp copy to be tried.
                catch (Exception ex)
                {
                    LoggerUtil.ErrorLog("CredentialData.LoadJSON : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                }
                // Reached when the main file is missing, threw in the inner catch, or parsed to
                // null. A failure while reading the tmp copy goes to the outer handler, so the
                // method still returns null instead of throwing.
                if (cD == null && File.Exists(GlobalVariables.agentDirectoryPath + "device\\fs\\C\\" + fileName + ".json_tmp"))
                {
                    string data = FileUtil.ConvertFileToString(GlobalVariables.agentDirectoryPath + "device\\fs\\C\\" + fileName + ".json_tmp");
                    data = ClientAuthHandlerUtil.Aes256DecryptS(data);
                    cD = JsonConvert.DeserializeObject<CredentialData>(data);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("CredentialData.LoadJSON : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of CredentialData.LoadJSON @@@");
            return cD;
        }

        /// <summary>
        /// Saving credential to persistent store.
        /// </summary>
        public void SaveJSON()
        {
            LoggerUtil.DebugLog("@@@ Inside CredentialData.SaveJSON @@@");
            try
            {
                string fileName;
                // A case-insensitive match against the "--" default means the record has no UUID,
                // so the numeric ID names the file. For example, uuID "--" with ID 7 gives 7.json,
                // while uuID "ab-1" gives ab-1.json.
                if (string.Compare(this.uuID, "--", true) == 0)
                {
                    fileName = this.ID.ToString();
                }
                else
                {
                    fileName = this.uuID;
                }
                // Creates the folder first so the write below works even when the folder does not
                // yet exist.
                FileHelper.CreateDirectory(GlobalVariables.agentDirectoryPath + "device\\fs\\C\\");
                // Serializes every field, Password included, under its JsonProperty name before
                // the whole text is encrypted.
                string data = JsonConvert.SerializeObject(this);
                data = ClientAuthHandlerUtil.Aes256EncryptS(data);
                // The tmp copy is written first, so if the write of the .json file is cut short,
                // LoadJSON still has a complete copy to fall back on.
                FileUtil.ConvertStringToFile(data, GlobalVariables.agentDirectoryPath + "device\\fs\\C\\" + fileName + ".json_tmp");
                FileUtil.ConvertStringToFile(data, GlobalVariables.agentDirectoryPath + "device\\fs\\C\\" + fileName + ".json");
            }
            catch (Exception ex)
            {
                // Any failure in serializing, encrypting or either write is only logged, and the
                // caller gets no signal. The tmp file can be left newer than the main file.
                LoggerUtil.ErrorLog("CredentialData.SaveJSON : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of CredentialData.SaveJSON @@@");
        }
    }
}
