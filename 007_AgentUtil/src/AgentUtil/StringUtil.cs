/*
 * Offers static string helpers: one pulls a four-character code from between two markers, the
 * other two HTML-decode and HTML-encode text through HttpUtility, each giving an empty string when
 * it cannot produce a result.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace AgentUtil {
    // Provides String utility functions
    class StringUtil {

        public static string getSubString(string fullString, string startString, string endString) {
            string subString = string.Empty;
            try {

                int messageStartPos = fullString.IndexOf(startString);

                // A start marker at index 0 is rejected because the test is > 0, not >= 0; the
                // marker must also not end the string. The end marker likewise must not sit at the
                // very start of the remainder.
                if(messageStartPos > 0 && (messageStartPos + startString.Length < fullString.Length)) {
                    string remainingString = fullString.Substring(messageStartPos + startString.Length);
                    int messageEndPos = remainingString.IndexOf(endString);
                    if(messageEndPos > 0 && (messageEndPos < remainingString.Length)) {
                        string tempUpdateCode = remainingString.Remove(messageEndPos);
                        // Only a piece of exactly 4 characters is accepted; e.g. "code=1234;" with
                        // "=" and ";" gives remainder "1234;", end position 4 and returns "1234",
                        // while any other length returns empty.
                        if(!String.IsNullOrEmpty(tempUpdateCode) && tempUpdateCode.Length == 4) {
                            subString = tempUpdateCode;
                        }

                    }
                }
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("StringDecode : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            return subString;
        }

        public static string StringDecode(string stringToDecode) {
            string decodedString = string.Empty;
            try {
                decodedString = HttpUtility.HtmlDecode(stringToDecode);
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("StringDecode : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                decodedString = string.Empty;
            }

            return decodedString;
        }

        public static string StringEncode(string stringToEncode) {
            string encodedString = string.Empty;
            try {
                encodedString = HttpUtility.HtmlEncode(stringToEncode);
            }
            catch(Exception e) {
                LoggerUtil.ErrorLog("StringEncode : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                encodedString = string.Empty;
            }

            return encodedString;
        }
    }
}
