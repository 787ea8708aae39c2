using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Globalization;

namespace DCProxyFinder.Model
{
    /// <summary>
    /// Used to look up display strings in different locales. 
    /// The primary hash table will contain the Key(String) to Value(String) pair, that will be read from the AgentApplicationResources file or its culture variant counterpart, depending upon the locale.
    /// </summary>
    class I18NHandler
    {
        public static IDictionary<string, string> hashValues { get; set; }
        static  string i18DataPath = string.Empty;
        static string i18FilePath = String.Empty;
        public I18NHandler() {
            
        }

        /// <summary>
        /// This Function will load and parse the content of AgentApplicationResources_<Locale>.properties, and populate the Dictionary.
        /// </summary>
        /// <returns>0 on Success, 1 on Failure</returns>
        public static int LoadI18Keys()
        {
            int _Result = 0;
            
            hashValues = new Dictionary<string, string>();
            // "data" is appended directly, so agent_InstalledPath must end with a separator.
            i18DataPath = Global_Data.agent_InstalledPath + @"data";

            CultureInfo s_local = CultureInfo.InstalledUICulture;

            // For example, culture "en-US" reads AgentApplicationResources_en-US.properties. If
            // that file is missing, the one without a culture suffix is used.
            i18FilePath = String.Format(@"{0}\AgentApplicationResources_{1}.properties", i18DataPath, s_local.Name.ToString());

            if (!File.Exists(i18FilePath))
            {
                i18FilePath = String.Format(@"{0}\AgentApplicationResources.properties", i18DataPath);
            }

            try
            {
                string line = string.Empty;

                using (StreamReader streamRead = new StreamReader(new FileStream(i18FilePath, FileMode.Open, FileAccess.Read)))
                {
                    line = streamRead.ReadLine();
                    while (line != null)
                    {
                        // Lines starting with '#' are comments. Blank lines, and values containing
                        // '=', do not split into exactly two parts and are skipped.
                        if (!(line.StartsWith("#")))
                        {
                            string[] _readLineData = line.Split('=');
                            if (_readLineData.Length == 2)
                            {
                                // A repeated key throws here, so loading stops and 1 is returned
                                // with only the earlier pairs kept.
                                hashValues.Add(_readLineData[0], _readLineData[1]);
                            }
                        }

                        line = streamRead.ReadLine();
                    }
                }
            }
            catch (Exception)
            {
                return 1;
            }
            return _Result;
        }

        public static void UnLoadI18Keys()
        {
            // Call only after LoadI18Keys, since hashValues is null before that.
            hashValues.Clear();
            i18DataPath = String.Empty;
            i18FilePath = String.Empty;
        }
        /// <summary>
        /// Returns an empty string for an unknown key.
        /// </summary>
        public static String GetValueForKey(String key)
        {
            string _value = String.Empty;

            if (hashValues.ContainsKey(key))
            {
                hashValues.TryGetValue(key, out _value);
            }

            return _value;
        }
    }
}
