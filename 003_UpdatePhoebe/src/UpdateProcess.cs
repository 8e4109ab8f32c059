/*
 * Applies a downloaded program or resource update package to the application folder. Update drives
 * the run. GetFilePaths reads the entries from the Downloaded XML in the public data folder,
 * existing local files and folders are moved into a backup folder, and each entry's zip is
 * extracted into place. UpdateXml then records the new versions in Version.xml, and Delete clears
 * the backups and the download folder. On failure, backed-up entries are moved back, the
 * Downloaded and DownloadList files are reset to empty skeletons and Delete runs. Progress and the
 * result go to the constructing thread's dispatcher, for program updates only.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace UpdatePhoebe
{
    class UpdateProcess
    {
        public delegate void NoArgDelegate();
        public delegate void UpdatingDelegate(int iCompleteNum, int iTotalNum, string sfileName);
        public delegate void UpdateCompleteDelegate(bool bRetcode, string sDetailDisp);
        /// <summary>
        /// Called with the entry index, the entry count and the full path of the file just
        /// extracted.
        /// </summary>
        public UpdatingDelegate m_updatingDelegate;      
        /// <summary>
        /// Receives false on failure or true after success, always with an empty detail string.
        /// </summary>
        public UpdateCompleteDelegate m_updateCompleteDelegate;   
        // The UI thread that makes this object; progress and the result are posted to it.
        private Dispatcher m_dispatcher = Dispatcher.CurrentDispatcher;
        //
        public readonly string m_sProLoadedXML = PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\ProgramDownloaded.xml";
        public readonly string m_sResLoadedXML = PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\ResourceDownloaded.xml";
        /// <summary>
        /// Version.xml sits under the application folder, while the two Downloaded files sit under
        /// the public data folder; the field initializers resolve both folders when the object is
        /// built.
        /// </summary>
        public readonly string m_sVersionPath = PhoebeGlobalUtil.GetAppPath() + @"\Update\Version.xml";

        #region 写到Xml里的状态

        /// <summary>
        /// 获得下载的升级的XML文件状态
        /// </summary>
        /// <param name="programOrResource">"Program"：为program升级包，"Resource"：为Resource升级包</param>
        public string GetDownloadedXmlStatus(string programOrResource)
        {
            // Reads Downloaded/Status from ProgramDownloaded.xml or ResourceDownloaded.xml; a
            // missing file or element, or any load error, yields null.
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\" + programOrResource + "Downloaded.xml");
                return xmlDocument["Downloaded"]["Status"].InnerText;             
            }
            catch (Exception ex)
            {              
            }

            return null;  
        }

        /// <summary>
        /// 更改下载的升级的XML文件状态
        /// </summary>
        /// <param name="programOrResource">"Program"：为program升级包，"Resource"：为Resource升级包</param>
        public void UpdateDownloadedXmlStatus(string programOrResource, string status)
        {
            // Loads the file, replaces the Status text and saves it back; any failure is
            // swallowed, so callers cannot tell whether the status was written.
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\" + programOrResource + "Downloaded.xml");
                xmlDocument["Downloaded"]["Status"].InnerText = status; //UpdateCompleted, DeleteCompleted
                xmlDocument.Save(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\" + programOrResource + "Downloaded.xml");
            }
            catch (Exception ex)
            {
            }
        } 
        #endregion

        #region 升级内容

        public string m_sForceProp
        {
            get
            {
                // Reloads ProgramDownloaded.xml on every read and has no catch, so a missing file
                // or element throws to the caller.
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(m_sProLoadedXML);
                return xmlDocument["Downloaded"]["Program"]["ForceUpdate"].InnerText;
            }
        }
        #endregion

        #region 升级相关

        #region 辅助结构体 和函数
        public static string GetAppPath()
        {
            // Computed on each call, without the caching that PhoebeGlobalUtil.GetAppPath uses.
            string sAppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            return sAppPath;
        }

        private static bool IsInsideAppPath(string path)
        {
            string basePath = Path.GetFullPath(PhoebeGlobalUtil.GetAppPath());
            // The trailing separator keeps a sibling folder from matching. With base C:\App\, the
            // path C:\AppData\x.dll fails the case-insensitive prefix test, and C:\App\..\x.dll is
            // resolved by GetFullPath to C:\x.dll and fails too.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds one FilePath per child of Downloaded/Program/Files or Downloaded/Resource/Files.
        /// Source becomes UpdateFilePath, Path becomes LocalFilePath, and LocalExsit records
        /// whether that path exists under the application folder. Load or missing-element errors
        /// throw to the caller.
        /// </summary>
        private FilePath[] GetFilePaths(bool programOrResource)
        {
            string sProgramOrResource = "";
            if (programOrResource)
            {
                sProgramOrResource = "Program";
            }
            else
            {
                sProgramOrResource = "Resource";
            }

            XmlDocument xmlDocument = new XmlDocument();
            if (programOrResource)
            {
                xmlDocument.Load(m_sProLoadedXML);
            }
            else
            {
                xmlDocument.Load(m_sResLoadedXML);
            }
           
            FilePath[] filePaths = null;
            XmlNodeList nodeList = xmlDocument["Downloaded"][sProgramOrResource]["Files"].ChildNodes;
            int iNodesCount = nodeList.Count;
            filePaths = new FilePath[iNodesCount];
            int iNum = 0;
            // The backup folder, ProgramBackup or ResourceBackup under the application folder, is
            // created up front so Update can move items into it.
            if (!Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\"))
            {
                Directory.CreateDirectory(PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\");
            }

            foreach (XmlNode xmlNode in nodeList)
            {
                //问题，当package中有目录时，文件下载过去的版本可能会与客户端有些文件不会更新，并且会存在遗留文件
                string filePath = xmlNode["Path"].InnerText;
                filePaths[iNum].UpdateFilePath = xmlNode["Source"].InnerText;
                filePaths[iNum].LocalFilePath = filePath;

                string backupPath = null;
                if (filePath.EndsWith("/") || filePath.EndsWith("\\"))//目录处理
                {
                    // A folder path keeps only its last name: Data\Skins\ drops the trailing
                    // separator to give Data\Skins, takes Skins and re-adds the separator, giving
                    // ResourceBackup\Skins\.
                    string sTemp = filePath.Substring(0, filePath.Length - 1);
                    backupPath = sTemp.Substring(sTemp.LastIndexOf("\\") + 1) + "\\";
                    filePaths[iNum].BackupFilePath = sProgramOrResource + @"Backup\" + backupPath;
                    if (Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + filePath))
                    {
                        filePaths[iNum].LocalExsit = true;
                    }
                    else
                    {
                        filePaths[iNum].LocalExsit = false;
                    }

                }
                else//文件处理
                {
                    // A file keeps only its file name: bin\a.dll gives ProgramBackup\a.dll, and a
                    // path with no backslash is used whole. Entries sharing a last name therefore
                    // share one backup path.
                    backupPath = filePath.Substring(filePath.LastIndexOf("\\") + 1);
                    filePaths[iNum].BackupFilePath = sProgramOrResource + @"Backup\" + backupPath;
                    if (File.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + filePath))
                    {
                        filePaths[iNum].LocalExsit = true;
                    }
                    else
                    {
                        filePaths[iNum].LocalExsit = false;
                    }
                    
                }

                iNum++;
            }

            // For programs the array is copied to its first iNum entries; iNum equals the node
            // count here, so both branches return every entry.
            if (programOrResource)
            {
                FilePath[] filePathsTemp = new FilePath[iNum];
                Array.Copy(filePaths, filePathsTemp, iNum);

                return filePathsTemp;
            }

            return filePaths;
        }

        /// <summary>
        /// 更新xml文件
        /// </summary>
        /// <param name="programOrResource">true：为program升级包，false：为Resource升级包</param>
        /// <returns></returns>
        public bool UpdateXml(bool programOrResource)
        {
            string sProgramOrResource = "";
            if (programOrResource)
            {
                sProgramOrResource = "Program";
            }
            else
            {
                sProgramOrResource = "Resource";
            }            
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                if (programOrResource)
                {
                    xmlDocument.Load(m_sProLoadedXML);
                }
                else
                {
                    xmlDocument.Load(m_sResLoadedXML);
                }
                // nodeList is a live view of Files, so it must be walked before files.RemoveAll
                // below empties it.
                XmlNodeList nodeList = xmlDocument["Downloaded"][sProgramOrResource]["Files"].ChildNodes;
                XmlNode files = xmlDocument["Downloaded"][sProgramOrResource]["Files"];
                if (programOrResource)
                {
                    // Once applied, the program update is no longer marked forced, so m_sForceProp
                    // reads no afterwards.
                    xmlDocument["Downloaded"]["Program"].GetElementsByTagName("ForceUpdate")[0].InnerText = "no";
                }              

                //更新至Version.xml, 升级的文件不需要删除，保留升级的状态
                XmlDocument doc = new XmlDocument();
                if (!File.Exists(m_sVersionPath))
                {
                    if (!Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\Update"))
                    {
                        Directory.CreateDirectory(PhoebeGlobalUtil.GetAppPath() + @"\Update");
                    }
                    // A missing Version.xml is created as a skeleton with Program and Resource
                    // sections, each with a version and no files, and saved before the merge.
                    doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><Phoebe><Program><Version>1.0.0.1</Version><Files></Files></Program><Resource><Version>1.0.0.1</Version><Files></Files></Resource></Phoebe>");
                    doc.Save(m_sVersionPath);
                }
                else
                {
                    doc.Load(m_sVersionPath);
                }                

                // The section version becomes the downloaded version. Each downloaded entry then
                // updates the Version of the entry with the same Path, or is appended as a new
                // File element when none matches. Path matching is exact and case-sensitive.
                doc["Phoebe"][sProgramOrResource]["Version"].InnerText = xmlDocument["Downloaded"][sProgramOrResource]["Version"].InnerText;
                XmlNodeList currentVersionFileNodeList = doc["Phoebe"][sProgramOrResource]["Files"].ChildNodes;
                foreach (XmlNode xmlNode in nodeList)
                {
                    bool isExsit = false;
                    foreach (XmlNode node in currentVersionFileNodeList)
                    {
                        if (node["Path"].InnerText == xmlNode["Path"].InnerText)
                        {
                            node["Version"].InnerText = xmlNode["Version"].InnerText;
                            isExsit = true;
                            break;
                        }
                    }

                    if (!isExsit)
                    {
                        XmlNode fileElement = doc.CreateElement("File");
                        XmlNode versionElement = doc.CreateElement("Version");
                        XmlNode pathElement = doc.CreateElement("Path");
                        versionElement.InnerText = xmlNode["Version"].InnerText;
                        pathElement.InnerText = xmlNode["Path"].InnerText;

                        fileElement.AppendChild(versionElement);
                        fileElement.AppendChild(pathElement);
                        doc["Phoebe"][sProgramOrResource]["Files"].AppendChild(fileElement);
                    }
                }
                
                // Emptying the downloaded Files list after the merge means a later run on the same
                // Downloaded file finds no entries to apply.
                files.RemoveAll();
                if (programOrResource)
                {
                    xmlDocument.Save(m_sProLoadedXML);
                }
                else
                {
                    xmlDocument.Save(m_sResLoadedXML);
                }
                
                doc.Save(m_sVersionPath);
            }
            catch (System.Exception ex)
            {
                // Any exception returns false, but a newly created Version.xml skeleton may
                // already be on disk.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 升级删除文件
        /// </summary>
        /// <param name="programOrResource">true：为program升级包，false：为Resource升级包</param>
        /// <returns></returns>
        public bool Delete(bool programOrResource)
        {
            string sProgramOrResource = null;
            string sourceFileName = null;
            string destFileName = null;
            if (programOrResource)
            {
                sProgramOrResource = "Program";
            }
            else
            {
                sProgramOrResource = "Resource";
            }

            // For programs only, PhoebeMenu.dll and atl90.dll are moved out of the backup folder
            // first, so the recursive delete below does not meet them. Their errors are logged and
            // do not stop the method.
            if (programOrResource && Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\"))//删除PhoeboMenu
            {
                if (File.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\" + @"PhoebeMenu.dll"))
                {
                    try
                    {
                        sourceFileName = PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\PhoebeMenu.dll";
                        // The destination is a RECYCLER folder on the application's drive, taken
                        // as the first two characters of the app path (C: from C:\App). A new Guid
                        // suffix keeps repeated moves from colliding.
                        destFileName = PhoebeGlobalUtil.GetAppPath().Substring(0, 2) + @"\RECYCLER\PhoebeMenu" + System.Guid.NewGuid().ToString();

                        File.Move(sourceFileName, destFileName);
                        // The moved file is then passed to the native MoveFileExA wrapper with a
                        // null destination.
                        NativeMethods.MoveFileExA(destFileName, null, 0x4);

                    }
                    catch (System.Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When Delete PhoebeMenu]: " + ex.ToString() + " SourceFileName is " + sourceFileName + ", destFileName is " + destFileName, true);
                    }
                }

                if (File.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\" + @"atl90.dll"))
                {
                    try
                    {
                        sourceFileName = PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\atl90.dll";
                        destFileName = PhoebeGlobalUtil.GetAppPath().Substring(0, 2) + @"\RECYCLER\atl90" + System.Guid.NewGuid().ToString();

                        File.Move(sourceFileName, destFileName);
                        NativeMethods.MoveFileExA(destFileName, null, 0x4);      
                    }
                    catch (System.Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When Delete atl90]: " + ex.ToString() + " SourceFileName is " + sourceFileName + ", destFileName is " + destFileName, true);
                    }
                }
            }

            try
            {
                // Removes the backup folder and the downloaded package folder under the public
                // data folder. A false result, after logging, means one of them could not be
                // deleted, and Update then sets startProgram to UpdatePhoebe.
                if (Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\"))
                {
                    Directory.Delete(PhoebeGlobalUtil.GetAppPath() + @"\" + sProgramOrResource + @"Backup\", true);
                }

                if (Directory.Exists(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\" + sProgramOrResource + @"\"))
                {
                    Directory.Delete(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\" + sProgramOrResource + @"\", true);
                }                  
            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When Delete " + sProgramOrResource + " Backup]: " + ex.ToString(), true);
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// 升级
        /// </summary>
        /// <param name="programOrResource">true：为program升级包，false：为Resource升级包</param>
        public void Update(bool programOrResource, out UpdateInterpreter.StartProgram startProgram)
        {
            FilePath[] filePaths = null;
            // startProgram stays Phoebe unless the final Delete after a successful update fails.
            startProgram = UpdateInterpreter.StartProgram.Phoebe;
            if (programOrResource)
            {
                filePaths = GetFilePaths(true);
            }
            else
            {
                filePaths = GetFilePaths(false);
            }

            // A null list ends the run, and for programs the caller is told of failure.
            if (filePaths == null)
            {
                if (programOrResource)
                {
                    m_dispatcher.BeginInvoke(DispatcherPriority.Send, new NoArgDelegate(delegate()
                    {
                        m_updateCompleteDelegate(false, "");
                    }));
                }
                return;
            }
                
            FileStream updateFs = null;
            ZipInputStream zipInputStream = null;
            FileStream frontUpdateFile = null;
            #region  升级
            // iNum is declared outside the backup loop. If step 1 throws, it holds the failing
            // index and the rollback undoes only the entries before it; after step 1 it equals the
            // entry count, so a failure during extraction rolls back every entry.
            int iNum = 0;
            try
            {
                //步骤1：备份文件
                for (iNum = 0; iNum < filePaths.Length; iNum++)
                {
                    if (filePaths[iNum].LocalExsit)//文件存在，备份
                    {
                        // The backup move is skipped when the backup path already exists, so a
                        // leftover backup from an earlier run is kept and the local item stays
                        // where it is.
                        if (filePaths[iNum].BackupFilePath.EndsWith("/") || filePaths[iNum].BackupFilePath.EndsWith("\\"))//目录
                        {
                            if (!Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[iNum].BackupFilePath))
                            {
                                Directory.Move(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[iNum].LocalFilePath, PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[iNum].BackupFilePath);
                            }
                                        
                        }
                        else//文件
                        {
                            //PhoebeMenu如果被占用的话 会有异常进入catch
                            if (!File.Exists( PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[iNum].BackupFilePath))
                            {
                                File.Move(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[iNum].LocalFilePath, PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[iNum].BackupFilePath);
                            }
                                    
                        }
                    }
                }

                //步骤2：替换文件 可能要删除一些文件
                for (int i = 0; i < filePaths.Length; i++)
                {
                    string fileName = null;
                    // UpdateFilePath is relative to the public data folder and must name a zip
                    // archive.
                    updateFs = new FileStream(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\" + filePaths[i].UpdateFilePath, FileMode.Open);
                    zipInputStream = new ZipInputStream(updateFs);
                    ZipEntry z = null;
                    while ((z = zipInputStream.GetNextEntry()) != null)// 问题：硬盘目录存在，压缩包打成.zip会有Entry,没显示出来
                    {
                        if (z.Name != string.Empty)
                        {
                            // Entries land in the parent folder of LocalFilePath, found by
                            // dropping its last character and cutting after the last backslash.
                            // Data\Skins\ gives Data\, so entry Skins\a.png goes to the app
                            // folder's Data\Skins\a.png; a bare a.dll gives an empty prefix, so
                            // its entries land directly in the application folder.
                            string sTemp = filePaths[i].LocalFilePath.Substring(0, filePaths[i].LocalFilePath.Length - 1);
                            sTemp = sTemp.Substring(0, sTemp.LastIndexOf("\\") + 1);
                            fileName = PhoebeGlobalUtil.GetAppPath() + @"\" + Path.Combine(sTemp, z.Name);
                            // Entries that resolve outside the application folder are logged and
                            // skipped, and extraction continues with the next entry.
                            if (!IsInsideAppPath(fileName))
                            {
                                PhoebeGlobalTrace.WriteMsgLog("[ERROR Entry Outside AppPath]: " + z.Name, true);
                                continue;
                            }
                            // Folder entries, whose names end with a separator, only create the
                            // folder.
                            if (fileName.EndsWith("/") || fileName.EndsWith("\\"))
                            {
                                Directory.CreateDirectory(fileName);
                                continue;
                            } 
                            // Create mode overwrites any file of the same name; the entry is then
                            // copied in 10240-byte chunks until Read returns 0.
                            frontUpdateFile = new FileStream(fileName, FileMode.Create);
                            int size = 0;
                            byte[] data = new byte[1024 * 10];
                            while (true)
                            {
                                size = zipInputStream.Read(data, 0, data.Length);
                                if (size == 0)
                                {
                                    break;
                                }
                                frontUpdateFile.Write(data, 0, size);
                            } 
                            // Progress is posted only for program updates, at Normal priority,
                            // without waiting for the UI.
                            if (programOrResource)
                            {
                                m_dispatcher.BeginInvoke(DispatcherPriority.Normal, new NoArgDelegate(delegate()
                                {
                                    m_updatingDelegate(i, filePaths.Length, fileName);
                                }));
                            }
                        }

                        // The output stream is closed after each entry so the next entry can reuse
                        // the field; the finally block closes anything an exception leaves open.
                        if (frontUpdateFile != null)
                        {
                            frontUpdateFile.Close();
                            frontUpdateFile = null;
                        }
                    }

                    if (zipInputStream != null)
                    {
                        zipInputStream.Close();
                        zipInputStream = null;
                    }

                    if (updateFs != null)
                    {
                        updateFs.Close();
                        updateFs = null;
                    }
                }

            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When Replace]: " + ex.ToString(), true);

                //回滚升级 有些情况的回滚操作无法回滚
                for (int i = 0; i < iNum; i++)//文件没有下载
                {
                    // For folder entries, a new folder is deleted. An existing one is restored by
                    // deleting the extracted folder and moving the backup back, but only if the
                    // backup exists.
                    if (filePaths[i].BackupFilePath.EndsWith("/") || filePaths[i].BackupFilePath.EndsWith("\\"))//目录
                    {
                        if (!filePaths[i].LocalExsit)//原来没有文件(不应该会有)
                        {
                            if (Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath))
                            {
                                Directory.Delete(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath, true);
                            }
                        }
                        else
                        {
                            if (Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].BackupFilePath))//备份的文件存在
                            {
                                if (Directory.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath))//升级移动前存在文件 目录不可能为只读的
                                {
                                    Directory.Delete(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath, true);
                                }

                                Directory.Move(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].BackupFilePath, PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath);
                            }
                        }
                    }
                    else//文件  只读 隐藏
                    {
                        // For file entries, a new file is deleted. An existing one is replaced by
                        // its backup when the backup exists; otherwise the extracted file stays in
                        // place.
                        if (!filePaths[i].LocalExsit)//原来没有文件
                        {
                            File.Delete(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath);                                                       
                        }
                        else
                        {
                            if (File.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].BackupFilePath))
                            {
                                if (File.Exists(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath))//升级移动前存在文件
                                {
                                    File.Delete(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath);
                                    File.Move(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].BackupFilePath, PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath);
                                }
                                else
                                {
                                    File.Move(PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].BackupFilePath, PhoebeGlobalUtil.GetAppPath() + @"\" + filePaths[i].LocalFilePath);
                                }                                
                            }
                        }
                    }
                }
                
                // xml 和删除文件 
                XmlDocument doc = new XmlDocument();
                // The Downloaded file is reset to an empty skeleton with Status DeleteCompleted,
                // and the DownloadList file to an empty list; the program skeletons also carry
                // ForceUpdate yes.
                if (programOrResource)
                {
                    doc.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8""?><Downloaded><Status>DeleteCompleted</Status><Program> <Version>1.0.0.1</Version><ForceUpdate>yes</ForceUpdate><Descs></Descs><Files></Files></Program></Downloaded>");
                    doc.Save(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\ProgramDownloaded.xml");
                    doc.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8""?><DownloadList><Program><Version>1.0.0.1</Version><ForceUpdate>yes</ForceUpdate><Files></Files></Program></DownloadList>");
                    doc.Save(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\ProgramDownloadList.xml");
                }
                else
                {
                    doc.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8""?><Downloaded><Status>DeleteCompleted</Status><Resource> <Version>1.0.0.1</Version><Files></Files></Resource></Downloaded>");
                    doc.Save(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\ResourceDownloaded.xml");
                    doc.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8""?><DownloadList><Resource><Version>1.0.0.1</Version><Files></Files></Resource></DownloadList>");
                    doc.Save(PhoebeGlobalUtil.GetPublicAppDataPath() + @"\Update\ResourceDownloadList.xml");
                }
                // Delete then removes the backup folder and the downloaded package folder.
                this.Delete(programOrResource);
                if (programOrResource)
                {
                    m_dispatcher.BeginInvoke(DispatcherPriority.Send, new NoArgDelegate(delegate()
                    {
                        m_updateCompleteDelegate(false, "");
                    }));
                }
                return;
            }
            finally
            {
                // Streams left open by an exception are closed here. This runs on success and
                // after the catch's return alike, and a close error is only logged.
                try
                {
                    if (zipInputStream != null)
                    {
                        zipInputStream.Close();
                        zipInputStream = null;
                    }

                    if (updateFs != null)
                    {
                        updateFs.Close();
                        updateFs = null;
                    }

                    if (frontUpdateFile != null)
                    {
                        frontUpdateFile.Close();
                        frontUpdateFile = null;
                    }
                }
                catch (System.Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When Close]: " + ex.ToString(), true);  
                }
            }
            #endregion
                   
            //到此处说明replace成功,更新xml
            if (programOrResource)
            {
                // Reached only when backup and extraction both finished: Version.xml takes the new
                // versions and the Downloaded status moves to UpdateCompleted.
                UpdateXml(true);
                UpdateDownloadedXmlStatus("Program", "UpdateCompleted");
            }
            else
            {
                UpdateXml(false);
                UpdateDownloadedXmlStatus("Resource", "UpdateCompleted");
            }

            // 删除备份的old文件 清理环境
            if (programOrResource)
            {
                // When cleanup succeeds the status advances to DeleteCompleted; otherwise it stays
                // UpdateCompleted and startProgram is set to UpdatePhoebe.
                if (this.Delete(true))
                {
                    UpdateDownloadedXmlStatus("Program", "DeleteCompleted");
                }
                else//需要下次开机删除
                {
                    startProgram = UpdateInterpreter.StartProgram.UpdatePhoebe;
                }
                 
                // Success is reported at Send priority, ahead of any Normal-priority progress
                // posts still queued on the dispatcher.
                m_dispatcher.BeginInvoke(DispatcherPriority.Send, new NoArgDelegate(delegate()
                {
                    m_updateCompleteDelegate(true,"");//通知升级成功
                }));
            }
            else
            {
                // Resource updates follow the same cleanup rule but send no completion notice.
                if (this.Delete(false))
                {
                    UpdateDownloadedXmlStatus("Resource", "DeleteCompleted");
                }
                else //需要下次开机删除
                {
                    startProgram = UpdateInterpreter.StartProgram.UpdatePhoebe;
                }                 
            }
        }
        #endregion
    }
}
