/*
 * Context-menu handlers for chosen-album items: creating an album, locking the clicked album, and
 * opening its bound cloud album in a browser. A menu-opening handler re-enables every menu item.
 * Lock and view act on m_guidRightClickOn, which the item click handlers record before the menu is
 * used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Web;

using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.CommonDialog;
using Com.Zenvalor.Phoebe.Common;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    public partial class ChoseAlbumManage : ResourceDictionary
    {
        #region 右键菜单处理
        /// <summary>
        /// 新的选集的右键菜单处理函数。
        /// </summary>
        /// <param name="sender">发出消息的主体对象</param>
        /// <param name="e">所附带的事件参数</param>
        private void Menu_NewChoseAlbum(object sender, RoutedEventArgs e)
        {
            // Follows the same path as any other new-album request: a default name with a numeric
            // suffix if needed, then rename mode.
            NewChoseAlbum();
        }//func_end

        /// <summary>
        /// 设置加密函数
        /// </summary>
        private void Menu_Lock(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(m_guidRightClickOn))
            {
                return;
            }

            // A password is asked for only when none is stored yet; cancelling it locks nothing.
            string p_sPassword = LockAlbumOperations.GetAlbumPassword();
            if (string.IsNullOrEmpty(p_sPassword))
            {
                //弹出锁定密码的对话框
                LockAlbum p_lockAlbumWindow = new LockAlbum();
                p_lockAlbumWindow.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(p_lockAlbumWindow);
                p_lockAlbumWindow.ShowWindowAnimation();

                // A dialog closed without a true result counts as cancel and locks nothing.
                if (!p_lockAlbumWindow.ShowDialog().GetValueOrDefault())
                {
                    return;
                }

                p_sPassword = p_lockAlbumWindow.GetPassword();
                //保存密码
                string p_s_Encrypt = p_sPassword;

                // A non-empty password is passed to StringEncrypt with the plain password itself
                // as the second argument; an empty one is stored unchanged.
                if (!String.IsNullOrEmpty(p_sPassword))
                {
                    p_sPassword = StringEncryptHelper.StringEncrypt(p_sPassword, p_s_Encrypt);
                }

                LockAlbumOperations.SetAlbumPassword(p_sPassword);
            }//设置加密

            // The locked list's count is read before locking, so the new entry's index equals that
            // count; for example, with 2 locked albums before, the new one is at index 2.
            int p_iLockedCount = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox.Items.Count;
            // The right pane is switched to the password-verification view before the album is
            // locked.
            GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCKALBUMPSWVERI;
            LockAlbumOperations.LockAlbum(m_guidRightClickOn, AlbumType.ChoseAlbum);
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.LockAlbum, "1");
            // Cleared after locking, so a repeated menu command without a new click does nothing.
            m_guidRightClickOn = string.Empty;

            // As for a local folder: the encrypted view when the locked section is collapsed,
            // else the newly locked album is selected.
            if (!GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_EncryptAlbum.IsExpanded)
            {
                GlobalManager.g_MainWindow.ShowPhotoViewEncrypt();
                return;
            }
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox.Items.Count > p_iLockedCount)
            {
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox.SelectedIndex = p_iLockedCount;
            }
        }//func_end

        #endregion 右键菜单处理


        #region 阻止其他子菜单被“锁定”功能禁用
        /// <summary>
        /// 阻止了锁定选集子项的点击后其他子菜单被“锁定”功能禁用
        /// </summary>
        /// <param name="sender">所属于的”ContextMenu“对象</param>
        /// <param name="e">响应的事件参数</param>
        private void ContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
            DependencyObject p_dobj = VisualTreeHelper.GetParent(sender as DependencyObject);
            if (p_dobj == null)
            {
                return;
            }
            // The sender's visual parent is taken as the ListBoxItem; a null parent or a missing
            // context menu returns early.
            ContextMenu p_contextMenu = (p_dobj as ListBoxItem).ContextMenu;
            if (p_contextMenu == null)
            {
                return;
            }

            for (int index = 0; index < p_contextMenu.Items.Count; ++index)
            {
                // Separators and other non-MenuItem entries are skipped; every MenuItem is enabled
                // again.
                if (!(p_contextMenu.Items[index] is MenuItem))
                {
                    continue;
                }
                (p_contextMenu.Items[index] as MenuItem).IsEnabled = true;
            }//for
        }//func_end

        private void Menu_ViewSynNetAlbum(object sender, RoutedEventArgs e)
        {
          
            if (string.IsNullOrEmpty(m_guidRightClickOn))
            {
                return;
            }
            // Only a bound album with a cloud id above 0 opens the browser, which gets the current
            // account name and token.
            long netAlbumId = PhoebeGlobalUtil.StringToLong(ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(m_guidRightClickOn, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
            if (netAlbumId > 0)
            {
                CommunicationUtil.OpenNetAlbumWithBrowerByAlbumId(AccountInfo.username, AccountInfo.token, netAlbumId.ToString());
            }
        }//func_end

        #endregion

    }//public partial class ChoseAlbumManage
}//namespace
