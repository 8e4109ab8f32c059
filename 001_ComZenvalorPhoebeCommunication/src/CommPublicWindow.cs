/*
 * Shows a dialog that reports remaining free space and lets the user continue or cancel an upload.
 * The answer goes back to the caller through DialogResult when the window is modal. Two clickable
 * text blocks open account pages in the default browser, and an error box appears if the browser
 * cannot be launched. A separate static helper keeps one upload error state per Guid in a
 * dictionary that every caller shares, and RemoveAll empties it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Web;
using System.Runtime.InteropServices;
using Com.Zenvalor.Phoebe;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.ServerAPI;
using System.Windows.Interop;
using Com.Zenvalor.Phoebe.ThreadsManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// OutOfSpaceMsgWin.xaml 的交互逻辑
    /// </summary>
    public partial class OutOfSpaceMsgWin : Window
    {
        public OutOfSpaceMsgWin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the named text block exists before its
        /// text is set.
        /// </summary>
        public OutOfSpaceMsgWin(double freeSpace):this()
        {
            // Divides by 1048576 (1024 × 1024) and rounds. For example, 5767168 gives 5.5, which
            // Math.Round's round-half-to-even turns into 6. An input of 2621440 gives 2.5, which
            // rounds down to 2.
            freeSpace /= 1048576;
            double tmp = Math.Round(freeSpace);
            PART_TextBlock_SpaceTip.Text = String.Format(PhoebeGlobalUtil.GetStringByID("SID_OutOfSpaceMsgWin_TipInfo"), tmp);
        }

        private void ContinueUploadButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window that was not opened with ShowDialog throws, so the
            // check and the catch keep that case down to a log entry. Close still runs either way.
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                }
            }
            this.Close();
        }

        private void CancelUploadButton_Click(object sender, RoutedEventArgs e)
        {
            // Does the same as the continue handler, but reports false to a modal caller.
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    this.DialogResult = false;
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                }
            }
            this.Close();
        }

        public void SetMsgBoxIcon(MsgBoxWindowType type)
        {
            // Any other enum value leaves the current icon in place. The `as` cast yields null if
            // the resource is missing or is not an ImageSource.
            if (type == MsgBoxWindowType.Information)
                this.MsgBoxIcon.Source = Application.Current.Resources[@"MsgBoxWinIcon_Tip"] as ImageSource;
            else if (type == MsgBoxWindowType.Warning)
                this.MsgBoxIcon.Source = Application.Current.Resources[@"MsgBoxWinIcon_Warn"] as ImageSource;
            else if (type == MsgBoxWindowType.Error)
                this.MsgBoxIcon.Source = Application.Current.Resources[@"MsgBoxWinIcon_Error"] as ImageSource;

        }

    
        private void Part_UpdateTextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Puts the account's username and token into the query string, and passes the full
            // string to the default browser.
            string str = @"http://photo.example/photo/storage/" + AccountInfo.username + @"/?u=" + AccountInfo.username + @"&NTES_SESS=" + AccountInfo.token;
            if(!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(str))
            {
                // Shown only when the browser launch fails. The box is owned by the main window,
                // not by this dialog.
                MsgBoxWindow win = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                win.Owner = Application.Current.MainWindow;
                win.SetMsgBoxIcon(MsgBoxWindowType.Error);
                win.ShowMsgBox(true);
            }
        }

        private void Part_CleanTextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Builds the same URL as the update handler, except for the path segment.
            string str = @"http://photo.example/photo/clean/" + AccountInfo.username + @"/?u=" + AccountInfo.username + @"&NTES_SESS=" + AccountInfo.token;
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(str))
            {
                MsgBoxWindow win = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                win.Owner = Application.Current.MainWindow;
                win.SetMsgBoxIcon(MsgBoxWindowType.Error);
                win.ShowMsgBox(true);
            }
        }
    }

    public class UploadTraningErrorHelper
    {
        public static Dictionary<Guid, IsUploadTraningErrorEnum> UploadTraingErrorDic = new Dictionary<Guid, IsUploadTraningErrorEnum>();
        /// <summary>
        /// A Guid that is already present keeps its first value, and later values for it are
        /// ignored.
        /// </summary>
        public static void Add(Guid guid, IsUploadTraningErrorEnum isUploadTraningError)
        {
            if ( !UploadTraingErrorDic.ContainsKey(guid))
            {
                UploadTraingErrorDic.Add(guid, isUploadTraningError);
            }
        }

        public static IsUploadTraningErrorEnum Find(Guid guid)
        {
            IsUploadTraningErrorEnum result = IsUploadTraningErrorEnum.NoError;
            // When the Guid is absent, TryGetValue overwrites result with the enum's default
            // value.
            UploadTraingErrorDic.TryGetValue(guid, out result);
            return result;
        }

        public static void RemoveAll()
        {
            UploadTraingErrorDic.Clear();
        }
    }
}
