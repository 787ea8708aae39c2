/*
 * Loads localized text from .properties files and looks strings up by key. A load method picks the
 * locale-specific file under a data folder, or the English file when that one is missing. It fills
 * two static dictionaries: one from the chosen file, and one always from the English file.
 * GetI18NValue checks the locale dictionary, then the English one, and finally returns the key
 * itself, so a lookup never throws to its caller. Both dictionaries start empty, so a load method
 * has to run before lookups return real text. Errors throughout are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
namespace AgentUtil
{
    static class I18Handler
    {
        #region Private Variables
        /// <summary>
        /// These markers are what ConvertToI18NKey places around a key. The lookups in this class
        /// use the bare key as it appears in the file.
        /// </summary>
        private static string START_I18N = "[i18n]";
        private static string END_I18N = "[/i18n]";
        /// <summary>
        /// Each load replaces these dictionaries wholesale rather than merging into them. A second
        /// load therefore drops every string from the first.
        /// </summary>
        private static Dictionary<string, string> i18Values = new Dictionary<string, string>();
        private static Dictionary<string, string> i18ValuesEng = new Dictionary<string, string>();
        private static string i18FilePath = String.Empty;
        private static string i18FilePathEng = String.Empty;
        #endregion Private Variables

        #region Private Methods
        /// <summary>
        /// Parses one file into a fresh dictionary. A line is taken only if it is non-empty, does
        /// not begin with ;, # or ', and contains =. It is split at the first =, with both sides
        /// trimmed, so title = A=B gives key title and value A=B. The comment markers are tested on
        /// the raw line, so an indented comment that contains = is read as an entry. For a repeated
        /// key the first value stays, and later ones are only logged.
        /// </summary>
        private static Dictionary<String, String> Loadi18File(String filePath)
        {
            Dictionary<String, String> passedi18Values = new Dictionary<String, String>();
            try
            {
                String[] lines = System.IO.File.ReadAllLines(filePath);
                foreach (String line in lines)
                {
                    // Skip empty lines and comment lines
                    if (string.IsNullOrEmpty(line) || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("'") || !line.Contains("="))
                        continue;

                    // Find the index of the equal sign
                    int equalIndex = line.IndexOf('=');

                    // Extract the key and value
                    string key = line.Substring(0, equalIndex).Trim();
                    string value = line.Substring(equalIndex + 1).Trim();

                    // Remove quotes from the value if present
                    if ((value.StartsWith("\"") && value.EndsWith("\"")) || (value.StartsWith("'") && value.EndsWith("'")))
                    {
                        // Removes one pair of matching outer quotes: "Hello" becomes Hello. A
                        // value that opens with a double quote and closes with a single one keeps
                        // both.
                        value = value.Substring(1, value.Length - 2);
                    }

                    // Add the key-value pair to the dictionary
                    if (passedi18Values.ContainsKey(key))
                        LoggerUtil.ErrorLog("LoadPropertyFile : Already contains key : \"{0}\"", key);
                    else
                        passedi18Values.Add(key, value);

                }
            }
            catch (Exception ex)
            {
                // ReadAllLines throws before any entry is added, so a missing or unreadable file
                // returns an empty dictionary instead of raising an exception.
                LoggerUtil.ErrorLog("LoadPropertyFile : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            return passedi18Values;
        }
        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Wraps a key in the markers, so title becomes [i18n]title[/i18n]. A null key gives
        /// [i18n][/i18n], because string concatenation treats null as empty.
        /// </summary>
        public static string ConvertToI18NKey(string key)
        {
            string i18nKey = string.Empty;
            try
            {
                i18nKey = START_I18N + key + END_I18N;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ConvertToI18NKey : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                i18nKey = string.Empty;
            }
            return i18nKey;
        }

        /// <summary>
        /// Falls back in order: the locale dictionary, then the English dictionary, then the key
        /// unchanged. The unchanged key is also what every lookup returns before any load has run.
        /// A null key makes ContainsKey throw; the catch logs it, and null comes back.
        /// </summary>
        public static string GetI18NValue(string key)
        {
            string i18NValue = key;
            try
            {
                if (i18Values.ContainsKey(key))
                {
                    i18NValue = i18Values[key];
                }
                else if (i18ValuesEng.ContainsKey(key))
                {
                    i18NValue = i18ValuesEng[key];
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
            return i18NValue;
        }
        public static void LoadI18Files()
        {
            try
            {
                // The path is built by plain concatenation, so the base path must end with a
                // backslash. With a locale value fr, the result ends in
                // data\AgentApplicationResources_fr.properties.
                i18FilePath = GlobalVariables.GetbaseFilePath() + @"data\AgentApplicationResources_" + GlobalVariables.GetOSLocale() + @".properties";
                i18FilePathEng = GlobalVariables.GetbaseFilePath() + @"data\AgentApplicationResources.properties";
                // When there is no locale file, both dictionaries are filled from the English
                // file, so the English fallback in GetI18NValue finds nothing the first lookup
                // missed.
                if (!File.Exists(i18FilePath))
                {
                    i18FilePath = i18FilePathEng;
                }
                i18Values = Loadi18File(i18FilePath);
                i18ValuesEng = Loadi18File(i18FilePathEng);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("LoadI18Files : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Works like LoadI18Files, but roots both paths at GlobalVariables.agentDirectoryPath.
        /// That value needs the same trailing backslash, since it is joined the same way.
        /// </summary>
        public static void LoadI18FilesFromAgentDirectoryPath()
        {
            try
            {
                i18FilePath = GlobalVariables.agentDirectoryPath + @"data\AgentApplicationResources_" + GlobalVariables.GetOSLocale() + @".properties";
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
        #endregion Public Methods
    }
}
