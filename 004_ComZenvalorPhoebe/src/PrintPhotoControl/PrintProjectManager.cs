/*
 * Static helpers act on the print projects listed in the main window's PrintProjectsListBox. They
 * rename a project inline, delete it after confirmation, open it for editing, show its photos in
 * the right pane, query its order state and open the upload monitor. They share
 * GlobalManager.g_MainWindow for the UI, PrintProjectOperationManager.UniqueInstance for project
 * data and FManagerDatas.s_lstPhotosShow for the photos on the right. ShowToRight first runs
 * PrintPrjAuthCheck, which may clear that list and fetch a token through LoginAssistant. It then
 * queues AddPhotosToRight on a new load and passes the token on to the state request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhotoEdit;

namespace Com.Zenvalor.Phoebe.PrintPhotoControl
{
    /// <summary>
    /// 输出作品的管理操作
    /// </summary>
    class PrintProjectManager
    {
        
        #region 输出作品重命名
        /// <summary>
        /// File name queued as a placeholder for web photos that NetAlbumDataOperations reports as
        /// not existing.
        /// </summary>
        private static string sdefaultPath = "defaultimage.jpg";

        /// <summary>
        /// Commits an inline rename. The selected item's template holds a label1 TextBlock and a
        /// PrintProjectReName TextBox; the box is hidden and the label shown again, whatever the
        /// box's text.
        /// </summary>
        public static void RenameProject()
        {
            PrintProject cur = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject;

            if (cur == null)
            {
                return ;
            }

            ListBoxItem listBoxItem = (ListBoxItem)(GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.ItemContainerGenerator.ContainerFromItem(cur));
            var txtBlock = listBoxItem.Template.FindName("label1", listBoxItem) as TextBlock;
            var txtBox = listBoxItem.Template.FindName("PrintProjectReName", listBoxItem) as TextBox;

            if (null != txtBlock && null != txtBox)
            {
                txtBox.Visibility = Visibility.Collapsed;
                txtBlock.Visibility = Visibility.Visible;
                // An empty box keeps the old name. Otherwise the label takes the new text, the box
                // is cleared, and the stored name is updated from the label's text.
                if (!string.IsNullOrEmpty(txtBox.Text))
                {
                    txtBlock.Text = txtBox.Text;
                    txtBox.Clear();

                    PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectName(cur.PrintProjectId, txtBlock.Text);
                }
            }
        }
        #endregion 输出作品重命名

        #region 删除输出作品

        public static void DelProject()
        {
            // Asks for confirmation with OK and Cancel buttons and puts focus on the second one,
            // Cancel.
            MsgBoxWindow msw = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Print_DelProjectConfirm_Caption"), PhoebeGlobalUtil.GetStringByID("SID_Print_DelProjectConfirm_Description"), string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
            msw.Owner = Application.Current.MainWindow;
            msw.SetMsgBoxIcon(MsgBoxWindowType.Normal);
            msw.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);

            // ShowMsgBox returns a nullable result, and only true continues; false and null both
            // abort.
            if (msw.ShowMsgBox(true) != true)
            {
                return;
            }

            try
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems.Count > 0)
                {
                    // The first selected index is kept so that an item near it can be selected
                    // after the deletion.
                    int iSelectedIndex = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedIndex;

                    // Runs once per initially selected item, and each pass deletes whatever is at
                    // SelectedItems[0] rather than indexing by i.
                    for (int i = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems.Count - 1; i >= 0; i--)
                    {
                        PrintProject prj = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems[0] as PrintProject;
                        PrintProjectOperationManager.UniqueInstance.DeletePrintProject(prj.PrintProjectId);
                    }

                    if (PrintProjectOperationManager.UniqueInstance.printprojectDS.ProjectsData.Count == 0)
                    {
                        if (GlobalManager.g_MainWindow != null && GlobalManager.g_MainWindow.PART_MyAlbumsControl != null)
                        {
                            NEHeaderControl myalbumCtrl = GlobalManager.g_MainWindow.PART_MyAlbumsControl.MyAlbumHeaderControl;
                        }
                    }

                    // If no items are left, the info bar is hidden and the default album is
                    // selected. An index now past the end picks the last item: selected index 4 of
                    // 5, after one deletion, leaves 4 items and selects index 3. Otherwise the
                    // same index is selected again.
                    if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.Items.Count == 0)
                    {
                        HidePrintProjectInfoBar();
                        GlobalManager.g_MainWindow.SetDefaultAlbum();
                    }
                    else if (iSelectedIndex >= GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.Items.Count)
                    {
                        GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedIndex = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.Items.Count - 1;
                    }
                    else
                    {
                        GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedIndex = iSelectedIndex;
                    }
                }
            }
            catch (Exception )
            { 
            }
        }
        #endregion 删除输出作品

        #region 编辑输出作品

        /// <summary>
        /// Opens a project in the editor, but only after a login check passes for projects that
        /// need one.
        /// </summary>
        public static void EditPrintProject( PrintProject project )
        {
            if (project == null)
                return;

            Analysis.UniqueInstance.PostUserMessage(PostMessageType.EDIT_PRINTPROJECT );//传统计项

            PrintProjectXML ptp = PrintProjectOperationManager.UniqueInstance.GetProjectByID(project.PrintProjectId);

            // When sContainNetPhoto is the string "0", IsLegalUser with PrintOP must pass first.
            // The token it returns is not used in this method.
            if (ptp.sContainNetPhoto == 0.ToString())
            {
                string sToken;
                if (!LoginAssistant.UniqueInstance.IsLegalUser(ptp.NetUserName, out sToken, AuthorityCheckOpType.PrintOP))
                {
                    return;
                }
            }

            // An error while starting the editor is logged and the method returns without
            // rethrowing.
            try
            {
                GlobalManager.g_MainWindow.StartPrintProjectEdit(ptp);
            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
                return;
            }
        }
        #endregion 编辑输出作品

        #region 右侧显示输出作品照片
        /// <summary>
        /// Decides whether a project may be shown for the given operation type. sToken starts empty
        /// and is filled only by the IsLegalUser overloads that return a token.
        /// </summary>
        static public bool PrintPrjAuthCheck(PrintProjectXML printProjectXMLData, GetPrintProjectStateOpType Optype, out string sToken)
        {
            sToken = string.Empty;
            // isAnonyCommuniwithPELVITIX is parsed as a number; a null or empty value leaves 0, so
            // the ShowPrintProjectByState check below is skipped.
            int IsCommunicateorNot = 0;
            if (!string.IsNullOrEmpty(printProjectXMLData.isAnonyCommuniwithPELVITIX))
            {
                IsCommunicateorNot = Convert.ToInt16(printProjectXMLData.isAnonyCommuniwithPELVITIX);
            }

            if (GetPrintProjectStateOpType.ShowSpot == Optype)
            {
                // For ShowSpot the only test is ownership. A project whose NetUserName differs
                // from AccountInfo.m_sFullusername is refused, while one with no NetUserName
                // passes.
                if (!string.IsNullOrEmpty(printProjectXMLData.NetUserName) && !printProjectXMLData.NetUserName.Equals(AccountInfo.m_sFullusername))
                {
                    return false;
                }
            }
            else
            {
                if (GetPrintProjectStateOpType.Replace == Optype || GetPrintProjectStateOpType.NoCache == Optype)
                {
                    // For Replace and NoCache, a project whose sContainNetPhoto is "0" first has
                    // the right-side photo list cleared through the UI dispatcher. It then needs a
                    // PrintOP login check, which also yields the token.
                    if (printProjectXMLData.sContainNetPhoto == 0.ToString())
                    {
                        if (Application.Current != null)
                        {
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                            {
                                FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));
                            }));
                        }
                        if (!LoginAssistant.UniqueInstance.IsLegalUser(printProjectXMLData.NetUserName, out sToken, AuthorityCheckOpType.PrintOP))
                        {
                            return false;
                        }
                    }
                }

                // SilentCheck applies the same flag test but uses the IsLegalUser overload that
                // returns no token, and it clears nothing.
                if (GetPrintProjectStateOpType.SilentCheck == Optype)
                {
                    if (printProjectXMLData.sContainNetPhoto == 0.ToString())
                    {
                        if (!LoginAssistant.UniqueInstance.IsLegalUser(printProjectXMLData.NetUserName))
                        {
                            return false;
                        }
                    }
                }

                // The login check here applies only when isAnonyCommuniwithPELVITIX is exactly 1, and
                // it uses the PrintProjectState authority type.
                if ((GetPrintProjectStateOpType.ShowPrintProjectByState == Optype) && (IsCommunicateorNot == 1))
                {
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                        {
                            FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));
                        }));
                    }
                    if (!LoginAssistant.UniqueInstance.IsLegalUser(printProjectXMLData.NetUserName, out sToken, AuthorityCheckOpType.PrintProjectState))
                    {
                        return false;
                    }
                }
            }
            // Operation types not matched above reach this line and pass.
            return true;
        }
        /// <summary>
        /// 右侧显示
        /// </summary>
        /// <param name="project">相册</param>
        /// <param name="Optype">获取状态的操作类型</param>
        public static void ShowToRight(PrintProject project, GetPrintProjectStateOpType Optype)//右侧显示输出作品里面内容
        {
            // Stops any running load and hides the info bar before the new project is recorded as
            // the one on show.
            GlobalManager.StopLoad();
            HidePrintProjectInfoBar();
            MyAlbumsAssistant.UniqueInstance.SetIDInPhotoShow(project.PrintProjectId, AlbumType.PRINTPROJECT);

            PrintProjectXML printProjectXMLData = PrintProjectOperationManager.UniqueInstance.GetProjectByID(project.PrintProjectId);
            if (printProjectXMLData == null)
            {
                return;
            }

            string sToken = null;//用于把token带到更新状态界面

            //右侧显示输出作品的状态标志
            PrintProjectOperationManager.UniqueInstance.printprojectDS.IsShowInfo = false;
            // IsShowInfo stays false while the check runs and whenever the check refuses; it
            // becomes true only after the check passes.
            if (!PrintPrjAuthCheck(printProjectXMLData, Optype, out sToken))
            {
                return;
            }
            PrintProjectOperationManager.UniqueInstance.printprojectDS.IsShowInfo = true;

            // A project that is not yet selected is only marked selected here; its photos and info
            // bar are not loaded on this call.
            if (!project.IsSelected)
            {
                project.IsSelected = true;
                return;
            }

            // The old photos are cleared through the dispatcher, and AddPhotosToRight is then
            // started under BeginNewLoad.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                {
                    FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));
                }));
            }
            GlobalManager.BeginNewLoad(delegate()   // 根据状态确定是否添加下载或上传
            {
                AddPhotosToRight( printProjectXMLData );
            });

            PrintProjectInfoBar ppib = GlobalManager.g_MainWindow.PART_PrintProjectInfoBar;
            GlobalManager.g_MainWindow.PART_AlbumDescripPanel.Visibility = Visibility.Collapsed;

            //显示输出作品导航条动画
            GlobalManager.g_MainWindow.DoPrintToolBarButtonAnimation(true);

            // The project becomes the DataContext of both the info bar and its button set.
            ppib.DataContext = project;

            GlobalManager.g_MainWindow.PART_PrintProjectInfoBarButtonSets.DataContext = project;

            // For every type except LocalOnly, the project's state is requested remotely. The
            // request carries the token from the auth check, which is empty when no check produced
            // one.
            if (GetPrintProjectStateOpType.LocalOnly != Optype)
            {
                PELVITIXCommunication.UniqueInstance.GetPrintProjectState(printProjectXMLData, sToken, Optype);
            }
        }

        /// <summary>
        /// 作品相册照片 
        /// </summary>
        private static string GetPhotoKey(string filePath, long netId, bool isWebPhoto)
        {
            // The prefixes keep web ids and local paths apart, so keys never collide. For example,
            // id 42 gives "Web:42" and C:\a.jpg gives "Local:C:\a.jpg".
            if (isWebPhoto)
            {
                return string.Format("Web:{0}", netId); 
            }
            return string.Format("Local:{0}", filePath); 
        }


        /// <summary>
        /// 作品相册照片 
        /// </summary>
        private static void AddPhotosToRight(PrintProjectXML xmlData)
        {
            // Records keys already seen, so a photo used by several products across the project's
            // carts is added only once.
            Dictionary<string, bool> photoList = new Dictionary<string, bool>();
            for (int j = 0; j < xmlData.Carts.Length; j++)
            {
                // Carts that are not PrintPhotoCart, and products that are not PrintPhotoProduct,
                // are skipped.
                PrintPhotoCart printcart = xmlData.Carts[j] as PrintPhotoCart;
                if (null != printcart)
                {
                    for (int i = 0; i < printcart.m_printphotoproducts.Count; i++)
                    {
                        // product is declared inside the loop body, so each queued delegate
                        // captures its own product rather than the last one.
                        PrintPhotoProduct product = printcart.m_printphotoproducts[i] as PrintPhotoProduct;
                        if (null != product)
                        {
                            string newKey = GetPhotoKey(product.oriFilaPath, product.info.pages.pageinfo.image.photoid, product.oriAlbumType==1);

                            if ( photoList.ContainsKey( newKey ) )
                            {
                                continue;
                            }
                            photoList[newKey]=true;

                            if (product.oriAlbumType == 1)//网络相册
                            {
                                // A web photo that NetAlbumDataOperations does not report as
                                // existing first gets the placeholder image at Normal priority.
                                // The real photo is then requested at Background priority either
                                // way.
                                if (!NetAlbumDataOperations.IsPhotoExist(product.info.pages.pageinfo.image.photoid) && Application.Current != null)
                                {
                                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                                        new ThreadStart(delegate()
                                        {
                                            //将默认的图片放进队列
                                            RightShowPhoto rsp = new RightShowPhoto(sdefaultPath, AlbumType.PRINTPROJECT);
                                            FManagerDatas.s_lstPhotosShow.AddPhoto(rsp);//在Add中会有UI eventhandle
                                        }));
                                }
                                if (Application.Current != null)
                                {
                                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Background,
                                        new ThreadStart(delegate()
                                        {
                                            GlobalManager.g_NetAlbumManage.AddPhotoToRight(product.info.pages.pageinfo.image.photoid, xmlData.guid);
                                        }));
                                }
                            }
                            else if (Application.Current != null)
                            {
                                // Local photos are shown from their original file path as
                                // AlbumType.Local entries.
                                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Background,
                                    new ThreadStart(delegate()
                                    {
                                        RightShowPhoto rsp = new RightShowPhoto(product.oriFilaPath, AlbumType.Local);
                                        FManagerDatas.s_lstPhotosShow.AddPhoto(rsp);
                                    }));
                            }
                        }
                    }
                }
            }

            // Runs once after all products have been handled, adjusting the main window's
            // file-info border margin.
            GlobalManager.g_MainWindow.ProcessFileInfoBorderMargin();
            photoList.Clear();
            photoList = null;
        }

        #endregion 右侧显示输出作品照片

        /// <summary>
        /// Shows the album description panel again and plays the toolbar animation with false, the
        /// reverse of what ShowToRight does.
        /// </summary>
        public static void HidePrintProjectInfoBar()
        {
            GlobalManager.g_MainWindow.PART_AlbumDescripPanel.Visibility = Visibility.Visible;

            GlobalManager.g_MainWindow.DoPrintToolBarButtonAnimation(false);
        }

        #region 检查输出作品的状态

        /// <summary>
        /// Refreshes the order state of one project, choosing which query to run from its
        /// ExcuteState.
        /// </summary>
        public static void CheckPrintProjState(PrintProject project)
        {
            if (project == null) return;

            try
            {
                PrintProjectXML printProjectXMLData = PrintProjectOperationManager.UniqueInstance.GetProjectByID(project.PrintProjectId);
                // A non-numeric flag or state value makes Convert throw; the catch below logs the
                // message and no query is made.
                int IsCommunicateorNot = Convert.ToInt16(printProjectXMLData.isAnonyCommuniwithPELVITIX);

                string sToken = null;
                // Only a flag of 1 requires a PrintProjectState login check; otherwise sToken
                // stays null for the state request.
                if (1 == IsCommunicateorNot)
                {
                    if (!LoginAssistant.UniqueInstance.IsLegalUser(printProjectXMLData.NetUserName, out sToken, AuthorityCheckOpType.PrintProjectState))
                    {
                        return;
                    }
                }
                int iPrintPrjState = Convert.ToInt32(printProjectXMLData.ExcuteState);
                // The numeric order of PrintProjectExecuteStates matters. Values below OrderWaitPuchase are
                // orders not yet submitted, so they query nothing.
                if (iPrintPrjState < (int)PrintProjectExecuteStates.OrderWaitPuchase)
                {
                    return;//没有提交的订单 
                }
                else if (iPrintPrjState == (int)PrintProjectExecuteStates.OrderWaitPuchase)
                {
                    // At OrderWaitPuchase the state is fetched from the server with the token.
                    // States above it are looked up by order number, without a token.
                    Analysis.UniqueInstance.PostUserMessage(PostMessageType.PROJECT_CHECKSTATUS);//传统计项

                    PELVITIXCommunication.UniqueInstance.GetPrintProjectState(printProjectXMLData, sToken, GetPrintProjectStateOpType.ShowPrintProjectByState); //直接从云端取下状态及订单号
                }
                else
                {
                    PELVITIXCommunication.UniqueInstance.GetPurchasedProjStabyOrderNum(printProjectXMLData);
                }
            }
            catch (System.Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
            }
        }

        /// <summary>
        /// Opens the upload monitor from the mini control's tip text, but only when that control
        /// exists and the monitor is collapsed, so a monitor already on show is not shown again.
        /// </summary>
        public static void ViewUploadProcess()
        {
            if (GlobalManager.g_MainWindow.PART_Upload_MiniControl != null && TranJobsMonitor.UniqueInstanceUp.Visibility == Visibility.Collapsed)
            {
                TextBlock tipsText = GlobalManager.g_MainWindow.PART_Upload_MiniControl.GetTipBlock();
                if (tipsText != null)
                {
                    MonitorAnimationManager.UniqueInstance.ShowMonitorWindow(tipsText, null, TranJobsMonitor.UniqueInstanceUp);
                }
            }
        }

        #endregion
    }
}
