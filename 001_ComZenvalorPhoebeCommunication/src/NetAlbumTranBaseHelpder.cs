/*
 * Base for album transfer helpers. It batches saves of the album and local-folder XML data, and it
 * shows the mini control for a finished transfer on the UI thread, stacking it with the other
 * control.
 */
using System;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Com.Zenvalor.Phoebe.Communication
{
     public class NetAlbumTranBaseHelpder
    {
        /// <summary>
        /// Static, so every helper instance of every subclass shares one counter and one lock.
        /// </summary>
        protected static readonly object SynObj = new Object();
        public static int m_iSynSaveXMLCout = 0;

        public const int m_iSynSaveMXLMaxCount = 5;
        protected void SaveSynXMLByCount(TranType tranType)
        {
            lock (SynObj)
            {
                // Every fifth call saves both XML files and resets the count: calls 1 to 4 only
                // increment, call 5 saves, and call 10 saves again.
                m_iSynSaveXMLCout++;
                if (m_iSynSaveXMLCout == m_iSynSaveMXLMaxCount)
                {
                    NetAlbumDataOperations.SaveNetAlbumXML();
                    LocalFolderDataOperations.SaveLocalFolderXML();
                    m_iSynSaveXMLCout = 0;
                }
            }
        }

        public void ShowMiniControl(TranType tranType)
        {
            //上传下载完成后上传小条会挡住下载小条
            if (null != Application.Current)
            {
                // The controls are changed through the application dispatcher, as WPF elements
                // require, and nothing happens when there is no Application.
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                {
                    if (TranType.Download == tranType)
                    {
                        MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Visibility = Visibility.Visible;
                    }

                    // The upload control sits 66 from the bottom when both controls show and 36
                    // when it is alone, so it clears the download control.
                    if (MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Visibility == Visibility.Visible)
                    {
                        if (MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.Visibility == Visibility.Visible)
                        {
                            MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Margin = new Thickness(0, 0, 21, 66);
                        }
                        else
                        {
                            MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Margin = new Thickness(0, 0, 21, 36);
                        }
                    }

                }));
            }
        }
    }
}
