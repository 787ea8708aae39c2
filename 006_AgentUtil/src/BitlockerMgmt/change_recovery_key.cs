/*
 * JSON models for BitLocker recovery key changes. bitlocker_change_recovery_key reads a list
 * stored under "blmchangerecoverykey" from a path the caller chooses. recovery_key_info loads and
 * saves recovery_key_info.json in the BitLockerMgmt\data folder as plain JSON, so LoadJSON
 * followed by SaveJSON round-trips its details. change_recovery_key and recovery_key_detail are
 * plain records; with no JsonProperty attributes, their property names are the JSON keys
 * themselves.
 */
using AgentUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace BitlockerMgmt
{
    class bitlocker_change_recovery_key
    {
        [JsonProperty("blmchangerecoverykey")]
        public List<change_recovery_key> changereckey = new List<change_recovery_key>();

        /// <summary>
        /// Returns null when the file is missing; read errors give "" from FileUtil, and malformed
        /// JSON is logged and also ends in null.
        /// </summary>
        public static bitlocker_change_recovery_key LoadJSON(string filePath)
        {
            bitlocker_change_recovery_key objRootObject = null;
            LoggerUtil.DebugLog("@@@ Inside bitlocker_change_recovery_key.LoadJSON @@@");

            try
            {
                if (File.Exists(filePath))
                {
                    string jsonValue = FileUtil.ConvertFileToString(filePath);
                    objRootObject = JsonConvert.DeserializeObject<bitlocker_change_recovery_key>(jsonValue);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("bitlocker_change_recovery_key.LoadJSON : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of bitlocker_change_recovery_key.LoadJSON @@@");
            return objRootObject;
        }
    }

    class change_recovery_key
    {
        public string drive_letter { get; set; }
        public string device_id { get; set; }
        public string key_protector_id { get; set; }
        public string resource_id { get; set; }
        public string viewed_time { get; set; }
    }

    class recovery_key_info
    {
        /// <summary>
        /// The field name doubles as the JSON key, so renaming it breaks existing files.
        /// </summary>
        public List<recovery_key_detail> recovery_key_details = new List<recovery_key_detail>();

        public static recovery_key_info LoadJSON()
        {
            recovery_key_info objRootObject = null;
            LoggerUtil.DebugLog("@@@ Inside bitlocker_change_recovery_key.LoadJSON @@@");

            try
            {
                // A fixed path in the same data folder as policy.json; the file is read
                // unencrypted.
                string filePath = GlobalVariables.agentDirectoryPath + "\\BitLockerMgmt\\data\\recovery_key_info.json";
                if (File.Exists(filePath))
                {
                    string jsonValue = FileUtil.ConvertFileToString(filePath);
                    objRootObject = JsonConvert.DeserializeObject<recovery_key_info>(jsonValue);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("recovery_key_info.LoadJSON : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of recovery_key_info.LoadJSON @@@");
            return objRootObject;
        }

        public void SaveJSON()
        {
            LoggerUtil.DebugLog("@@@ Inside recovery_key_info.SaveJSON @@@");

            try
            {
                // Serializes before the folder exists; CreateDirectory does nothing if the folder
                // is already there.
                string json = JsonConvert.SerializeObject(this);
                Directory.CreateDirectory(GlobalVariables.agentDirectoryPath + "\\BitLockerMgmt\\data\\");
                // Overwrites the whole file as UTF-8 without a BOM; a failure here is only logged,
                // and the old file may be left partly written.
                using (StreamWriter fileWriter = new StreamWriter(GlobalVariables.agentDirectoryPath + "\\BitLockerMgmt\\data\\recovery_key_info.json"))
                {
                    fileWriter.Write(json);
                    fileWriter.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("recovery_key_info.SaveJSON : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of recovery_key_info.SaveJSON @@@");
        }
    }

    class recovery_key_detail
    {
        /// <summary>
        /// Times are kept as strings, and their format is not checked in this class.
        /// </summary>
        public string applied_time { get; set; }
        public string drive_letter { get; set; }
        public string device_id { get; set; }
        public bool is_force_change { get; set; }
        public bool is_old_deleted { get; set; }
        public string key_protector_id { get; set; }
        public string new_key_protector_id { get; set; }
    }
}
