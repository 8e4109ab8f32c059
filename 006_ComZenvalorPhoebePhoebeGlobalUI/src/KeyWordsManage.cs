using System;
using System.Collections.Generic;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// The check of album names and watermark texts against the blocked words kept in
    /// KeyWords.txt beside the program (one word per line, lines starting with # are comments).
    /// </summary>
    public static class KeyWordsManage
    {
        public const string s_KeyWordsFileName = "KeyWords.txt";

        private static List<string> s_KeyWords = null;
        private static readonly object s_Lock = new object();

        /// <summary>
        /// True when the text holds a blocked word, whatever its case.
        /// </summary>
        public static bool IsCheckWords(string sText)
        {
            if (String.IsNullOrEmpty(sText))
            {
                return false;
            }
            string sLowerText = sText.ToLower();
            foreach (string sWord in GetKeyWords())
            {
                if (sLowerText.Contains(sWord))
                {
                    return true;
                }
            }
            return false;
        }

        private static List<string> GetKeyWords()
        {
            lock (s_Lock)
            {
                if (s_KeyWords == null)
                {
                    s_KeyWords = new List<string>();
                    string sFilePath = Path.Combine(PhoebeGlobalUtil.GetAppPath(), s_KeyWordsFileName);
                    try
                    {
                        foreach (string sLine in File.ReadAllLines(sFilePath))
                        {
                            string sWord = sLine.Trim().ToLower();
                            if (sWord.Length > 0 && !sWord.StartsWith("#"))
                            {
                                s_KeyWords.Add(sWord);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("[KeyWordsManage]: " + ex.Message, false);
                    }
                }
                return s_KeyWords;
            }
        }
    }
}
