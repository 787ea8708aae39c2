using System;
using Newtonsoft.Json.Linq;

namespace DeviceTempAccess
{
    /// <summary>
    /// A temporary-access code file as the user picks it; the agent service reads and applies it.
    /// </summary>
    static class TemporaryAccess
    {
        /// <summary>
        /// The file's text when it is JSON, else null.
        /// </summary>
        public static string LoadJSON(string path)
        {
            try
            {
                string content = System.IO.File.ReadAllText(path);
                if (!String.IsNullOrWhiteSpace(content))
                {
                    JToken.Parse(content);
                    return content;
                }
                AgentUtil.LoggerUtil.ErrorLog("TemporaryAccess.LoadJSON : Empty file : " + path);
            }
            catch (Exception ex)
            {
                AgentUtil.LoggerUtil.ErrorLog("TemporaryAccess.LoadJSON : Exception caught : " + ex.Message);
            }
            return null;
        }
    }
}
