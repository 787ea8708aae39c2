/*
 * Reads key=value lines from text files into an in-memory dictionary and looks up localized
 * strings in it, falling back to the key itself when no value is found. LoadPropertyFile can be
 * called more than once to merge several files, because keys already present are not overwritten.
 * The constructors and methods log exceptions through LoggerUtil instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AgentUtil
{ 
    class PropertyFileLoader
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();

        String START_I18N = "[i18n]";
        String END_I18N = "[/i18n]";

        public PropertyFileLoader()
        {
			try{
				dictionary = new Dictionary<string, string>();
			}catch(Exception e){
				LoggerUtil.ErrorLog(string.Format("Exception caught : {0}", e), ".ctor");
			}
        }

        public PropertyFileLoader(string fileName) 
        {
			try{           
				dictionary = new Dictionary<string, string>();
				LoadPropertyFile(fileName);
			}catch(Exception e){
				LoggerUtil.ErrorLog(string.Format("Exception caught : {0}", e), ".ctor");
			}
        }

        public void LoadPropertyFile(string fileName)
        {
			try{
				foreach (string line in File.ReadAllLines(fileName))
	            {
	                // Blank lines, lines starting with ;, # or ' and lines with no = are skipped.
	                // Leading spaces are not trimmed before this check, so "  # x=1" still loads,
	                // with key "# x".
	                if ((!string.IsNullOrEmpty(line)) && (!line.StartsWith(";")) && (!line.StartsWith("#")) && (!line.StartsWith("'")) && (line.Contains("=")))
	                {
	                    // The split is on the first =, so "url=a=b" gives key "url" and value
	                    // "a=b".
	                    int index = line.IndexOf('=');
	                    string key = line.Substring(0, index).Trim();
	                    string value = line.Substring(index + 1).Trim();
	
	                    // One pair of matching outer quotes is stripped, so "\"Hi\"" becomes Hi; a
	                    // lone quote character has length 1 and is kept as it is.
	                    if (value.Length >= 2 && ((value.StartsWith("\"") && value.EndsWith("\"")) || (value.StartsWith("'") && value.EndsWith("'"))))
	                    {
	                        value = value.Substring(1, value.Length - 2);
	                    }
	                    
	                    // The first value read for a key wins, both within this file and across
	                    // earlier loads.
	                    if( !dictionary.ContainsKey(key) ) {
							dictionary.Add(key, value);
	                    }
	                }
	            }
			}catch(Exception e){
				// An exception stops the reading but keeps the pairs already added.
				LoggerUtil.ErrorLog(string.Format("Exception caught : {0}", e), "LoadPropertyFile");
			}
        }
        
        // I18N 対応
        public string GetI18NValue(string key)
        {
            string val = string.Empty;
            try
            {
                if (dictionary.ContainsKey(key))
                {
                    val = dictionary[key];
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog(string.Format("Exception caught : {0}", e), "GetI18NValue");
            }
            
            // A missing key and an empty stored value both return the key itself. A null key
            // throws in ContainsKey, is logged, and null is returned.
            if (val.Length == 0)
            {
                val = key;
            }
            return val;
        }
        
        public string ConvertToI18NKey(String key)
        {
            string tmp = string.Empty;
            try
            {
                // For example, "Title" becomes "[i18n]Title[/i18n]".
                tmp = START_I18N + key + END_I18N;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog(string.Format("Exception caught : {0}", e), "ConvertToI18NKey");
                tmp = string.Empty;
            }
            return tmp;
        }
    }
}
