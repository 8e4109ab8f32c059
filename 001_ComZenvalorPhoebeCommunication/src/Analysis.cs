/*
 * Sends usage statistics to the server as path strings of the form
 * phoebestat/<MAC>/<item>/<value>. One lazily created instance reads the machine's MAC address
 * once in init. Every public Post method builds a path around that address and passes it to
 * PostMessage, which wraps it in a request with a new guid and hands it to ThreadsManager. A
 * PostMessageType value chooses which user action is sent. PostUserSystemInfo and PostPhoebeSize
 * gather hardware, OS, screen and window details before sending.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Windows;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class Analysis
    {
        /// <summary>
        /// PostUserMessage indexes this array with the numeric value of PostMessageType, so the
        /// entries must stay in the enum's order. With 27 entries, a value outside 0 to 26 throws
        /// IndexOutOfRangeException.
        /// </summary>
        readonly static string[] operationMessage =
            {
                "programstart",             //程序开启
                "userlogin",                //用户登录
                "printclick",               //点击打印
                "addclick",                 //点击添加
                "cartaddclick",             //购物车中点击添加
                "tabclick",                 //点击Tab
                "upload",                   //上传
                "download",                 //下载
                "uploadamount",             //上传总大小
                "downloadamount",           //下载总大小
                "selectdefaultviewer",      //使用Phoebe查看图片
                "removedefaultviewer",      //解除Phoebe查看图片
                "synalbum",                 //点击左树右键同步
                "apposedisplay",            //监视本地文件夹开启
                "treedisplay",              //本地文件夹上的照片
                "openbasket",               //开启购物车
                "linktopagehome",           //直接进入专辑
                "registeruser",             //点击注册
                "setpassword",              //设置确认密码
                "cancelforlackpixel",       //像素高度不合格中放弃上传
                "addallpictures",           //添加所有照片
                "addlockalbum",             //添加私密专辑
                "finishsettiing",           //直接完成设置
                "editprintorder",           //编辑打印订单
                "payprintorder",            //支付打印订单
                "viewnetalbum",             //点击浏览网上专辑
                "programend"                //退出程序
            };

        private Analysis()
        {
            init();
        }

        private volatile static Analysis instance = null;

        private static object syncRoot = new Object();

        /// <summary>
        /// The unlocked null test skips the lock once the instance exists. The second test inside
        /// the lock stops two threads that both saw null from each creating an instance. The
        /// volatile field makes the published reference visible to other threads.
        /// </summary>
        public static Analysis UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new Analysis();
                        }
                    }

                }
                return instance;
            }
        }

        /// <summary>
        /// Value used as the last path segment when PostUserMessage is called without a parameter.
        /// </summary>
        const string m_sParam = "default";
        private string m_sMacAddress;
        private long uploadamount;
        private long downloadamount;

        /// <summary>
        /// Plain stored totals; nothing in this class sends or updates them.
        /// </summary>
        public long UploadAmount
        {
            get { return uploadamount; }
            set { uploadamount = value; }
        }

        public long DownloadAmount
        {
            get { return downloadamount; }
            set { downloadamount = value; }
        }

        private void init()
        {
            try
            {
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                // Takes the MAC of the first IP-enabled adapter and stops; adapters without IP are
                // skipped.
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"])
                    {
                        m_sMacAddress = mo["MacAddress"].ToString();
                        break;
                    }
                }

                if(String.IsNullOrEmpty(m_sMacAddress))
                {
                    m_sMacAddress = "Unknown";
                }
                // Colons are stripped so the address fits one path segment, e.g. 00:11:22:33:44:55
                // becomes 001122334455. A WMI failure sets the value to Unknown rather than
                // leaving it null.
                m_sMacAddress = m_sMacAddress.Replace(":", String.Empty);

            }
            catch(Exception)
            {
                m_sMacAddress = "Unknown";
            }
            
        }

        public void PostUserMessage(PostMessageType type)
        {
            // Example: with MAC 001122334455 and enum value 1, the path is
            // phoebestat/001122334455/userlogin/default.
            string extendURL = "phoebestat/" + m_sMacAddress + "/" + operationMessage[(int)type] + "/" + m_sParam;
            PostMessage(extendURL);
        }

        public void PostUserMessage(PostMessageType type,string param)
        {
            string extendURL = "phoebestat/" + m_sMacAddress + "/" + operationMessage[(int)type] + "/" + param;
            PostMessage(extendURL);
        }
        
        /// <summary>
        /// 统计后台传输 
        /// </summary>
        /// <param name="extendURL">要传输的统计地址</param>
        private void PostMessage(string extendURL)
        {
            RequestData data;
            // Each post gets a fresh guid and Callback. This method returns nothing and keeps no
            // reference to the request after handing it to AssistantTrans.
            Guid GID = System.Guid.NewGuid();
            Callback callback = new Callback();
            data = ServerAPILib.EncodePostUserMessage(GID, extendURL, callback);
            ThreadsManager.ThreadsManager.AssistantTrans(data);
        }

        public void PostUserSystemInfo()
        {
            string extendURL = "";

            #region GetAndPostCPU
            extendURL = "phoebestat/" + m_sMacAddress + "/CPU/" + GetCPUName();
            PostMessage(extendURL);
            #endregion

            #region GetAndPostMemory
            extendURL = "phoebestat/" + m_sMacAddress + "/Memory/" + GetMemorySize();
            PostMessage(extendURL);
            #endregion

            #region GetAndPostOperatingSystemVersion
            extendURL = "phoebestat/" + m_sMacAddress + "/OSVersion/" + GetOSVersion();
            PostMessage(extendURL);
            #endregion

            #region GetAndPostInitialSetting
            // The default-viewer item is sent only when CheckFileBinding reports .bmp as bound, so
            // this method sends four or five posts.
            if(PhoebeGlobalUtil.CheckFileBinding(".bmp"))
            {
                extendURL = "phoebestat/" + m_sMacAddress + "/SetPhoebeViewAsDefault/default";
                PostMessage(extendURL);
            }
            #endregion

            #region GetAndPostScreenAccuracy
            extendURL = "phoebestat/" + m_sMacAddress + "/Screen/" + GetScreen();
            PostMessage(extendURL);
            #endregion
            
        }

        /// <summary>
        /// 获得CPU型号 
        /// </summary>
        /// <returns>$CPU型号$</returns>
        private string GetCPUName()
        {
            try
            {
                RegistryKey reg = Microsoft.Win32.Registry.LocalMachine;
                // Reads processor 0 only. A missing key or value yields null, the following call
                // throws, and the catch returns Unknown. Spaces are removed so the name fits one
                // path segment.
                reg = reg.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\" + "0");
                string cpu = reg.GetValue("ProcessorNameString").ToString().Replace(" ", String.Empty);
                return cpu != String.Empty ? cpu : "Unknown";

            }
            catch
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// 获得计算机内存 
        /// </summary>
        /// <returns>$内存大小$</returns>
        private string GetMemorySize()
        {
            string memorySize = "Unknown";
            try
            {
                ManagementClass mos = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc = mos.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    // Uses the first instance only. WMI reports TotalVisibleMemorySize in
                    // kilobytes, so 8 GB of visible memory gives 8388608KB.
                    memorySize = mo["TotalVisibleMemorySize"].ToString() + "KB";
                    break;
                }

            }
            catch
            {
                memorySize = "Unknown";
            }

            return memorySize;
        }

        /// <summary>
        /// 获得计算机操作系统版本
        /// </summary>
        /// <returns>$操作系统版本号$</returns>
        private string GetOSVersion()
        {
            if (System.Environment.OSVersion.VersionString == null)
            {
                return "Unknown";
            }
            // Spaces are removed, e.g. Microsoft Windows NT 6.1.7601 Service Pack 1 becomes
            // MicrosoftWindowsNT6.1.7601ServicePack1.
            return System.Environment.OSVersion.VersionString.Replace(" ", String.Empty);
        }

        /// <summary>
        /// 获得计算机屏幕分辨率
        /// </summary>
        /// <returns>$屏幕分辨率$</returns>
        private string GetScreen()
        {
            string Screen = "";
            Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // The result is the primary screen's width*height in pixels, e.g. 1920*1080; other
            // monitors are ignored.
            int height = rect.Width;
            Screen = height.ToString() + "*" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();
            return Screen != string.Empty ? Screen : "Unknown";
        }

        public void PostPhoebeSize()
        {
            string extendURL = "";
            // Reads the WPF main window through Application.Current, so it needs a running WPF
            // application with a main window and a call from its UI thread. It sends
            // ActualWidth*Height, e.g. 1024*768.
            extendURL = "phoebestat/" + m_sMacAddress + "/phoebesize/" + System.Windows.Application.Current.MainWindow.ActualWidth.ToString() + "*" + System.Windows.Application.Current.MainWindow.Height.ToString(); 
            PostMessage(extendURL);
        }
    }
}
