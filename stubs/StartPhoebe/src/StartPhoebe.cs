// StartPhoebe: a stand-in for the launcher StartPhoebe.exe that Phoebe.exe names (the "start with
// Windows" Run value "<program>\StartPhoebe.exe" -AutoStart). It is not the real launcher; it does only
// what Phoebe's code asks of it. Shipped beside Phoebe.exe.
// Start:  StartPhoebe.exe [switches] [files]
// It starts Phoebe.exe with the switches it was given (e.g. -AutoStart), or with ilovephoebe2009 when
// there are none: Phoebe reads two or more arguments as a viewer action. Files named on
// its command line are written, one a line in Unicode, to %TEMP%\StartPhoebe.UploadFileList.tmp, the list
// Phoebe's upload reads: a running Phoebe (window "相片管家") is told with message 11002, otherwise
// Phoebe.exe is started with -UploadByStartPhoebe as well. While a Phoebe given ilovephoebe2009 starts, a
// hidden window titled ILOVEPHOEBE2009 answers the messages Phoebe sends it (8898 started, 8897 loaded,
// 16 close); it ends at 8897 or 16, or when Phoebe exits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace StartPhoebe
{
    public static class StartPhoebe
    {
        private const string c_sPhoebeKey = "ilovephoebe2009";
        private const string c_sUploadSwitch = "-UploadByStartPhoebe";
        private const string c_sFileListName = "StartPhoebe.UploadFileList.tmp";
        private const string c_sPhoebeWindowTitle = "相片管家";
        private const int WM_UPLOADFILE = 11002;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [STAThread]
        private static void Main(string[] args)
        {
            List<string> files = new List<string>();
            string sPhoebeArgs = BuildPhoebeArgs(args, files);
            if (files.Count > 0)
            {
                File.WriteAllLines(Path.Combine(Path.GetTempPath(), c_sFileListName), files.ToArray(), Encoding.Unicode);
                IntPtr hwnd = FindWindow(null, c_sPhoebeWindowTitle);
                if (hwnd != IntPtr.Zero)
                {
                    PostMessage(hwnd, WM_UPLOADFILE, 0, 0);
                    return;
                }
                sPhoebeArgs = (sPhoebeArgs + " " + c_sUploadSwitch).Trim();
            }
            // only a start with the key sends this window its messages (PhoebeApp.PostMsgToStart)
            bool bKey = sPhoebeArgs.Length == 0;

            StartWindow window = new StartWindow();
            string sAppPath = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(sAppPath, "Phoebe.exe"), bKey ? c_sPhoebeKey : sPhoebeArgs);
            info.WorkingDirectory = sAppPath;
            Process phoebe = Process.Start(info);
            phoebe.EnableRaisingEvents = true;
            phoebe.Exited += delegate(object sender, EventArgs e)
            {
                window.BeginInvoke(new MethodInvoker(Application.ExitThread));
            };
            if (!bKey || phoebe.HasExited)
            {
                return;
            }
            Application.Run();
        }

        /// <summary>
        /// Arguments naming an existing file go to the upload list (full paths); the others are
        /// switches passed on to Phoebe.
        /// </summary>
        private static string BuildPhoebeArgs(string[] args, List<string> files)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string sArg in args)
            {
                if (File.Exists(sArg))
                {
                    files.Add(Path.GetFullPath(sArg));
                }
                else
                {
                    sb.Append(" ").Append(sArg);
                }
            }
            return sb.ToString().Trim();
        }
    }

    /// <summary>
    /// The hidden window PhoebeApp.PostMsgToStart finds by its title ILOVEPHOEBE2009.
    /// </summary>
    internal class StartWindow : Form
    {
        private const int WM_CLOSE = 16;
        // 8898 (Phoebe started) is answered by the default procedure
        private const int WM_PHOEBE_LOADED = 8897;

        public StartWindow()
        {
            Text = "ILOVEPHOEBE2009";
            ShowInTaskbar = false;
            CreateHandle();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PHOEBE_LOADED || m.Msg == WM_CLOSE)
            {
                m.Result = IntPtr.Zero;
                Application.ExitThread();
                return;
            }
            base.WndProc(ref m);
        }
    }
}
