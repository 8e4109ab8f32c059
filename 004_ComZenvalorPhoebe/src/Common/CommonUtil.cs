/*
 * Static helpers for a WPF photo application: centering and raising windows, loading bitmaps,
 * starting the separate viewer executable, registering per-user file associations and autorun in
 * the Windows registry, setting the font cache service to start automatically, and limiting typed
 * input length. The class has no fields, so its methods share state only through the registry, the
 * file system and the global managers and account data they read. FileExtBinding, FileExtUnBinding
 * and CheckFileBinding all reach the per-user Explorer FileExts key through GetFileExtKey.
 * FileExtBinding writes a Progid of the form "Phoebe.<type>", and PhoebeBindingCheck creates an
 * HKEY_CLASSES_ROOT key of that form with an icon and an open command.
 */
using System;
using System.Runtime.InteropServices;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows;
using Com.Zenvalor.Phoebe.Communication;
using System.Windows.Interop;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Diagnostics;
using Com.Zenvalor.Phoebe.FManager;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace Com.Zenvalor.Phoebe.Common
{
    /// <summary>
    /// Every member is static, so callers use the class without creating an instance.
    /// </summary>
    public class CommonUtil
    {
        #region ForceGC
        /// <summary>
        /// Passing -1 for both sizes asks Windows to trim as many pages as it can from the process
        /// working set; ForceGC uses it after a full collection.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        /// <summary>
        /// The returned folder ends with a backslash, so callers can append a file name directly.
        /// </summary>
        public static string GetUserFolder()
        {
            if (AccountInfo.IsLoginIn())
            {
                return PhoebeGlobalUtil.GetAppDataPath() + @"\Users\" + AccountInfo.m_sFullusername + @"\";
            }
            else
            {
                // Callers get an empty string rather than a path when no account is logged in.
                return string.Empty;
            }
        }
        

        /// <summary>
        /// Recursively walks the logical tree, adding one to depth for each level.
        /// </summary>
        public static void PrintLogicalTree(int depth, object obj)
        {
            DependencyObject dpObj;
            try
            {
                // The as-cast yields null instead of throwing, so non-DependencyObject children
                // such as plain strings end the recursion here.
                dpObj = obj as DependencyObject;
                if (dpObj == null) return;
            }
            catch (InvalidCastException ex)
            {
                return;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(dpObj as DependencyObject))
            {
                PrintLogicalTree(depth + 1, child);
            }
        }

        /// <summary>
        /// Guid.ToString gives the hyphenated 36-character form, so each guid maps to its own file
        /// name under the temp folder.
        /// </summary>
        public static string BuildTempFile(Guid guid)
        {
            return @PhoebeGlobalUtil.GetAppDataPath() + "\\temp\\" + guid + ".tmp";
        }

        /// <summary>
        /// Recursively walks the visual tree in child-index order, adding one to depth for each
        /// level; a leaf has a child count of zero and stops the recursion.
        /// </summary>
        public static void PrintVisualTree(int depth, DependencyObject obj)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                PrintVisualTree(depth + 1, VisualTreeHelper.GetChild(obj, i));
            }
        }

        public static void ForceGC()
        {
            // WaitForPendingFinalizers runs after Collect so objects released by finalizers are
            // freed before the working set is trimmed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The trim is a Win32 call, so it is made only on NT-family platforms.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        #endregion

        //显示窗口
        public static void ShowWindowCenter(Window pParent, Window  pSelf)
        {
            // Left and top stay 0 when there is no parent, so the window is centered on the work
            // area measured from the screen origin.
            double iParentWidth = 0.0;
            double iParentHeight = 0.0;
            double iParentLeft = 0.0;
            double iParentTop = 0.0;

            if (pParent != null)
            {
                iParentWidth = pParent.Width;
                iParentHeight = pParent.Height;
                iParentLeft = pParent.Left;
                iParentTop = pParent.Top;
            }
            else
            {
                System.Windows.Rect workArea = System.Windows.SystemParameters.WorkArea;
                iParentWidth = workArea.Width;
                iParentHeight = System.Windows.SystemParameters.WorkArea.Height;
            }

            //重置窗口位置
            pSelf.Left = iParentLeft + (iParentWidth - pSelf.Width) / 2;
            pSelf.Top = iParentTop + (iParentHeight - pSelf.Height) / 2;

            //设置父窗口
            pSelf.Owner = pParent;

            //显示窗口
            pSelf.Show();
        }

        //激活窗口
        public static void BringWindowToTop(Window pWnd)
        {
            // A null window is ignored.
            if (pWnd == null)
            {
                return;
            }
            // A hidden window is shown first, so ForceForegroundWindow has a visible window to
            // raise.
            if (!pWnd.IsVisible)
            {
                pWnd.Show();
            }

            //激活窗口至最顶层
            PhoebeGlobalUtil.ForceForegroundWindow(pWnd);
        }


        /// <summary>
        /// Starts the viewer executable with a command naming the current album source, the
        /// selected album and the quoted file list; if the executable is missing, an error box is
        /// shown instead.
        /// </summary>
        public static void ViewPhotos(string files)
        {
            bool bIsShow = false;
            string sPhoebeViewName = "PhoebeView.exe";

            // is exist file not
            if (!bIsShow && !File.Exists((PhoebeGlobalUtil.GetAppPath() + "\\" + sPhoebeViewName)))
            {
                // open by phoebeview fail
                MsgBoxWindow tMsgWnd = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_PhotoView_OpenByPhoebeView_Fail"),
                    "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                // The error box is owned by the main window so it appears over it.
                tMsgWnd.Owner = Application.Current.MainWindow;
                tMsgWnd.SetMsgBoxIcon(MsgBoxWindowType.Error);
                tMsgWnd.ShowMsgBox(false);
                return;
            }

            // Example for a local folder: "Phoebe Local <folder guid> \"<files>\""; for a network
            // album the user name follows the album id.
            string sCommand = "Phoebe";

            // The album data is saved before Process.Start, so it is written by the time the
            // viewer starts. When the album type matches none of the three branches, the command
            // carries only "Phoebe" and the quoted files.
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                sCommand += " Net";
                sCommand += " " + GlobalManager.g_NetAlbumManage.SelectedAlbumID.ToString();
                sCommand += " " + AccountInfo.m_sFullusername;
                NetAlbumDataOperations.SaveNetAlbumXML();
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
            {
                sCommand += " Local";
                sCommand += " " + GlobalManager.g_LocalFolderManage.GetSelectedFolderGuid();
                LocalFolderDataOperations.SaveLocalFolderXML();
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.ChoseAlbum)
            {
                sCommand += " Chose";
                sCommand += " " + GlobalManager.g_ChoseAlbumManage.GetSelectedChoseGuid();
                ChoseAlbumDataOperations.ChoseAlbumXMLSave();
            }
            // files is wrapped in one pair of quotes, so a list containing spaces reaches the
            // viewer as one argument.
            sCommand += " \"" + files + "\"";

            Process.Start(PhoebeGlobalUtil.GetAppPath() + "\\" + sPhoebeViewName, sCommand);
        }

        /// <summary>
        /// Same launch as ViewPhotos, but always in local mode with a caller-supplied folder guid
        /// instead of the current selection.
        /// </summary>
        public static void ViewLocalPhotos(string files, string folderGuid)
        {
            bool bIsShow = false;
            string sPhoebeViewName = "PhoebeView.exe";

            // is exist file not
            if (!bIsShow && !File.Exists((PhoebeGlobalUtil.GetAppPath() + "\\" +sPhoebeViewName)))
            {
                // open by phoebeview fail
                MsgBoxWindow tMsgWnd = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_PhotoView_OpenByPhoebeView_Fail"),
                    "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                tMsgWnd.Owner = Application.Current.MainWindow;
                tMsgWnd.SetMsgBoxIcon(MsgBoxWindowType.Error);
                tMsgWnd.ShowMsgBox(false);
                return;
            }

            string sCommand = "Phoebe";
            sCommand += " Local";
            sCommand += " " + folderGuid;
            LocalFolderDataOperations.SaveLocalFolderXML();
            sCommand += " \"" + files + "\"";

            Process.Start(PhoebeGlobalUtil.GetAppPath() + "\\" + sPhoebeViewName, sCommand);
        }

        /// <summary>
        /// new Uri(string) needs an absolute path or URI; a relative path throws
        /// UriFormatException.
        /// </summary>
        public static ImageSource GetImageSource(string imageFile)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(imageFile);
            // With OnLoad, the whole image is read into memory at EndInit and the source stream is
            // closed, so the file is not kept locked.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Same as the one-argument overload, but decodes to decodeWidth pixels wide; with no
        /// DecodePixelHeight set, WPF scales the height to keep the aspect ratio.
        /// </summary>
        public static ImageSource GetImageSource(string imageFile,int decodeWidth)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(imageFile);

            image.CacheOption = BitmapCacheOption.OnLoad;
            image.DecodePixelWidth = decodeWidth;
            image.EndInit();

            return image;
        }

        /// <summary>
        /// Returns whatever CheckPhoebeBinding reports for the extension.
        /// </summary>
        public static bool CheckFileBinding(string sFileExt)
        {
            if (CheckPhoebeBinding(sFileExt))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the extension's per-user association key has a Progid or Application
        /// value containing "Phoebe" (case-sensitive); a missing key or any exception gives false.
        /// </summary>
        private static bool CheckPhoebeBinding(string sFileExt)
        {
            string cmdValue = sFileExt.ToLower();

            RegistryKey cmdValueKey = null;

            try
            {
                // This is the two-argument overload with bIsforGetValue = true, so on Vista and
                // later the UserChoice key is read without being deleted or recreated.
                cmdValueKey = CommonUtil.GetFileExtKey(cmdValue, true);

                if (cmdValueKey == null)
                {
                    return false;
                }
                // get value
                cmdValue = (string)cmdValueKey.GetValue("Progid");

                // Progid is checked first; Application is consulted only when Progid is absent or
                // does not mention Phoebe.
                if (cmdValue != null)
                {

                    if (cmdValue.Contains("Phoebe"))
                    {
                        return true;
                    }
                }

                cmdValue = (string)cmdValueKey.GetValue("Application");

                if (cmdValue != null)
                {
                    if (cmdValue.Contains("Phoebe"))
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Check File Ext Bind]: " + ex.Message, true);
                return false;
            }
            return false;
        }

        private static bool isSetFontServiceAuto()
        {
            string displayName = "FontCache3.0.0.0";
            string targetStartMode = "Auto";

            System.Management.ManagementClass mgmtClass;
            System.Management.ManagementObjectCollection instances;

            try
            {
                mgmtClass = new System.Management.ManagementClass("Win32_Service");
                instances = mgmtClass.GetInstances();

                foreach (System.Management.ManagementObject s in instances)
                {
                    if (s != null)
                    {
                        // The service name is compared without case, but StartMode must equal
                        // "Auto" exactly.
                        if (s["Name"].ToString().ToUpper() == displayName.ToUpper())
                        {
                            if (s["StartMode"].ToString() == targetStartMode)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                // Reached when no service has that name; any WMI error also yields false.
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs sc.exe only when the service is not already set to start automatically.
        /// </summary>
        public static void SetFontCacheServiceAutoRun()
        {
            try
            {
                if (!isSetFontServiceAuto())
                {
                    System.Diagnostics.Process pro = new System.Diagnostics.Process();
                    pro.StartInfo.FileName = "sc.exe";
                    pro.StartInfo.CreateNoWindow = true;
                    pro.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;  
                    pro.StartInfo.Arguments = "config FontCache3.0.0.0 start= auto"; 
                    // Start returns without waiting for sc.exe to exit, so the setting may not be
                    // in place yet when this method returns.
                    pro.Start();  
                }
            }
            catch (System.Exception e)
            {
                Com.Zenvalor.Phoebe.PhoebeGlobal.PhoebeGlobalTrace.WriteMsgLog("Config FontCache Error" + e.Message, false);
            }
        }

        /// <summary>
        /// Returns the per-user Explorer association key for an extension. On Windows XP or earlier
        /// it opens FileExts\&lt;ext&gt; writable. On later versions, reading opens UserChoice,
        /// while writing deletes UserChoice and creates it again empty. When UserChoice cannot be
        /// had, it creates it if isForceCreate is set, otherwise it opens FileExts\&lt;ext&gt;. It
        /// returns null on error or when the key does not exist.
        /// </summary>
        private static RegistryKey GetFileExtKey(string fileExt, bool isForceCreate, bool bIsforGetValue)
        {
            fileExt = fileExt.ToLower();

            RegistryKey myRoot = Microsoft.Win32.Registry.CurrentUser;

            try
            {
                // XP or earlier
                if (System.Environment.OSVersion.Version.Major <= 5)
                {
                    myRoot = myRoot.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt, true);
                }
                else
                {
                    // Vista or later
                    if (bIsforGetValue)
                    {
                        // Opened without the writable flag, so the returned key supports reads
                        // only.
                        myRoot = myRoot.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt + "\\UserChoice");
                        // if open fail
                        if (myRoot == null)
                        {
                            myRoot = Microsoft.Win32.Registry.CurrentUser;

                            if (isForceCreate)
                            {
                                myRoot = myRoot.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\"
                                    + fileExt + "\\UserChoice");
                            }
                            else
                            {
                                myRoot = myRoot.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt, true);
                            }
                        }
                    }
                    else
                    {
                        // The false argument makes a missing UserChoice key a no-op instead of an
                        // exception; deleting before creating clears any existing choice.
                        myRoot.DeleteSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt + "\\UserChoice", false);

                        myRoot = myRoot.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt + "\\UserChoice");
                        // if open fail
                        if (myRoot == null)
                        {
                            myRoot = Microsoft.Win32.Registry.CurrentUser;

                            if (isForceCreate)
                            {
                                myRoot = myRoot.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\"
                                      + fileExt + "\\UserChoice");
                            }
                            else
                            {
                                myRoot = myRoot.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt, true);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Get Ext RegKey]: " + ex.Message, true);
                // Callers treat null as failure.
                return null;

            }
            return myRoot;
        }

        /// <summary>
        /// Never force-creates the UserChoice key; bIsforGetValue still selects between the read
        /// path and the delete-and-recreate path.
        /// </summary>
        private static RegistryKey GetFileExtKey(string fileExt, bool bIsforGetValue)
        {
            return GetFileExtKey(fileExt, false, bIsforGetValue);
        }

        /// <summary>
        /// Ensures an HKEY_CLASSES_ROOT ProgID named "Phoebe.&lt;ext&gt;" exists, creating its icon
        /// and open command when it is missing. It returns false only when that creation throws.
        /// </summary>
        public static bool PhoebeBindingCheck(string sFileExt)
        {
            RegistryKey classesRoot = Microsoft.Win32.Registry.ClassesRoot;
            RegistryKey phoebeViewKey = null;
            // The argument is expected without a leading dot: the icon cases match "bmp", "gif",
            // "jpeg", "png" and "tiff", which are the type names FileExtBinding writes into
            // Progid.
            string iconValue = sFileExt.ToLower();
            try
            {
                // A failed open, for example for lack of write access, is only logged and leads to
                // the creation attempt below.
                phoebeViewKey = classesRoot.OpenSubKey("Phoebe." + iconValue, true);
            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][Ext Bind Icon Create]: " + ex.Message, true);
            }
            if (phoebeViewKey == null)
            {
                try
                {
                    RegistryKey progIdKey = classesRoot.CreateSubKey("Phoebe." + iconValue);
                    phoebeViewKey = progIdKey.CreateSubKey("DefaultIcon");
                    // The number after the comma selects an icon by index inside Icons.dll; any
                    // other type name gets a DefaultIcon key with no default value.
                    switch (iconValue)
                    {
                        case "bmp":
                        {
                            phoebeViewKey.SetValue("", PhoebeGlobalUtil.GetAppPath() + "\\Icons.dll,0", RegistryValueKind.ExpandString);
                            break;
                        } 
                        case "gif":
                        {
                            phoebeViewKey.SetValue("", PhoebeGlobalUtil.GetAppPath() + "\\Icons.dll,1", RegistryValueKind.ExpandString);
                            break;
                        } 
                        case "jpeg":
                        {
                            phoebeViewKey.SetValue("", PhoebeGlobalUtil.GetAppPath() + "\\Icons.dll,2", RegistryValueKind.ExpandString);
                            break;
                        } 
                        case "png":
                        {
                            phoebeViewKey.SetValue("", PhoebeGlobalUtil.GetAppPath() + "\\Icons.dll,3", RegistryValueKind.ExpandString);
                            break;
                        } 
                        case "tiff":
                        {
                            phoebeViewKey.SetValue("", PhoebeGlobalUtil.GetAppPath() + "\\Icons.dll,4", RegistryValueKind.ExpandString);
                            break;
                        } 
                        
                    }

                    // open with

                    phoebeViewKey = progIdKey.CreateSubKey("shell");
                    phoebeViewKey = phoebeViewKey.CreateSubKey("open");
                    phoebeViewKey = phoebeViewKey.CreateSubKey("command");
                    // The command quotes the viewer path, the /Auto flag and %1, so the file path
                    // Explorer substitutes for %1 stays one argument even with spaces.
                    phoebeViewKey.SetValue("", "\"" + PhoebeGlobalUtil.GetAppPath() + "\\PhoebeView.exe\" \"/Auto\" \"%1\"", RegistryValueKind.ExpandString);
                }
                catch (System.Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("[ERROR][Ext Bind Icon Create]: " + ex.Message, true);
                    return false;
                }
            }

            classesRoot.Close();

            // success
            return true;
        }
        /// <summary>
        /// 关联文件扩展名 return true=Success false=Fail
        /// </summary>
        /// <param name="sFileExt">关联文件扩展名</param>
        public static bool FileExtBinding(string sFileExt)
        {
            try
            {
                if (string.IsNullOrEmpty(sFileExt))
                {
                    return false;
                }

                RegistryKey myRoot = null;

                string fileExt = sFileExt.ToLower();

                // The key is prepared before the extension is checked, so on Vista and later an
                // unsupported extension still has its UserChoice key deleted and recreated before
                // the method returns false.
                myRoot = GetFileExtKey(fileExt, true, false);

                if (myRoot == null)
                {
                    return false;
                }
                string tVale = null;
                switch (fileExt)
                {
                    // All JPEG spellings share one type, and both TIFF spellings share "tiff".
                    case ".jpg":
                    case ".jpeg":
                    case ".jpe":
                    case ".jfif":
                        tVale = "jpeg";
                        break;
                    case ".bmp":
                        tVale = "bmp";
                        break;
                    case ".gif":
                        tVale = "gif";
                        break;
                    case ".png":
                        tVale = "png";
                        break;
                    case ".tif":
                    case ".tiff":
                        tVale = "tiff";
                        break;
                    case ".psd":
                        tVale = "psd";
                        break;
                    case ".cr2":
                        tVale = "cr2";
                        break;
                    case ".sr2":
                        tVale = "sr2";
                        break;
                    case ".nef":
                        tVale = "nef";
                        break;
                    case ".arw":
                        tVale = "arw";
                        break;
                    case ".orf":
                        tVale = "orf";
                        break;
                    case ".pef":
                        tVale = "pef";
                        break;
                    case ".crw":
                        tVale = "crw";
                        break;
                    case ".raf":
                        tVale = "raf";
                        break;
                    case ".dng":
                        tVale = "dng";
                        break;
                    default:
                        return false;
                }

                string checkValue = (string)myRoot.GetValue("Application");
                if (checkValue != null)
                {
                    if (checkValue.Contains("Phoebe"))
                    {
                        // An Application value naming Phoebe is removed so that only the Progid
                        // written next carries the association.
                        myRoot.DeleteValue("Application");
                    }
                }
                myRoot.SetValue("Progid", "Phoebe." + tVale, RegistryValueKind.String);
            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Bind File Ext]: " + ex.Message, true);
                PhoebeGlobalTrace.WriteMsgLog("StackTrace: "+ ex.StackTrace, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the extension without case, so "photo.GIF" counts; a path with no extension
        /// gives an empty string and false.
        /// </summary>
        public static bool IsGifImage(string filePath)
        {
            string fileType = Path.GetExtension(filePath);
            fileType = fileType.ToLower();
            if (fileType == ".gif")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 取消文件扩展名关联 return true=Success false=Fail
        /// </summary>
        /// <param name="sFileExt">关联文件扩展名</param>
        public static bool FileExtUnBinding(string sFileExt)
        {
            try
            {
                if (string.IsNullOrEmpty(sFileExt))
                {
                    return false;
                }
                RegistryKey myRoot = null;

                string fileExt = sFileExt.ToLower();

                if (!CheckPhoebeBinding(fileExt))
                {
                    return true;
                }

                // The second argument here is bIsforGetValue = false, so on Vista and later the
                // UserChoice key is deleted and recreated empty before the values below are read.
                myRoot = GetFileExtKey(fileExt, false);

                if (myRoot == null)
                {
                    return false;
                }

                string checkValue = (string)myRoot.GetValue("Application");
                if (checkValue != null)
                {
                    if (checkValue.Contains("Phoebe"))
                    {
                        myRoot.DeleteValue("Application");
                    }
                }
                // When Progid is absent, DeleteValue throws ArgumentException, which the first
                // catch absorbs so the method still returns true.
                myRoot.DeleteValue("Progid");
            }
            catch (ArgumentException ex)
            {

            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When UnBind File Ext]: " + ex.Message, true);
                PhoebeGlobalTrace.WriteMsgLog("StackTrace: " + ex.StackTrace, true);
                return false;
            }


            return true;
        }

        /// <summary>
        /// 检查Photo开机启动 return true=AutoRun false=not
        /// </summary>
        public static bool IsAutoRun()
        {
            // Looks for a value named StartPhoebe.exe under the per-user Run key; a missing key, a
            // failed open, a non-string value or an empty string all count as not set to run at
            // startup.
            RegistryKey currentKey = Microsoft.Win32.Registry.CurrentUser;
            string subKeyName = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
            try
            {
                if ((currentKey = currentKey.OpenSubKey(subKeyName, true)) == null)
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }

            subKeyName = currentKey.GetValue("StartPhoebe.exe") as string;
            currentKey.Close();
            if (string.IsNullOrEmpty(subKeyName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置Photo开机启动
        /// </summary>
        public static void SetAutoRun(bool bAutoRun)
        {
            // Writes or removes the StartPhoebe.exe value under the per-user Run key; if the key
            // cannot be opened, nothing is changed and nothing is logged.
            RegistryKey currentKey = Microsoft.Win32.Registry.CurrentUser;
            string subKeyName = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
            try
            {
                if ((currentKey = currentKey.OpenSubKey(subKeyName, true)) == null)
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                return;
            }

            try
            {
                if (bAutoRun)
                {
                    subKeyName = PhoebeGlobalUtil.GetAppPath() + "\\" + "StartPhoebe.exe";
                    // Example of the stored command: "\"<app path>\\StartPhoebe.exe\" -AutoStart";
                    // the quotes keep a path with spaces as one program name.
                    subKeyName = "\"" + subKeyName + "\"" + " -AutoStart";
                    currentKey.SetValue("StartPhoebe.exe", subKeyName, RegistryValueKind.String);
                }
                else
                {
                    // The value is deleted only if present, because DeleteValue throws when the
                    // value is missing.
                    if (currentKey.GetValue("StartPhoebe.exe") != null)
                    {
                        currentKey.DeleteValue("StartPhoebe.exe");
                    }
                }
                currentKey.Close();
            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
            }
        }

        /// <summary>
        /// Returns true with both outputs set only when the file exists and has a non-empty
        /// FileDescription; in all other cases both outputs stay null.
        /// </summary>
        private static bool GetExeIconandDesbyFullPath(string sExePath, out System.Drawing.Icon icon, out string sDescription)
        {
            icon = null;
            sDescription = null;

            try
            {
                if (System.IO.File.Exists(sExePath))
                {
                    System.Diagnostics.FileVersionInfo myFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(sExePath);

                    if (myFileVersion != null)
                    {
                        if (myFileVersion.FileDescription != "" && myFileVersion.FileDescription != null)
                        {
                            icon = System.Drawing.Icon.ExtractAssociatedIcon(sExePath);
                            sDescription = myFileVersion.FileDescription;
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Shows the selected collection's name, as text and tooltip, in the main window header
        /// with an icon for its type; every type other than ChoseAlbum and Local gets the network
        /// album icon.
        /// </summary>
        public static void SetRightNameAndImage(AlbumType albumType, string ambulName)
        {
            GlobalManager.g_MainWindow.SelectedCollectionName.Text = ambulName;
            GlobalManager.g_MainWindow.SelectedCollectionName.ToolTip = ambulName;
            if (AlbumType.ChoseAlbum == albumType)
            {
                // siteoforigin pack URIs resolve against the application's launch location and are
                // absolute, as GetImageSource requires.
                GlobalManager.g_MainWindow.SelectedCollectionImage.Source = CommonUtil.GetImageSource("pack://siteoforigin:,,,/SysImage/ChoseAlbum.png");
            }
            else if (AlbumType.Local == albumType)
            {
                GlobalManager.g_MainWindow.SelectedCollectionImage.Source = CommonUtil.GetImageSource("pack://siteoforigin:,,,/SysImage/FolderOpen.png");
            }
            else
            {
                GlobalManager.g_MainWindow.SelectedCollectionImage.Source = CommonUtil.GetImageSource("pack://siteoforigin:,,,/SysImage/RightNetAlbum.png");
            }
        }

        /// <summary>
        /// The subtraction is unsigned, so it wraps correctly across one counter rollover: preTick
        /// 4294967000 and currentTick 704 give 1000 ms, shown as "1S". Division truncates, so 2999
        /// ms gives "2S".
        /// </summary>
        public static string CalculateTickToSecond(UInt32 preTick, UInt32 currentTick)
        {
            UInt32 speedTick = (currentTick - preTick) / 1000;
            return speedTick.ToString() + "S";
        }

        /// <summary>
        /// Once the text has reached maxLength and nothing is selected, every key except Back,
        /// Right, Left and Delete is blocked and a localized tip looked up by sID is shown.
        /// Example: maxLength 20, 20 characters typed, pressing A sets Handled and shows the tip.
        /// </summary>
        public static void ProcessKeyDown(TextBox tTextBox, string sID, KeyEventArgs e, int maxLength)
        {
            string strText = tTextBox.Text;
            if (strText.Length >= maxLength)
            {
                // With a selection, the next keystroke replaces the selected text, so input is not
                // blocked.
                if (tTextBox.SelectedText.Length == 0)
                {
                    // 只有backspace, right, left, delete键有效
                    if (e.Key != Key.Back && e.Key != Key.Right && e.Key != Key.Left && e.Key != Key.Delete)
                    {
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID(sID), tTextBox);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same limit as the TextBox overload, but there is no selection check, so at the limit
        /// every key except Back, Right, Left and Delete is blocked.
        /// </summary>
        public static void ProcessKeyDown(PasswordBox PswBox, string sID, KeyEventArgs e, int maxLength)
        {
            string strTextBox = PswBox.Password;
            if (strTextBox.Length >= maxLength)
            {
                // 只有backspace, right, left, delete键有效
                if (e.Key != Key.Back && e.Key != Key.Right && e.Key != Key.Left && e.Key != Key.Delete)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID(sID), PswBox);
                    e.Handled = true;
                }
            }
        }

    }
}
