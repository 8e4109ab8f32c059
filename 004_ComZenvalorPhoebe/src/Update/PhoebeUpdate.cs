/*
 * Fetches the version document with WebClient on background threads, parses it, and compares
 * Program/Version with the locally installed version from GetVersionfromFile. The static
 * sm_UpdateState decides what follows. For AUTOCHECK the check stops, reports a forced update, or
 * downloads the packages quietly and reports TipUpdate. For any other state it hands the result to
 * m_CheckUpdateDelegate, and a caller can later pass the same bytes to RootXmlProcess to download.
 * Every callback runs on the worker thread, so handlers that touch UI must dispatch to the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Update
{
    /// <summary>
    /// 更新的状态
    /// </summary>
    public enum UpdateState
    {
        /// <summary>
        /// Set when the automatic check finds nothing newer, or when its quiet download fails.
        /// </summary>
        NoUpdate,
        /// <summary>
        /// CheckVersion only handles the result itself for this value; every other value takes the
        /// reporting path.
        /// </summary>
        AUTOCHECK,
        CheckUpdate,
        AutoUpdate,
        /// <summary>
        /// Set only after the quiet download of all packages has succeeded.
        /// </summary>
        TipUpdate,
        /// <summary>
        /// Set when the document's ForceUpdate is yes; no packages are downloaded in that case.
        /// </summary>
        ForceUpdate
    }

    /// <summary>
    /// 检查或下载更新时的错误
    /// </summary>
    public enum UpdateConnectError
    {
        /// <summary>
        /// Reported when the version document cannot be downloaded.
        /// </summary>
        UpdateErrorConnect,
        UpdateErrorLoadFileError,
        /// <summary>
        /// Reported when the document cannot be parsed or its Version cannot be read as a version.
        /// </summary>
        UpdateErrorNormal
    }

    /// <summary>
    /// Checks the update server's version document (program.root.xml) against the installed
    /// version (Update\Version.xml) and downloads the packages it lists to Update\Program\ in the
    /// public data folder (which UpdatePhoebe.exe removes once applied), where UpdatePhoebe.exe
    /// reads them through Update\ProgramDownloaded.xml.
    /// The document: Phoebe/Program with Version, ForceUpdate (yes/no), Descs/Desc and
    /// Files/File (Path under the install folder, Url of the zip package, Version).
    /// </summary>
    public class PhoebeUpdate
    {
        /// <summary>
        /// The descriptions array is null when no newer version exists; the raw document bytes are
        /// passed either way.
        /// </summary>
        public delegate void CheckUpdateDelegate(bool bNeedUpdate, byte[] sRootxml, string[] sDesList);
        /// <summary>
        /// The int is an UpdateConnectError value cast to int.
        /// </summary>
        public delegate void UpdateErrorDelegate(int res, string error);
        /// <summary>
        /// iCompleteNum counts attempted packages, including one that failed. An empty list yields
        /// a single call with 0, 0, an empty path and true.
        /// </summary>
        public delegate void LoadFileProgressDelegate(int iCompleteNum, int iTotalNum, string sFilePath, bool bRes);
        /// <summary>
        /// Receives true only when every package was downloaded and ProgramDownloaded.xml was
        /// saved.
        /// </summary>
        public delegate void LoadFileCompleteDelegate(bool bRetcode);
        public delegate void AutoUpdateDelegate(UpdateState updateState, byte[] sRootxml);

        /// <summary>
        /// The address is passed through NetLinkManager.GetRequestUrl before each request.
        /// </summary>
        public const string s_sRootXmlUrl = "update.photo.example/phoebe/program.root.xml";

        /// <summary>
        /// The state of the running check: AUTOCHECK at start, CheckUpdate from the window.
        /// </summary>
        public static UpdateState sm_UpdateState = UpdateState.NoUpdate;

        /// <summary>
        /// These public callbacks are set by the caller before starting a thread. A null callback
        /// means that event is not reported.
        /// </summary>
        public CheckUpdateDelegate m_CheckUpdateDelegate = null;
        public UpdateErrorDelegate m_CheckVersionError = null;
        public LoadFileProgressDelegate m_LoadFileProgressDelegate = null;
        public LoadFileCompleteDelegate m_LoadFileCompleteDelegate = null;
        public UpdateErrorDelegate m_LoadProgramFileError = null;
        public AutoUpdateDelegate m_AutoUpdateDownloadedCompletedDelegate = null;
        public AutoUpdateDelegate m_AutoUpdateMustbeUpdatedDelegate = null;

        /// <summary>
        /// This is computed once per instance. Packages go into its Program subfolder, and the
        /// download record is written to ProgramDownloaded.xml inside it.
        /// </summary>
        private string m_sUpdatePath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\Update";

        public PhoebeUpdate()
        {
        }

        /// <summary>
        /// Starts the version check on a background thread.
        /// </summary>
        public void UpdateManager()
        {
            Thread thread = new Thread(new ThreadStart(CheckVersion));
            // As a background thread it does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Downloads the packages the version document lists, on a background thread.
        /// </summary>
        public void RootXmlProcess(byte[] sRootxml)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(DownloadThread));
            thread.IsBackground = true;
            // The document bytes travel as the thread parameter, and DownloadThread casts them
            // back.
            thread.Start(sRootxml);
        }

        /// <summary>
        /// Fetches and compares the versions; the automatic check downloads a newer version itself.
        /// </summary>
        public void CheckVersion()
        {
            byte[] sRootxml = null;
            try
            {
                sRootxml = DownloadData(s_sRootXmlUrl);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[PhoebeUpdate.CheckVersion]: " + ex.Message, true);
                if (m_CheckVersionError != null)
                {
                    // Only the download step is in this try block, so network failures are
                    // reported as UpdateErrorConnect.
                    m_CheckVersionError((int)UpdateConnectError.UpdateErrorConnect, ex.Message);
                }
                return;
            }

            XmlDocument rootDoc;
            Version serverVersion;
            try
            {
                rootDoc = LoadXml(sRootxml);
                // A missing Phoebe, Program or Version element causes a NullReferenceException,
                // and a malformed version string causes a format error. Both are caught below and
                // reported as UpdateErrorNormal.
                serverVersion = new Version(rootDoc["Phoebe"]["Program"]["Version"].InnerText.Trim());
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[PhoebeUpdate.CheckVersion]: " + ex.Message, true);
                if (m_CheckVersionError != null)
                {
                    m_CheckVersionError((int)UpdateConnectError.UpdateErrorNormal, ex.Message);
                }
                return;
            }

            // System.Version compares numerically, part by part. For example, 2.10 is newer than
            // 2.9 because 10 > 9, whereas a string comparison would give the opposite.
            bool bNeedUpdate = serverVersion > GetVersionfromFile.m_clVersionLocalProgram;
            if (sm_UpdateState == UpdateState.AUTOCHECK)
            {
                if (!bNeedUpdate)
                {
                    sm_UpdateState = UpdateState.NoUpdate;
                    return;
                }
                // A forced update is reported together with the raw bytes, and nothing is
                // downloaded here.
                if (IsForceUpdate(rootDoc))
                {
                    sm_UpdateState = UpdateState.ForceUpdate;
                    if (m_AutoUpdateMustbeUpdatedDelegate != null)
                    {
                        m_AutoUpdateMustbeUpdatedDelegate(UpdateState.ForceUpdate, sRootxml);
                    }
                    return;
                }
                // An optional update is downloaded quietly and then offered.
                if (DownloadPackages(rootDoc))
                {
                    sm_UpdateState = UpdateState.TipUpdate;
                    if (m_AutoUpdateDownloadedCompletedDelegate != null)
                    {
                        m_AutoUpdateDownloadedCompletedDelegate(UpdateState.TipUpdate, sRootxml);
                    }
                }
                else
                {
                    // A failed quiet download ends the automatic check with no error callback.
                    sm_UpdateState = UpdateState.NoUpdate;
                }
                return;
            }

            if (m_CheckUpdateDelegate != null)
            {
                // On the manual path sm_UpdateState is left as it is, and descriptions are read
                // only when a newer version exists.
                m_CheckUpdateDelegate(bNeedUpdate, sRootxml, bNeedUpdate ? GetDescs(rootDoc) : null);
            }
        }

        private void DownloadThread(object param)
        {
            bool bRet = false;
            try
            {
                // A null parameter or any parse or IO error lands in the catch with bRet still
                // false, so the complete callback fires exactly once either way.
                bRet = DownloadPackages(LoadXml(param as byte[]));
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[PhoebeUpdate.RootXmlProcess]: " + ex.Message, true);
            }
            if (m_LoadFileCompleteDelegate != null)
            {
                m_LoadFileCompleteDelegate(bRet);
            }
        }

        /// <summary>
        /// Downloads every package to Update\Program\ and writes Update\ProgramDownloaded.xml with the
        /// status DownloadCompleted once all of them are there.
        /// </summary>
        public bool DownloadPackages(XmlDocument rootDoc)
        {
            XmlNode programNode = rootDoc["Phoebe"]["Program"];
            XmlNodeList files = programNode["Files"] == null ? null : programNode["Files"].ChildNodes;
            int iTotal = 0;
            if (files != null)
            {
                // Only element children are counted, so whitespace and comment nodes do not
                // inflate the total passed to the progress callback.
                foreach (XmlNode node in files)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        iTotal++;
                    }
                }
            }
            if (!Directory.Exists(m_sUpdatePath + "\\Program"))
            {
                // CreateDirectory also creates the Update folder if it is missing.
                Directory.CreateDirectory(m_sUpdatePath + "\\Program");
            }

            XmlDocument downloaded = new XmlDocument();
            // The record starts with the status Downloading. It exists only in memory until every
            // package has succeeded.
            downloaded.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><Downloaded><Status>Downloading</Status><Program><Version></Version><ForceUpdate></ForceUpdate><Descs></Descs><Files></Files></Program></Downloaded>");
            XmlNode downProgram = downloaded["Downloaded"]["Program"];
            downProgram["Version"].InnerText = programNode["Version"].InnerText.Trim();
            // Whatever the document contains, the record stores ForceUpdate as exactly yes or no.
            downProgram["ForceUpdate"].InnerText = IsForceUpdate(rootDoc) ? "yes" : "no";
            foreach (string sDesc in GetDescs(rootDoc))
            {
                XmlNode desc = downloaded.CreateElement("Desc");
                desc.InnerText = sDesc;
                downProgram["Descs"].AppendChild(desc);
            }

            int iComplete = 0;
            bool bAllOK = true;
            if (files != null)
            {
                foreach (XmlNode node in files)
                {
                    if (node.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    // The name comes from the package's position in the list; for example, the
                    // third package becomes Update\Program\program2.zip. The same relative path is
                    // later stored as Source, and an older file of that name is overwritten.
                    string sSource = "Update\\Program\\program" + iComplete.ToString() + ".zip";
                    bool bRes = true;
                    try
                    {
                        // A missing Url element throws inside the try block and counts as a failed
                        // package.
                        byte[] data = DownloadData(node["Url"].InnerText.Trim());
                        File.WriteAllBytes(PhoebeGlobalUtil.GetPublicAppDataPath() + "\\" + sSource, data);
                    }
                    catch (Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("[PhoebeUpdate.DownloadPackages]: " + ex.Message, true);
                        bRes = false;
                        bAllOK = false;
                    }
                    // The counter advances even on failure. For example, if the second of three
                    // packages fails, the callback receives 2, 3, its path and false.
                    iComplete++;
                    if (m_LoadFileProgressDelegate != null)
                    {
                        m_LoadFileProgressDelegate(iComplete, iTotal, node["Path"].InnerText, bRes);
                    }
                    if (!bRes)
                    {
                        // The first failure stops the loop, and the remaining packages are not
                        // attempted.
                        break;
                    }
                    XmlNode file = downloaded.CreateElement("File");
                    AppendText(downloaded, file, "Path", node["Path"].InnerText);
                    AppendText(downloaded, file, "Source", sSource);
                    // A file without its own Version takes the program's version.
                    AppendText(downloaded, file, "Version", node["Version"] == null ? downProgram["Version"].InnerText : node["Version"].InnerText);
                    downProgram["Files"].AppendChild(file);
                }
            }
            if (iTotal == 0 && m_LoadFileProgressDelegate != null)
            {
                m_LoadFileProgressDelegate(0, 0, "", true);
            }
            // With no packages or any failure, the method returns false and no
            // ProgramDownloaded.xml is written by this call.
            if (!bAllOK || iTotal == 0)
            {
                return false;
            }
            // Status changes to DownloadCompleted only here, just before the record is saved.
            downloaded["Downloaded"]["Status"].InnerText = "DownloadCompleted";
            downloaded.Save(m_sUpdatePath + "\\ProgramDownloaded.xml");
            return true;
        }

        private static void AppendText(XmlDocument doc, XmlNode parent, string sName, string sText)
        {
            XmlNode node = doc.CreateElement(sName);
            node.InnerText = sText;
            parent.AppendChild(node);
        }

        private static bool IsForceUpdate(XmlDocument rootDoc)
        {
            XmlNode force = rootDoc["Phoebe"]["Program"]["ForceUpdate"];
            // Only an exact, case-sensitive yes after trimming counts; Yes or a missing element
            // gives false.
            return force != null && force.InnerText.Trim() == "yes";
        }

        private static string[] GetDescs(XmlDocument rootDoc)
        {
            // A missing Descs element yields an empty array, not null. Texts are taken untrimmed
            // and only from element children.
            List<string> lstDescs = new List<string>();
            XmlNode descs = rootDoc["Phoebe"]["Program"]["Descs"];
            if (descs != null)
            {
                foreach (XmlNode node in descs.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        lstDescs.Add(node.InnerText);
                    }
                }
            }
            return lstDescs.ToArray();
        }

        private static XmlDocument LoadXml(byte[] data)
        {
            XmlDocument doc = new XmlDocument();
            using (MemoryStream stream = new MemoryStream(data))
            {
                // Loading from a stream lets XmlDocument take the encoding from the document's own
                // declaration.
                doc.Load(stream);
            }
            return doc;
        }

        private static byte[] DownloadData(string sUrl)
        {
            // A new WebClient is used and disposed for each call, and the whole response is held
            // in memory. Network exceptions reach the caller's try block.
            using (WebClient client = new WebClient())
            {
                return client.DownloadData(NetLinkManager.GetRequestUrl(sUrl));
            }
        }
    }
}
