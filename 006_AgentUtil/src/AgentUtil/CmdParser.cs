/*
 * Splits an input text on '\n' at construction time and then searches the resulting lines with a
 * cursor that only moves forward. IndexOf resumes from where the last call stopped, so repeated
 * calls return successive matches until ResetIterator starts again at the first line.
 * IsPresentAtIndex checks a single line, usually one that IndexOf returned, and treats -1 as no
 * match. Exceptions are logged and turned into -1 or false.
 */
using System;
using System.Collections.Generic;

namespace AgentUtil
{
    class CmdParser
    {
        private string input;

        /// <summary>
        /// Cursor shared by every IndexOf call; it only grows until ResetIterator sets it back to
        /// 0.
        /// </summary>
        private int iterator;

        /// <summary>
        /// Lines without their '\n'; for CRLF input each line keeps its trailing '\r'.
        /// </summary>
        private List<string> individualLines = new List<string>();

        public CmdParser(string s)
        {
            input = s;
            SplitIndividualLines();
            ResetIterator();
        }

        public int IndexOf(string word)
        {
            try
            {
                LoggerUtil.DebugLog("@@@ Inside CmdParser.IndexOf @@@");
                while (iterator < individualLines.Count)
                {
                    if (individualLines[iterator].Contains(word))
                    {
                        // Returns the matching index and moves the cursor past it, so for the
                        // lines "a","b","a" IndexOf("a") gives 0, then 2, then -1.
                        return iterator++;
                    }
                    else
                    {
                        iterator++;
                    }
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("SplitIndividualLines: Exception caught {0}", e.Message);
            }

            return -1;
        }

        public bool IsPresentAtIndex(int index, string word)
        {
            try
            {
                LoggerUtil.DebugLog("@@@ Inside CmdParser.IsPresentAtIndex @@@");

                // A failed IndexOf maps to false here; any other out-of-range index throws, is
                // caught below, and also gives false.
                if (-1 == index)
                {
                    return false;
                }

                return individualLines[index].Contains(word);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("SplitIndividualLines: Exception caught {0}", e.Message);
            }

            return false;
        }

        public int LenOfInput()
        {
            LoggerUtil.DebugLog("@@@ Inside CmdParser.LenOfInput @@@");
            return input.Length;
        }

        public void ResetIterator()
        {
            iterator = 0;
        }

        /// <summary>
        /// Appends to the existing list, so calling this again after the constructor duplicates
        /// every line; null input throws on input.Length, is logged, and leaves the list empty.
        /// </summary>
        public void SplitIndividualLines()
        {
            LoggerUtil.DebugLog("@@@ Inside CmdParser.LenOfInput @@@");
            string temp = string.Empty;
            try
            {
                // The split keeps empty lines, e.g. "x\n\ny" yields "x", "", "y".
                for (int i = 0; i < input.Length; i++)
                {
                    if (input[i] != '\n')
                    {
                        temp = temp + input[i];
                    }
                    else
                    {
                        individualLines.Add(temp);
                        temp = string.Empty;
                    }
                }

                // The last piece is added only if it is non-empty, so "x\ny\n" yields just "x" and
                // "y", with no empty final line.
                if (temp.Length >= 1)
                {
                    individualLines.Add(temp);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("SplitIndividualLines: Exception caught {0}", e.Message);
            }
        }
    }
}
