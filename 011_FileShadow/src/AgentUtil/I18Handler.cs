/*
 * Loads localized text from key=value properties files and looks strings up by key. One of the two
 * load methods has to run first; each builds two static dictionaries, one from the locale-specific
 * file (or the base file when that one is missing) and one from the base file. GetI18NValue tries
 * the localized dictionary, then the base one, and otherwise returns the key itself.
 * ConvertToI18NKey only wraps a key in [i18n] and [/i18n] markers; nothing here reads such markers
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AgentUtil
{
    static class I18Handler
    {
        private static string START_I18N = "[i18n]";
        private static string END_I18N = "[/i18n]";
        private static string i18FilePath = String.Empty;
        private static string i18FilePathEng = String.Empty;
        /// <summary>
        /// Both dictionaries start empty, so before a load GetI18NValue returns every key
        /// unchanged.
        /// </summary>
        private static Dictionary<string, string> i18Values = new Dictionary<string, string>();
        private static Dictionary<string, string> i18ValuesEng = new Dictionary<string, string>();

        /// <summary>
        /// Keeps a line only when it is non-empty, its first character is not ;, # or ', and it
        /// contains '='. The key is the text before the first '=' and the value is the rest, both
        /// trimmed, so ' title = a=b ' gives key title and value a=b. If the file can't be read,
        /// the exception is logged and an empty dictionary is returned.
        /// </summary>
        private static Dictionary<string, string> Loadi18File(string filePath)
        {
            Dictionary<string, string> dictValues = new Dictionary<string, string>();
            try
            {
                string[] linesInFile = File.ReadAllLines(filePath);
                int equalsIndex = 0;
                string key, value;

                foreach (string lineStr in linesInFile)
                {
                    // Ignore comments and lines that do not contain '='
                    if (!String.IsNullOrEmpty(lineStr) &&
                        !lineStr.StartsWith(";") &&
                        !lineStr.StartsWith("#") &&
                        !lineStr.StartsWith("'") &&
                        lineStr.Contains("="))
                    {
                        // Get key and value parts of the line
                        equalsIndex = lineStr.IndexOf('=');
                        key = lineStr.Substring(0, equalsIndex).Trim();
                        value = lineStr.Substring(equalsIndex + 1).Trim();

                        // Trim quotes if both ends are quoted.
                        if ((value.StartsWith("\"") && value.EndsWith("\"")) ||
                           (value.StartsWith("'") && value.EndsWith("'")))
                        {
                            // Strips one quote from each end only when both ends carry the same
                            // kind: "abc" and 'abc' become abc, while "abc' stays as it is.
                            value = value.Substring(1, value.Length - 2);
                        }

                        // make sure key is not repeated.
                        if (dictValues.ContainsKey(key))
                        {
                            LoggerUtil.ErrorLog("LoadPropertyFile : Already contains key : \"{0}\"", key);
                        }
                        else
                        {
                            dictValues.Add(key, value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("LoadPropertyFile : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return dictValues;
        }

        /// <summary>
        /// For example key title becomes [i18n]title[/i18n]; a null key gives [i18n][/i18n] because
        /// string concatenation treats null as empty.
        /// </summary>
        public static string ConvertToI18NKey(string key)
        {
            string returnValue = String.Empty;
            try
            {
                returnValue = START_I18N + key + END_I18N;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ConvertToI18NKey : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                returnValue = String.Empty;
            }
            return returnValue;
        }

        /// <summary>
        /// A null key makes ContainsKey throw; the catch logs it and the method returns null, the
        /// key it was given.
        /// </summary>
        public static string GetI18NValue(string key)
        {
            string returnValue = key;
            try
            {
                if (i18Values.ContainsKey(key))
                {
                    returnValue = i18Values[key];
                }
                else if (i18ValuesEng.ContainsKey(key))
                {
                    returnValue = i18ValuesEng[key];
                }
                else
                {
                    LoggerUtil.ErrorLog("GetI18NValue : Given Key is not available in the dictionary : {0}", key);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetI18NValue : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return returnValue;
        }

        public static void LoadI18Files()
        {
            try
            {
                // The base path is joined directly onto data\, so it has to end with a separator;
                // with a locale value L the localized file is
                // data\AgentApplicationResources_L.properties.
                i18FilePath = GlobalVariables.GetbaseFilePath() + @"data\AgentApplicationResources_" + GlobalVariables.GetOSLocale() + ".properties";
                i18FilePathEng = GlobalVariables.GetbaseFilePath() + @"data\AgentApplicationResources.properties";

                if (!File.Exists(i18FilePath))
                {
                    // With no localized file, both dictionaries end up loaded from the same base
                    // file.
                    i18FilePath = i18FilePathEng;
                }
                // Each load replaces the dictionaries outright, so a second call discards whatever
                // the first one read.
                i18Values = Loadi18File(i18FilePath);
                i18ValuesEng = Loadi18File(i18FilePathEng);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("LoadI18Files : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Same steps as LoadI18Files, but rooted at GlobalVariables.agentDirectoryPath, which is
        /// likewise joined straight onto data\ and so needs a trailing separator.
        /// </summary>
        public static void LoadI18FilesFromAgentDirectoryPath()
        {
            try
            {
                i18FilePath = GlobalVariables.agentDirectoryPath + @"data\AgentApplicationResources_" + GlobalVariables.GetOSLocale() + ".properties";
                i18FilePathEng = GlobalVariables.agentDirectoryPath + @"data\AgentApplicationResources.properties";

                if (!File.Exists(i18FilePath))
                {
                    i18FilePath = i18FilePathEng;
                }
                i18Values = Loadi18File(i18FilePath);
                i18ValuesEng = Loadi18File(i18FilePathEng);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("LoadI18FilesFromAgentDirectoryPath : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }
    }
}
