/*
 * Loads two string tables from .properties files in the agent's data folder and answers key
 * lookups from them. LoadI18Keys fills hashValues from the file for the OS locale, or from the
 * base file when the locale file is missing. It fills hashValuesEn from the base file.
 * GetValueForKey checks the locale table first and then the base table. Both tables are static and
 * shared, so LoadI18Keys must run before any lookup or UnLoadI18Keys call.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace selfserviceportal
{
    class I18Handler
    {
        static string i18DataPath = string.Empty;
        static string i18FilePath = string.Empty;
        static string i18FilePathEn = string.Empty;        

        /// <summary>
        /// Locale table. It is null until LoadI18Keys runs, so GetValueForKey and UnLoadI18Keys
        /// need a prior load.
        /// </summary>
        public static IDictionary<string, string> hashValues { get; set; }
        /// <summary>
        /// Fallback table filled from the base file. It stays empty when the locale file already
        /// fell back to that same base file.
        /// </summary>
        public static IDictionary<string, string> hashValuesEn { get; set; }
        

        public I18Handler()
        {
            
        }

        // To load Internationalization Properties From File
        public static int LoadI18Keys()
        {

            // Returns 0 on success and 1 if opening or reading a file throws. Both tables are
            // replaced with new dictionaries first, so a failed load keeps only the lines read
            // before the error.
            int iRet = 0;
            hashValues = new Dictionary<string, string>();
            hashValuesEn = new Dictionary<string, string>();

            // No separator is added before "data", so gv_agent_path must already end with a path
            // separator for the folder to resolve.
            i18DataPath = global_data.gv_agent_path + "data";
             
            CultureInfo Ci = System.Globalization.CultureInfo.InstalledUICulture;
            i18FilePath = i18DataPath + "\\" + "AgentApplicationResources_" + global_data.GetOSLocale() + ".properties";            
            i18FilePathEn = i18DataPath + "\\" + "AgentApplicationResources" + ".properties";                            
            
            // Without a locale-specific file, the base file is read into hashValues. The equality
            // check further down then skips loading hashValuesEn.
            if (!File.Exists(i18FilePath))
            {
                i18FilePath = i18DataPath + "\\" + "AgentApplicationResources" + ".properties";                                
            }

            try
            {
                string line = string.Empty;
                using (StreamReader sr = new StreamReader(new FileStream(i18FilePath, FileMode.Open, FileAccess.Read)))
                {
                    line = sr.ReadLine();
                    while (line != null)
                    {
                        // A failure on one line only moves on to the next line. Failures that
                        // happen while opening the stream reach the outer catch.
                        try
                        {
                            // Lines starting with # are comments. A line is kept only if splitting
                            // on = gives exactly two parts, so a line with no = or with = in the
                            // value (a=b=c) is dropped. Spaces around = remain part of the key and
                            // the value.
                            if (!line.StartsWith("#"))
                            {
                                //split the line around "="
                                string[] values = line.Split('=');

                                if (values.Length == 2)
                                {
                                    // Add throws on a repeated key, so the first occurrence of a
                                    // key wins and later ones are skipped.
                                    try
                                    {
                                        //add the string key value pairs to the dictionary
                                        hashValues.Add(values[0], values[1]);
                                    }
                                    catch (Exception)
                                    {
                                        //ignore the duplicate key and continue from here
                                        line = sr.ReadLine();
                                        continue;
                                    }
                                }
                            }
                            //read the next line
                            line = sr.ReadLine();
                        }
                        catch (Exception)
                        {
                            //read the next line
                            line = sr.ReadLine();
                        }
                    }
                    sr.Close();
                }

                // The case-insensitive comparison stops the base file from being read twice when
                // the locale file fell back to it. If the base file does not exist, hashValuesEn
                // stays empty.
                if (!i18FilePathEn.ToLower().Equals(i18FilePath.ToLower()) && File.Exists(i18FilePathEn))
                {
                    using (StreamReader sr = new StreamReader(new FileStream(i18FilePathEn, FileMode.Open, FileAccess.Read)))
                    {
                        line = sr.ReadLine();   
                        while (line != null)
                        {
                            try
                            {
                                if (!line.StartsWith("#"))
                                {
                                    //split the line around "="
                                    string[] values = line.Split('=');

                                    if (values.Length == 2)
                                    {
                                        try
                                        {
                                            //add the string key value pairs to the dictionary
                                            hashValuesEn.Add(values[0], values[1]);
                                        }
                                        catch (Exception)
                                        {
                                            //ignore the duplicate key and continue from here
                                            line = sr.ReadLine();
                                            continue;
                                        }
                                    }
                                }
                                //read the next line
                                line = sr.ReadLine();
                            }
                            catch (Exception)
                            {
                                //read the next line
                                line = sr.ReadLine();
                            }
                        }
                        sr.Close();
                    }
                }                
            }
            catch (Exception)
            {
                iRet = 1;
            }
            return iRet;
        }

        //empty the dictionary and other members
        public static void UnLoadI18Keys()
        {
            // Throws if called before LoadI18Keys, because the dictionaries are still null then.
            hashValues.Clear();
            hashValuesEn.Clear();
            i18DataPath = string.Empty;
            i18FilePath = string.Empty;
            i18FilePathEn = string.Empty;
        }    

        //gets the value for a key
        public static string GetValueForKey(string key)
        {
            // Returns string.Empty when the key is in neither table.
            string value = string.Empty;
            //tries different fall back options for locale strings if the default key is not found
            if (hashValues.ContainsKey(key))
            {
                hashValues.TryGetValue(key, out value);
            }
            else if (hashValuesEn.ContainsKey(key))
            {
                hashValuesEn.TryGetValue(key, out value);
            }            
            return value;
        }
    }
}
