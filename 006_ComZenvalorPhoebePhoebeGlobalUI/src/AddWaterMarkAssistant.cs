/*
 * Keeps one process-wide list of the watermark texts a user has used, and moves it to and from a
 * per-account text file with one entry per line. AddWaterMarkUserControl calls
 * LoadUsedWaterMarkText, reads and appends to UsedWaterTextList directly, then calls
 * SaveUsedWaterMarkText. Loading and saving share one static lock, so a load and a save never
 * interleave on the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 添加水印功能助手类
    /// </summary>
   public class AddWaterMarkAssistant
    {
       /// <summary>
       /// Guards only the load and save methods. Reading or changing the list through
       /// UsedWaterTextList happens outside it.
       /// </summary>
       static object m_waterMarkLock = new object();

       private List<string> m_sAddWaterText;
       /// <summary>
       /// Returns the live list, not a copy. Whatever callers add here is exactly what
       /// SaveUsedWaterMarkText writes.
       /// </summary>
       public List<string> UsedWaterTextList
       {
           get
           {
               return m_sAddWaterText;
           }
       }

       private AddWaterMarkAssistant()
       {
            m_sAddWaterText = new List<string>();
        }

       private static volatile AddWaterMarkAssistant instance = null;
       private static object syncRoot = new object();

       public static AddWaterMarkAssistant UniqueInstance
       {
           get {
               // Double-checked creation: the volatile field plus the lock make sure only one
               // instance is built, even when the property is first read from several threads.
               if (instance == null)
               {
                   lock (syncRoot)
                   {
                       if (instance == null)
                       {
                           instance = new AddWaterMarkAssistant();
                       }
                   }
               }
               return instance;
           }
       }

       public void LoadUsedWaterMarkText(string sLoginName)
       {
           lock (m_waterMarkLock)
           {
               string path = GetUsedWaterTextPath(sLoginName);
               if (File.Exists(path))
               {
                   // The list is cleared only when the file exists. A missing file leaves the
                   // earlier entries in memory.
                   m_sAddWaterText.Clear();
                   StreamReader sr = new StreamReader(path);
                   string sTempText = sr.ReadLine();
                   // Reading stops at the first empty line or at end of file, so entries after a
                   // blank line are not loaded.
                   while (!string.IsNullOrEmpty(sTempText))
                   {
                       m_sAddWaterText.Add(sTempText);
                       sTempText = sr.ReadLine();
                   }
                   sr.Close();
               }
           }
       }
       public void SaveUsedWaterMarkText(string sLoginName)
       {
           lock (m_waterMarkLock)
           {
               string path = GetUsedWaterTextPath(sLoginName);
               // An empty users path means nothing is written.
               if (string.IsNullOrEmpty(path))
               {
                   return;
               }
               // FileMode.Create replaces any existing file, so the file always mirrors the whole
               // list.
               FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
               StreamWriter sw = new StreamWriter(fs);
               foreach (string line in m_sAddWaterText)
               {
                   sw.WriteLine(line);
               }
               sw.Close();
           }
       }
       //获取保存添加过的水印文本文件
       public string GetUsedWaterTextPath(string sLoginName)
       {
           string sUsersPath = PhoebeGlobalUtil.GetUsersPath();
           if (string.IsNullOrEmpty(sUsersPath))
           {
               return string.Empty;
           }
           // The login name is appended to the users path as is. Example: a users path "D:\U\" and
           // login "abc" give "D:\U\abc\WaterMark.Txt".
           return sUsersPath + sLoginName + "\\WaterMark.Txt";
       }

    }
}
