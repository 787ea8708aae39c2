/*
 * Wraps .NET file reads and writes so that every failure is logged and nothing is thrown: reads
 * return the empty string on error, and writes only log. Because an empty file also yields "", the
 * return value cannot tell a missing file from an empty one. The two ConvertStringToFile overloads
 * take their arguments in a different order (data then name, versus name then data), so swapping
 * them silently writes to the wrong path.
 */
using System;
using System.IO;
using System.Text;

namespace AgentUtil
{
    class FileUtil
    {
        #region Public Method Declaration.
        /// <summary>
        /// Reads with File.ReadAllText's own encoding detection; a missing, locked or null path
        /// gives "".
        /// </summary>
        public static string ConvertFileToString(string fileName)
        {
            string inputStr = string.Empty;
            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");

            try
            {
                inputStr = File.ReadAllText(fileName);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ConvertFileToString : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");
            return inputStr;
        }

        /// <summary>
        /// StreamReader is given the encoding here but still detects a byte order mark, so a file
        /// starting with a BOM is read in that BOM's encoding.
        /// </summary>
        public static string ConvertFileToString(string fileName, Encoding encoding)
        {
            string inputStr = string.Empty;
            LoggerUtil.DebugLog("@@@ Inside ConvertFileToString @@@");

            try
            {
                using (StreamReader objStreamReader = new StreamReader(fileName, encoding))
                {
                    inputStr = objStreamReader.ReadToEnd();
                    objStreamReader.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ConvertFileToString : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            
            LoggerUtil.DebugLog("@@@ End of ConvertFileToString @@@");
            return inputStr;
        }

        /// <summary>
        /// Data comes first and the name second. StreamWriter(path) creates or overwrites the file
        /// as UTF-8 without a BOM, and the target folder must already exist.
        /// </summary>
        public static void ConvertStringToFile(string fileData, string fileName)
        {
            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");

            try
            {
                using (StreamWriter objStreamWriter = new StreamWriter(fileName))
                {
                    objStreamWriter.Write(fileData);
                    objStreamWriter.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ConvertStringToFile : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");
        }

        /// <summary>
        /// The name comes first here; false means the file is overwritten, not appended to, and
        /// encodings such as Encoding.UTF8 write a BOM at the start.
        /// </summary>
        public static void ConvertStringToFile(string fileName, string fileData, Encoding encoding)
        {
            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");

            try
            {
                using (StreamWriter objStreamWriter = new StreamWriter(fileName, false, encoding))
                {
                    objStreamWriter.Write(fileData);
                    objStreamWriter.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ConvertStringToFile : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            
            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");
        }

        /// <summary>
        /// Has the same error behaviour as ConvertFileToString, but uses the caller's encoding
        /// through File.ReadAllText.
        /// </summary>
        public static string ReadAllText(string fileName, Encoding encoding)
        {
            string inputStr = string.Empty;
            LoggerUtil.DebugLog("@@@ Inside ReadAllText @@@");

            try
            {
                inputStr = File.ReadAllText(fileName, encoding);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ReadAllText : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of ReadAllText @@@");
            return inputStr;
        }

        /// <summary>
        /// Overwrites the whole file through File.WriteAllText; if it fails, the old contents may
        /// remain and only a log line shows it.
        /// </summary>
        public static void WriteAllText(string fileName, string fileData, Encoding encoding)
        {
            LoggerUtil.DebugLog("@@@ Inside WriteAllText @@@");

            try
            {
                File.WriteAllText(fileName, fileData, encoding);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("WriteAllText : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of WriteAllText @@@");
        }
        #endregion
    }
}
