using System;
using System.IO;
using System.Collections.Generic;

namespace AgentUtil
{
    /// <summary>
    /// Looks up localized strings: first the OS-locale file, then the English file, and finally the
    /// key itself.
    /// </summary>
    static class I18Handler
    {
        private static string START_I18N = "[i18n]";
        private static string END_I18N = "[/i18n]";

        /// <summary>
        /// File with the appropriate key-value pairs for the locale of the OS.
        /// </summary>
        private static string i18FilePath = string.Empty;

        /// <summary>
        /// This file has the key-value pairs used for i18n generation.
        /// </summary>
        private static string i18FilePathEng = string.Empty;

        /// <summary>
        /// This dictionary will contain the key-value pairs for i18n in the OS locale.
        /// </summary>
        private static Dictionary<string, string> i18Values = new Dictionary<string, string>();

        /// <summary>
        /// This dictionary will contain the key-value pairs for i18n in the English Locale.
        /// </summary>
        private static Dictionary<string, string> i18ValuesEng = new Dictionary<string, string>();

        /// <summary>
        /// This method will the the given filePath, will read its contents, parse it to get the 
        /// key=value pairs in it and then populate the returned Dictionary object with the keys
        /// present in the property file mentioned in the filePath (KEY = The property name, 
        /// VALUE = the property value).
        /// </summary>
        /// <param name="filePath">The file path to read and parse for loading the key-value pairs.</param>
        /// <returns>A generated Dictionary Object with key as the property name and value as the property value.</returns>
        private static Dictionary<string, string> Loadi18File(string filePath)
        {
            Dictionary<string, string> retDict = new Dictionary<string, string>();

            try
            {
                // Lines are read with the default encoding detection. A missing or unreadable file
                // is logged and gives an empty or partial dictionary.
                string[] lines = File.ReadAllLines(filePath);

                foreach (string line in lines)
                {
                    // Lines starting with ";", "#" or "'" are comments. Leading whitespace is not
                    // trimmed, so an indented comment that contains "=" is still parsed.
                    if (!string.IsNullOrEmpty(line) && !line.StartsWith(";") && !line.StartsWith("#") && !line.StartsWith("'") && line.Contains("="))
                    {
                        // The split is at the first "=", so the value may itself contain "=". For
                        // example, "a = b=c" gives key "a" and value "b=c".
                        int idx = line.IndexOf('=');
                        string propKey = line.Substring(0, idx).Trim();
                        string propValue = line.Substring(idx + 1).Trim();

                        // One pair of matching outer quotes is removed. A lone quote character
                        // passes this test, and Substring(1, -1) then throws, which stops loading
                        // the rest of the file.
                        if ((propValue.StartsWith("\"") && propValue.EndsWith("\"")) ||
                            (propValue.StartsWith("'") && propValue.EndsWith("'")))
                        {
                            propValue = propValue.Substring(1, (propValue.Length - 2));
                        }

                        // The first occurrence of a key wins; later duplicates are logged and
                        // ignored.
                        if (retDict.ContainsKey(propKey))
                        {
                            LoggerUtil.ErrorLog("LoadPropertyFile : Already contains key : \"{0}\"", propKey);
                        }
                        else
                        {
                            retDict.Add(propKey, propValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("LoadPropertyFile : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return retDict;
        }

        /// <summary>
        /// This method will internally wrap the given key with the "[i18n]" tags.
        /// </summary> 
        /// <param name="key">The key to search in the i18 data.</param>
        /// <returns>A string representing the key to search from the i18 lookup. (Wrapped with [i18n] [/i18n] tags and will return "" if there is an error)</returns>
        static public string ConvertToI18NKey(string key)
        {
            string retString = string.Empty;

            try
            {
                // For example, "Title" becomes "[i18n]Title[/i18n]".
                retString = START_I18N + key + END_I18N; 
            }
            catch(Exception e)
            {
                LoggerUtil.ErrorLog("ConvertToI18NKey : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                retString = string.Empty;
            }
            return retString;
        }

        /// <summary>
        /// This method will get the corresponding i18values given the key in the dictionary object.
        /// </summary>
        /// <param name="key">key The key to search in the i18Data.</param>
        /// <returns>A string value translated for the given locale.</returns>
        static public string GetI18NValue(string key)
        {
            // A key missing from both dictionaries is returned as it is, so unknown text shows
            // through unchanged. A null key throws and is also returned as it is.
            string retVal = key;

            try
            {
                if (i18Values.ContainsKey(key))
                {
                    retVal = i18Values[key];
                }
                else if (i18ValuesEng.ContainsKey(key))
                {
                    retVal = i18ValuesEng[key];
                }
                else
                {
                    LoggerUtil.ErrorLog("GetI18NValue : Given Key is not available in the dictionary : {0}", key);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("GetI18NValue : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return retVal;
        }

        /// <summary>
        /// This method will build the file paths (i18FilePath and i18FilePathEng) from the base file path
        /// and load the locale properties using the Loadi18File method.
        /// </summary>
        static public void LoadI18Files()
        {
            try
            {
                i18FilePath = GlobalVariables.GetbaseFilePath() + "data\\AgentApplicationResources_" + GlobalVariables.GetOSLocale() + ".properties";
                i18FilePathEng = GlobalVariables.GetbaseFilePath() + "data\\AgentApplicationResources.properties";

                // With no locale-specific file, both dictionaries are loaded from the English
                // file.
                if (!File.Exists(i18FilePath))
                {
                    i18FilePath = i18FilePathEng;
                }
  
                i18Values = Loadi18File(i18FilePath);
                i18ValuesEng = Loadi18File(i18FilePathEng);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("LoadI18Files : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        
        /// <summary>
        /// This method will load the locale properties from the data folder of the agent directory path.
        /// </summary>
        static public void LoadI18FilesFromAgentDirectoryPath()
        {
            try
            {
                i18FilePath = GlobalVariables.agentDirectoryPath + "data\\AgentApplicationResources_" + GlobalVariables.GetOSLocale() + ".properties";
                i18FilePathEng = GlobalVariables.agentDirectoryPath + "data\\AgentApplicationResources.properties";

                if (!File.Exists(i18FilePath))
                {
                    i18FilePath = i18FilePathEng;
                }

                i18Values = Loadi18File(i18FilePath);
                i18ValuesEng = Loadi18File(i18FilePathEng);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("LoadI18FilesFromAgentDirectoryPath : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
    }
}
