using System.Collections.Generic;
using System.IO;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// The tool's texts, from the agent's .properties files: the OS locale's file first, the base
    /// file as fallback.
    /// </summary>
    class I18Handler
    {
        static IDictionary<string, string> hashValues = new Dictionary<string, string>();
        static IDictionary<string, string> hashValuesEn = new Dictionary<string, string>();

        /// <summary>
        /// 0 when the texts were read, 1 when the locale's (or base) file could not be.
        /// </summary>
        public static int LoadI18Keys()
        {
            string i18DataPath = global_data.gv_agent_path + "data";
            string i18FilePath = i18DataPath + "\\AgentApplicationResources_" + global_data.GetOSLocale() + ".properties";
            string i18FilePathEn = i18DataPath + "\\AgentApplicationResources.properties";
            if (!File.Exists(i18FilePath))
            {
                i18FilePath = i18FilePathEn;
            }
            try
            {
                hashValues = ReadProperties(i18FilePath);
                hashValuesEn = File.Exists(i18FilePathEn) ? ReadProperties(i18FilePathEn) : new Dictionary<string, string>();
            }
            catch (IOException)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// key=value lines; '#' lines are comments; the first of a repeated key wins.
        /// </summary>
        static IDictionary<string, string> ReadProperties(string path)
        {
            IDictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] keyValue = line.Split('=');
                if (!line.StartsWith("#") && keyValue.Length == 2 && !values.ContainsKey(keyValue[0]))
                {
                    values.Add(keyValue[0], keyValue[1]);
                }
            }
            return values;
        }

        /// <summary>
        /// The text of a key, "" when neither file has it.
        /// </summary>
        public static string GetValueForKey(string key)
        {
            string value;
            if (hashValues.TryGetValue(key, out value) || hashValuesEn.TryGetValue(key, out value))
            {
                return value;
            }
            return string.Empty;
        }
    }
}
