/*
 * Holds an encrypted password together with its creation time, and persists that pair as an
 * encrypted JSON file under the agent directory. The constructor encrypts the plain password
 * through ClientAuthHandlerUtil and stamps the current time. GetPassword and IsValid decrypt it
 * back, and IsValid also rejects a password older than one day. SaveJson serializes the public
 * fields, encrypts the whole JSON string and writes it to c.json; LoadJson reverses those steps,
 * and DeleteJson removes the file. Each method logs and swallows exceptions, returning empty,
 * false or null instead.
 */
using AgentUtil;
using Newtonsoft.Json;
using System;
using System.IO;

namespace BitlockerMgmt
{
    class Password
    {
        /// <summary>
        /// Json.NET serializes both public fields by name, so renaming either one changes the
        /// c.json format that LoadJson expects.
        /// </summary>
        public string encPassword =  string.Empty;
        /// <summary>
        /// Set from GlobalVariables.CurrentTimeInString and read back through
        /// GlobalVariables.MilliSecondsToDateTime in IsValid.
        /// </summary>
        public string time =  string.Empty;

        /// <summary>
        /// This parameterless constructor lets Json.NET create the object in LoadJson and then fill
        /// in the fields.
        /// </summary>
        public Password() { }

        public Password(string password)
        {
            try
            {
                // Aes256EncryptS returns string.Empty on failure rather than throwing, so time is
                // still set even when encPassword stays empty.
                encPassword = ClientAuthHandlerUtil.Aes256EncryptS(password);
                time = GlobalVariables.CurrentTimeInString();
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("Password : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        public string GetPassword()
        {
            string passwd = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside GetPassword @@@");

            try
            {
                passwd = ClientAuthHandlerUtil.Aes256DecryptS(encPassword);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("GetPassword : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End GetPassword @@@");

            return passwd;
        }

        /// <summary>
        /// Returns true only when decryption yields a non-empty string and the age, from time to
        /// the current UTC moment, is at most one day. For example, a password 23 hours old passes
        /// and one 25 hours old fails. A time in the future gives a negative difference and also
        /// passes.
        /// </summary>
        public bool IsValid()
        {
            bool ret = false;

            try
            {
                DateTime passwdCreatedTime;
                DateTime nowTime = DateTime.UtcNow;

                // If this parse throws, the catch leaves ret false.
                passwdCreatedTime = GlobalVariables.MilliSecondsToDateTime(time);

                if (GetPassword() != string.Empty)
                {
                    if ((nowTime - passwdCreatedTime).TotalDays <= 1)
                    {
                        ret = true;
                    }
                }

                if (!ret)
                {
                    LoggerUtil.ErrorLog("IsValid : not valid");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("IsValid : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return ret;
        }

        public void SaveJson()
        {
            LoggerUtil.DebugLog("@@@ Inside Password.SaveJSON @@@");

            try
            {
                // The JSON holds encPassword, which is already encrypted, and time; the whole
                // string is then encrypted again before it is written to disk.
                string jsonStr = JsonConvert.SerializeObject(this);

                string encStr = ClientAuthHandlerUtil.Aes256EncryptS(jsonStr);

                // CreateDirectory does nothing when the folder already exists, so the first save
                // and later saves take the same path.
                Directory.CreateDirectory(GlobalVariables.agentDirectoryPath + "\\BitLockerMgmt\\data\\");

                // StreamWriter overwrites any existing c.json, so only the latest saved password
                // is kept.
                using (StreamWriter sw = new StreamWriter(GlobalVariables.agentDirectoryPath + "\\BitLockerMgmt\\data\\" + "c.json"))
                {
                    sw.Write(encStr);
                    sw.Close();
                }

                LoggerUtil.InfoLog("Password.SaveJSON : File Saved Successfully");
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("Password.SaveJSON : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of Password.SaveJSON @@@");
        }

        public static Password LoadJson()
        {
            string directory = string.Empty;
            string filePath = string.Empty;
            string configData = string.Empty;
            Password configObj = null;

            try
            {
                directory = GlobalVariables.agentDirectoryPath + "\\BitLockerMgmt\\data\\";

                filePath = directory + "c.json";

                if (File.Exists(filePath))
                {
                    // Get the whole file in a string
                    configData = FileUtil.ConvertFileToString(filePath);

                    // This undoes the outer encryption from SaveJson. If it yields string.Empty,
                    // DeserializeObject gives null, and so does this method.
                    configData = ClientAuthHandlerUtil.Aes256DecryptS(configData);

                    configObj = JsonConvert.DeserializeObject<Password>(configData);
                }
                else
                {
                    LoggerUtil.ErrorLog("Password.LoadJson : File not exists");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("Password.LoadJson : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            // A null result means the file was missing or could not be read, decrypted or parsed,
            // so callers must check for null before use.
            return configObj;
        }

        /// <summary>
        /// A missing file is not treated as an error and is not logged.
        /// </summary>
        public static void DeleteJson()
        {
            string directory = string.Empty;
            string filePath = string.Empty;

            try
            {
                directory = GlobalVariables.agentDirectoryPath + "\\BitLockerMgmt\\data\\";

                filePath = directory + "c.json";

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);

                    LoggerUtil.InfoLog("Password.DeleteJson : File Deleted successfully");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("Password.DeleteJson : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
    }
}
