using Newtonsoft.Json;
using System;

namespace AgentUtil
{
    static class JsonUtil
    {
        public static bool ObjectToJsonString(object value, out string jsonString)
        {
            jsonString = string.Empty;
            try
            {
                jsonString = JsonConvert.SerializeObject(value);
                return true;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog($"Exception caught : {e}", "ObjectToJsonString");
            }
            return false;
        }
    }
}
