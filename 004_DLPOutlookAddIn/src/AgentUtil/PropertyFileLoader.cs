using System;
using System.Collections.Generic;
using System.IO;

namespace AgentUtil
{
    /// <summary>
    /// Class for storing property file content
    /// </summary>
    class PropertyFileLoader
    {
        /// <summary>
        /// Keys map to translated strings; the first definition of a key in the file wins.
        /// </summary>
        private Dictionary<string, string> dictionary = new Dictionary<string, string>();
        private string START_I18N = "[i18n]";
        private string END_I18N = "[/i18n]";

        public PropertyFileLoader()
        {
            try
            {
                dictionary = new Dictionary<string, string>();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught : {ex}", ".ctor");
            }
        }

        /// <summary>
        /// Constructor accepting property file name
        /// </summary>
        /// <param name="fileName">Property file with full path</param>
        public PropertyFileLoader(string fileName)
        {
            try
            {
                dictionary = new Dictionary<string, string>();
                LoadPropertyFile(fileName);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught : {ex}", ".ctor");
            }
        }

        /// <summary>
        /// Load i18n values from property file
        /// </summary>
        /// <param name="fileName">Property file with full path</param>
        public void LoadPropertyFile(string fileName)
        {
            // Any exception is logged, not thrown, and pairs added before it stay in the
            // dictionary.
            try
            {
                // Read all the liens form the files
                var propertyContent = File.ReadAllLines(fileName);

                // Comment characters are only recognized in the first column, so an indented ';'
                // line that holds '=' is still read as a pair.
                foreach (var line in propertyContent)
                {
                    // Process only if a line is a non-empty line and not starting with any comment character
                    if (!string.IsNullOrEmpty(line) && !line.StartsWith(";") && !line.StartsWith("#") && !line.StartsWith("'") && line.Contains("="))
                    {
                        // Splits at the first '=', so values may contain '=': "a=b=c" gives key
                        // "a" and value "b=c". A line starting with '=' yields an empty key.
                        int indexOfEquals = line.IndexOf('=');

                        // Extract the key
                        string key = line.Substring(0, indexOfEquals).Trim();

                        // Extract the value
                        string value = line.Substring(indexOfEquals + 1).Trim();

                        // Remove quotes from the value if any
                        if ((value.StartsWith("\"") && value.EndsWith("\"")) || (value.StartsWith("'") && value.EndsWith("'")))
                        {
                            // Strips one matching pair only: "\"hi\"" becomes hi, while mismatched
                            // quotes are kept.
                            value = value.Substring(1, value.Length - 2);
                        }

                        // Add key-value pair to the dictionary if the key doesn't already exists in the dictionary
                        // Avoiding duplicate keys with different values
                        if (!dictionary.ContainsKey(key))
                        {
                            dictionary.Add(key, value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught : {ex}", "LoadPropertyFile");
            }
        }

        /// <summary>
        /// Get string associate with the key from the dictionary
        /// </summary>
        /// <param name="key">Key for which i18n value to be read</param>
        /// <returns>i18n value or original key</returns>
        public string GetI18NValue(string key)
        {
            string value = string.Empty;
            try
            {
                if (dictionary.ContainsKey(key))
                {
                    value = dictionary[key];
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught : {ex}", "GetI18NValue");
            }

            // A key that is absent or has an empty value falls back to the key text itself.
            if (value.Length == 0)
            {
                value = key;
            }
            return value;
        }

        /// <summary>
        /// Convert the input string to i18n key
        /// </summary>
        /// <param name="key">i18n key</param>
        /// <returns></returns>
        public string ConvertToI18NKey(string key)
        {
            string result = string.Empty;
            try
            {
                // For example "Title" gives "[i18n]Title[/i18n]".
                result = START_I18N + key + END_I18N;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught : {ex}", "ConvertToI18NKey");
                result = string.Empty;
            }
            return result;
        }
    }
}
