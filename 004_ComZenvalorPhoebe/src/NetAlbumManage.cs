/*
 * Manages the network-album side of the photo application. It tracks the selected network album
 * and fills the right-hand photo list with that album's photos. It also runs create, modify,
 * delete, download, upload and sync actions by handing the work to helper singletons such as
 * NetAlbumNormalHelper, NetAlbumDownloadHelper and NetAlbumBackgroundDownloadHelper. Album and
 * photo facts are read from XML-backed stores through NetAlbumDataOperations,
 * LocalFolderDataOperations and ChoseAlbumDataOperations, and UI changes are marshalled to the
 * application dispatcher with PhoebeGlobalUtil.Invoke_s. The selected album ID is shared state:
 * the SelectedAlbumID setter copies it into PhoebeGlobalValue.g_NetAlbumID, which the static
 * right-click sync methods read, while ShowNetAlbumOnRight writes the field directly. Syncing to a
 * local folder first checks for running transfers and locked folders, then either updates an
 * already bound folder or asks for and binds a new one.
 */
namespace Com.Zenvalor.Phoebe
{
    using Com.Zenvalor.Phoebe.Common;
    using Com.Zenvalor.Phoebe.Communication;
    using Com.Zenvalor.Phoebe.FManager;
    using Com.Zenvalor.Phoebe.NetLink;
    using Com.Zenvalor.Phoebe.PhoebeGlobal;
    using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Instance methods work on the album held in m_lSelectedAlbumID, while the static methods read
    /// the selected album from GlobalManager.g_NetAlbumManage or from
    /// PhoebeGlobalValue.g_NetAlbumID.
    /// </summary>
    public class NetAlbumManage
    {
        /// <summary>
        /// ID of the network album in use, with -1 meaning none is selected.
        /// ShowNetAlbumOnRight(object) writes this field directly, so that path does not update
        /// PhoebeGlobalValue.g_NetAlbumID the way the SelectedAlbumID setter does.
        /// </summary>
        private long m_lSelectedAlbumID;

        public NetAlbumManage()
        {
            // Starts at the -1 sentinel, the same value the static right-click sync methods test
            // g_NetAlbumID against before acting.
            this.m_lSelectedAlbumID = -1L;
        }

        public long SelectedAlbumID
        {
            get
            {
                return this.m_lSelectedAlbumID;
            }
            // Setting the property also publishes the ID to PhoebeGlobalValue.g_NetAlbumID, so
            // code that reads only the global value sees the new selection.
            set
            {
                this.m_lSelectedAlbumID = value;
                PhoebeGlobalValue.g_NetAlbumID = this.m_lSelectedAlbumID;
            }
        }

        /// <summary>
        /// Shows one photo in the right-hand list, or requests its download if there is no local
        /// file yet. A known local path makes the photo appear at once and returns true. Otherwise
        /// the first non-empty URL among the SF, MF and OF photo attributes, tried in that order,
        /// is queued for background download into the user cache folder. False is returned only
        /// when all three URLs are empty.
        /// </summary>
        public bool AddPhotoToRight(long photoID, string guid)
        {
            string filePath = NetAlbumDataOperations.GetPhotoPath(photoID);
            if (!string.IsNullOrEmpty(filePath))
            {
                // With no running Application there is no dispatcher to add the photo through, yet
                // the method still returns true because the file was found.
                if (Application.Current != null)
                {
                    // Send priority runs the addition ahead of normal-priority dispatcher work, so
                    // the photo is placed in the list before other pending UI updates.
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, delegate {
                        // The value 2 passed here is the same sync-state value that
                        // ShowNetAlbumOnRight(long) substitutes when a photo has no stored state.
                        RightShowPhoto photo = new RightShowPhoto(filePath, 2, AlbumType.NetAlbum, photoID);
                        FManagerDatas.s_lstPhotosShow.AddPhoto(photo);
                    });
                }
                return true;
            }
            // When the file is missing, the download goes to the per-user cache folder rather than
            // to any album folder.
            string userCacheFolder = CommunicationUtil.GetUserCacheFolder();
            long albumID = NetAlbumDataOperations.GetAlbumIDByPhotoID(photoID);
            string photoURL = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_SFURLAttribute);
            if (!string.IsNullOrEmpty(photoURL))
            {
                // The tag passed last joins the attribute prefix and the caller's guid with a
                // semicolon; for guid "abc" it becomes "SF;abc". This lets the download side know
                // which URL was used and for which request.
                NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(photoURL, OperationType.ShowRightNotExist, albumID, photoID, userCacheFolder, "SF;" + guid.ToString());
                return true;
            }
            // The MF URL is tried only when the SF attribute is empty.
            photoURL = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_MFURLAttribute);
            if (!string.IsNullOrEmpty(photoURL))
            {
                NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(photoURL, OperationType.ShowRightNotExist, albumID, photoID, userCacheFolder, "MF;" + guid.ToString());
                return true;
            }
            // The OF URL is the last fallback; if it is empty too, nothing is queued.
            photoURL = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OFURLAttribute);
            if (string.IsNullOrEmpty(photoURL))
            {
                return false;
            }
            NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(photoURL, OperationType.ShowRightNotExist, albumID, photoID, userCacheFolder, "OF;" + guid.ToString());
            return true;
        }

        /// <summary>
        /// Deletes the photos selected in the right-hand list from the selected network album after
        /// the user confirms. The album ID comes from the global manager instance rather than a
        /// parameter, so it reflects whatever SelectedAlbumID was last set to.
        /// </summary>
        public static void DeleteAlbumPhoto()
        {
            long netAlbumID = GlobalManager.g_NetAlbumManage.SelectedAlbumID;
            ArrayList selectedItemData = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
            // An empty selection ends the method before any dialog is shown.
            if (selectedItemData.Count == 0)
            {
                return;
            }
            // The album's sync target selects the dialog branch. On both paths the confirmation
            // names the album, and delOrigin stays false.
            NetSynTo syncTarget = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(netAlbumID);
            bool? result = new bool?(false);
            bool delOrigin = false;
            string albumName = NetAlbumDataOperations.GetNetAlbumNodeAttribute(netAlbumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);
            if (syncTarget != NetSynTo.NONE)
            {
                // Album names longer than 6 characters are cut to their first 6 plus "..."; for
                // example "Holiday2020" is shown as "Holida...". Focus starts on the second button
                // rather than the first.
                MsgBoxWindow window = new MsgBoxWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DelPhoto_Caption"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DelPhoto_BeginInfo") + ((albumName.Length > 6) ? (albumName.Substring(0, 6) + "...") : albumName) + PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DelPhoto_EndInfo"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel")) {
                    Owner = Application.Current.MainWindow
                };
                window.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                window.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);
                result = window.ShowMsgBox(true);
                delOrigin = false;
            }
            else
            {
                MsgBoxWindow confirmWindow = new MsgBoxWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DelPhoto_Caption"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DelPhoto_BeginInfo") + ((albumName.Length > 6) ? (albumName.Substring(0, 6) + "...") : albumName) + PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DelPhoto_EndInfo"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel")) {
                    Owner = Application.Current.MainWindow
                };
                confirmWindow.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                confirmWindow.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);
                // ShowMsgBox returns a nullable bool. Only a true result lets the deletion go
                // ahead.
                result = confirmWindow.ShowMsgBox(true);
            }
            // A null or false dialog result leaves the album untouched.
            if (result.GetValueOrDefault() && (selectedItemData.Count > 0))
            {
                // Builds a semicolon-separated ID list. For IDs 5 and 12 the loop gives "5;12;",
                // and the Substring call then drops the trailing separator to give "5;12". The
                // Count check above ensures the string is never empty when it is trimmed.
                string photoIDs = "";
                foreach (RightShowPhoto photo in selectedItemData)
                {
                    photoIDs = photoIDs + photo.PhotoProperty.PhotoIDProperty.ToString() + ";";
                }
                photoIDs = photoIDs.Substring(0, photoIDs.Length - 1);
                // delOrigin is always false here, so the helper receives the string "False" as its
                // last argument.
                NetAlbumNormalHelper.UniqueInstance.DeletePhotoList(OperationType.RightDeletePhotoFromAlbum, netAlbumID, photoIDs, delOrigin.ToString());
            }
        }

        /// <summary>
        /// Saves the given photos to a folder the user picks. Network-album photos are downloaded
        /// by their OF URL, and every other photo's file path is gathered so all of them can be
        /// copied in one call at the end. isFromBasket only decides whether the list items are cast
        /// to BasketPhoto or to RightShowPhoto; both loops do the same work.
        /// </summary>
        public void DownloadPhotoFromBasket(ArrayList photoList, bool isFromBasket)
        {
            string downloadDialogSelectedPath = NetAlbumDownloadHelper.GetDownloadDialogSelectedPath();
            // An empty path from the folder dialog means nothing is downloaded or copied.
            if (!string.IsNullOrEmpty(downloadDialogSelectedPath))
            {
                // Registers the target as a local folder (album ID 0, NotSync). The returned guid
                // tags each download and the final copy, so the files are tied to that folder
                // entry.
                string folderGuid = LocalFolderDataOperations.AddLocalFolder(downloadDialogSelectedPath, "", true, 0L, SyncStatesEnum.NotSync);
                long albumID = 0L;
                string ofURL = "";
                // Sized to the full photo count. Only local photos fill it, and index counts how
                // many slots have been filled so far.
                string[] bakFilePathList = new string[photoList.Count];
                int index = 0;
                if (isFromBasket)
                {
                    BasketPhoto item = null;
                    // The list is walked from its last item to its first, so downloads are queued
                    // and local paths gathered in reverse order.
                    for (int i = photoList.Count - 1; i >= 0; i--)
                    {
                        item = (BasketPhoto) photoList[i];
                        if (AlbumType.NetAlbum == item.PhotoProperty.AlbumTypeProperty)
                        {
                            albumID = NetAlbumDataOperations.GetAlbumIDByPhotoID(item.PhotoProperty.PhotoIDProperty);
                            ofURL = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(item.PhotoProperty.PhotoIDProperty, XmlConstStringDefine.sNet_PhotoElement_OFURLAttribute);
                            // A network photo without an OF URL is skipped and is neither
                            // downloaded nor copied.
                            if (!string.IsNullOrEmpty(ofURL))
                            {
                                NetAlbumDownloadHelper.UniqueInstance.DownSinglePhotoFromAlbum(ofURL, OperationType.RightDownLoadToLocalFolder, albumID, item.PhotoProperty.PhotoIDProperty, downloadDialogSelectedPath, true, folderGuid);
                            }
                        }
                        else
                        {
                            bakFilePathList[index] = item.PhotoProperty.FilePath;
                            index++;
                        }
                    }
                }
                else
                {
                    RightShowPhoto photo = null;
                    for (int j = photoList.Count - 1; j >= 0; j--)
                    {
                        photo = (RightShowPhoto) photoList[j];
                        if (AlbumType.NetAlbum == photo.PhotoProperty.AlbumTypeProperty)
                        {
                            albumID = NetAlbumDataOperations.GetAlbumIDByPhotoID(photo.PhotoProperty.PhotoIDProperty);
                            ofURL = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photo.PhotoProperty.PhotoIDProperty, XmlConstStringDefine.sNet_PhotoElement_OFURLAttribute);
                            if (!string.IsNullOrEmpty(ofURL))
                            {
                                NetAlbumDownloadHelper.UniqueInstance.DownSinglePhotoFromAlbum(ofURL, OperationType.RightDownLoadToLocalFolder, albumID, photo.PhotoProperty.PhotoIDProperty, downloadDialogSelectedPath, true, folderGuid);
                            }
                        }
                        else
                        {
                            bakFilePathList[index] = photo.PhotoProperty.FilePath;
                            index++;
                        }
                    }
                }
                // Copies all gathered local files into the chosen folder in one call, after every
                // network download has been queued.
                GlobalManager.g_LocalFolderManage.CopyFileToFolder(bakFilePathList, folderGuid, downloadDialogSelectedPath);
            }
        }

        /// <summary>
        /// Registers savePath as a local folder, queues a download of the whole album into it, and
        /// then selects that folder in the local-folder view. The boolean parameter is not read.
        /// </summary>
        public void DownLoadPhoto(bool isDownloadSF, long albumID, string savePath)
        {
            string folderGuid = LocalFolderDataOperations.AddLocalFolder(savePath, "", true, 0L, SyncStatesEnum.NotSync);
            NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(albumID, savePath, OperationType.RightDownLoadToLocalFolder, folderGuid.ToString());
            GlobalManager.g_LocalFolderManage.SelectedAlbumItem(folderGuid);
        }

        /// <summary>
        /// Returns the album's stored name in a form usable as a folder name. If
        /// PhoebeGlobalUtil.IsContainsValidCharacter reports true for the name, an error box is
        /// shown and an empty string is returned, which callers treat as abort. Otherwise every
        /// colon is removed; for example "Trip: Rome" becomes "Trip Rome".
        /// </summary>
        public string GetAlbumName(long albumID)
        {
            string name = NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);
            if (PhoebeGlobalUtil.IsContainsValidCharacter(name))
            {
                MsgBoxWindow window = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_AlbumName_ContainInvalidWord") + "  " + PhoebeGlobalUtil.GetStringByID("SID_AlbumName_InvalidWord"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "") {
                    Owner = Application.Current.MainWindow
                };
                window.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);
                window.SetMsgBoxIcon(MsgBoxWindowType.Error);
                window.ShowMsgBox(true);
                return string.Empty;
            }
            if (name.Contains(":"))
            {
                name = name.Replace(":", "");
            }
            return name;
        }

        /// <summary>
        /// Works out a not-yet-existing sync folder path under sFolderPath named after the album.
        /// It returns an empty string when even the base folder is too long. When the name would
        /// make the path too long, the name is cut to fit, and an existing folder leads to trying
        /// name_1, name_2 and so on.
        /// </summary>
        public string GetSynFolderPath(string sFolderPath, string sAlbumName)
        {
            sFolderPath = PhoebeGlobalUtil.GetExtractDirPath(sFolderPath);
            // The base path is normalized first, and the length check applies to that normalized
            // form.
            if (PhoebeGlobalUtil.IsExceedMaxFolderPathLength(sFolderPath))
            {
                MsgBoxWindow window = new MsgBoxWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_ExceedDownloadFolderLengthHead"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_ExceedDownloadFolderLengthTip"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "") {
                    Owner = Application.Current.MainWindow
                };
                window.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                window.ShowMsgBox(true);
                return string.Empty;
            }
            string path = sFolderPath + sAlbumName + @"\";
            if (PhoebeGlobalUtil.IsExceedMaxFolderPathLength(path))
            {
                // Cuts the name so base plus name plus the trailing backslash comes to
                // MaxFolderPathLength characters. For example, with a maximum of 260 and a
                // 250-character base, the name keeps 9 characters, giving 250 + 9 + 1 = 260.
                sAlbumName = sAlbumName.Substring(0, (PhoebeGlobalUtil.MaxFolderPathLength - sFolderPath.Length) - 1);
                path = sFolderPath + sAlbumName + @"\";
            }
            int suffix = 0;
            // Probes suffixes 1, 2, 3 and so on until no directory exists at the candidate path.
            while (Directory.Exists(path))
            {
                suffix++;
                path = sFolderPath + sAlbumName + "_" + suffix.ToString() + @"\";
                if (PhoebeGlobalUtil.IsExceedMaxFolderPathLength(path))
                {
                    // Leaves room for "_", the suffix digits and the backslash. With a maximum of
                    // 260, a 250-character base and suffix 1, the name keeps 260 - 250 - 1 - 2 = 7
                    // characters, giving 250 + 7 + 1 + 1 + 1 = 260. The shortened name is kept for
                    // the following iterations.
                    sAlbumName = sAlbumName.Substring(0, (PhoebeGlobalUtil.MaxFolderPathLength - sFolderPath.Length) - suffix.ToString().Length - 2);
                    path = sFolderPath + sAlbumName + "_" + suffix.ToString() + @"\";
                }
            }
            return path;
        }

        /// <summary>
        /// Opens the sync-folder picker, pre-filled with the default sync download path. It returns
        /// the chosen folder only when the dialog result is true; cancel or a null result gives an
        /// empty string.
        /// </summary>
        public string GetSynFolderPathFromDialog()
        {
            NetAlbumSynToLocalFolderWindow window = new NetAlbumSynToLocalFolderWindow {
                Owner = Application.Current.MainWindow
            };
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(window);
            window.ChoseLocalFloder = OptionsManager.Download_DefaultPath_Sync;
            window.ShowWindowAnimation();
            bool? result = window.ShowDialog();
            if ((!result.GetValueOrDefault() || !result.HasValue) ? false : window.DialogResult.Value)
            {
                return window.ChoseLocalFloder;
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads the current user's network-album XML into the data source, then calls Refresh to
        /// request the user's space and rebuild the album index. The load must come first because
        /// Refresh works on that data.
        /// </summary>
        public void InitNetAlbumListBox()
        {
            NetAlbumDataOperations.LoadXMLToInitNetAlbumDataSource(AccountInfo.m_sFullusername);
            this.Refresh();
            _ = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox;
        }

        /// <summary>
        /// Reports whether a sync of the album should block a new action. It returns true only when
        /// the album is syncing and either the upload or the download transfer monitor is visible,
        /// and it warns the user before doing so. An album that is syncing while both monitors are
        /// hidden returns false.
        /// </summary>
        public bool IsSyning(long albumID)
        {
            if (AlbumsSynHelper.IsSyning(albumID))
            {
                if ((TranJobsMonitor.UniqueInstanceUp.Visibility == Visibility.Visible) || (TranJobsMonitor.UniqueInstanceDown.Visibility == Visibility.Visible))
                {
                    MsgBoxWindow window = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_SynTraning"), string.Empty, string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty) {
                        Owner = Application.Current.MainWindow
                    };
                    window.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                    window.ShowMsgBox(true);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns true, after a warning, only when the folder's lock attribute equals
        /// bool.ToString() of true, which is "True". A missing or empty attribute, or any other
        /// value, counts as unlocked.
        /// </summary>
        public bool IsSynLocalFolderLocked(string folderGuid)
        {
            string isLocked = LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute);
            if (!string.IsNullOrEmpty(isLocked))
            {
                if (isLocked == true.ToString())
                {
                    MsgBoxWindow window = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_SyncState_UnlockLocalFolder"), PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_SyncState_UnlockLocalFolderTip"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "") {
                        Owner = Application.Current.MainWindow
                    };
                    window.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                    window.ShowMsgBox(true);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Forwards to NetAlbumNormalHelper without showing any dialog or checking anything.
        /// </summary>
        public void ModifyAlbumAuth(long albumID, int auth, string pass)
        {
            NetAlbumNormalHelper.UniqueInstance.ModifyAlbumAuth(albumID, auth, pass);
        }

        /// <summary>
        /// Forwards the description change, with its ModifyAlbumDescEnum mode, to
        /// NetAlbumNormalHelper.
        /// </summary>
        public void ModifyAlbumDesc(long albumID, string desc, ModifyAlbumDescEnum modifyEnum)
        {
            NetAlbumNormalHelper.UniqueInstance.ModifyAlbumDesc(albumID, desc, modifyEnum);
        }

        /// <summary>
        /// Opens the edit dialog pre-filled with the album's stored auth value, name and
        /// description, then sends the edited values to NetAlbumNormalHelper. If the user chooses
        /// to release the sync relation, the binding to a local folder or chose album is also
        /// removed. The mouse point parameter is not read.
        /// </summary>
        public void ModifyNetAlbum(Point currentMousePoint, long albumID)
        {
            string pass = "";
            string caption = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_ModifyAlbumDialog_Title");
            string topButtonText = PhoebeGlobalUtil.GetStringByID("SID_Public_Modify");
            int albumAuth = NetAlbumDataOperations.GetAlbumAuth(albumID);
            NewAlbumWindow window = new NewAlbumWindow(caption, topButtonText, albumAuth, false);
            window.Owner = Application.Current.MainWindow;
            window.ModifyInit(albumID, NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute), NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_DescAttribute));
            window.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(window);
            window.ShowWindowAnimation();
            bool isConfirmed = false;
            try
            {
                // ShowDialog().Value throws when the result is null; the catch treats that, or any
                // other exception, as a cancel and returns without changes.
                isConfirmed = window.ShowDialog().Value;
            }
            catch (Exception)
            {
                return;
            }
            if (isConfirmed)
            {
                string newAlbumNameProperty = window.DlgNetAlbumNameProperty;
                string newAlbumDesc = window.DlgNetAlbumDescProperty;
                int dlgNetAlbumAuthProperty = window.DlgNetAlbumAuthProperty;
                // A password is sent only for auth value 1; for any other value pass stays an
                // empty string.
                if (1 == dlgNetAlbumAuthProperty)
                {
                    pass = window.DlgNetAccessPassWord;
                }
                NetAlbumNormalHelper.UniqueInstance.ModifyNetAlbum(albumID, newAlbumNameProperty, newAlbumDesc, dlgNetAlbumAuthProperty, pass);
                if (window.IsReleaseSynRelation)
                {
                    string folderGuid = "";
                    string choseGuid = "";
                    // The out parameters return both possible bindings. The LOCAL target releases
                    // the folder guid and CHOOSED releases the chose guid, and any other target
                    // releases nothing.
                    NetSynTo syncTarget = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(albumID, out folderGuid, out choseGuid);
                    if (NetSynTo.LOCAL == syncTarget)
                    {
                        SynCommonUtil.ReleaseSynBindingRelation(albumID, folderGuid, syncTarget);
                    }
                    else if (NetSynTo.CHOOSED == syncTarget)
                    {
                        SynCommonUtil.ReleaseSynBindingRelation(albumID, choseGuid, syncTarget);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the new-album dialog with auth 0 preset and asks NetAlbumNormalHelper to create
        /// the album from the entered name, description, auth value and, for auth 1, password. It
        /// returns true once the user confirms, whatever the outcome of the helper call.
        /// </summary>
        public bool NewAlbum(Point currentMousePoint)
        {
            bool isCreated = false;
            string caption = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NewAlbumDialog_Title");
            string topButtonText = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NewAlbumDialog_Create");
            NewAlbumWindow window = new NewAlbumWindow(caption, topButtonText, 0, true) {
                Owner = Application.Current.MainWindow
            };
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(window);
            window.ShowWindowAnimation();
            if (window.ShowDialog().Value)
            {
                isCreated = true;
                string albumName = window.DlgNetAlbumNameProperty;
                string albumDesc = window.DlgNetAlbumDescProperty;
                int dlgNetAlbumAuthProperty = window.DlgNetAlbumAuthProperty;
                string pass = "";
                if (1 == dlgNetAlbumAuthProperty)
                {
                    pass = window.DlgNetAccessPassWord;
                }
                NetAlbumNormalHelper.UniqueInstance.NewAlbum(albumName, albumDesc, dlgNetAlbumAuthProperty, pass);
            }
            return isCreated;
        }

        /// <summary>
        /// Starts a sync of the selected album to a local folder. Sync state 2 goes to the flow
        /// that asks for a new folder. Any other state looks up the bound folder's path, and if
        /// that path is missing the method logs it and falls back to the new-folder flow.
        /// </summary>
        public void NetAlbumSynToLocalFolder(Point point, string folderGuid)
        {
            int albumSynState = NetAlbumDataOperations.GetAlbumSynState(this.m_lSelectedAlbumID);
            if (2 == albumSynState)
            {
                this.SynToLocalFolderNoBinding();
            }
            else
            {
                string folderPath = LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                if (string.IsNullOrEmpty(folderPath))
                {
                    PhoebeGlobalTrace.WriteMsgLog("syn error: binding forlder guid is not finded", true);
                    this.SynToLocalFolderNoBinding();
                }
                else
                {
                    // The folder guid comes from the caller, while the album is taken from
                    // m_lSelectedAlbumID.
                    this.SynToLocalFolderBinding(folderGuid, folderPath, this.m_lSelectedAlbumID);
                }
            }
        }

        /// <summary>
        /// Brings a chose album's local folder up to date with its network album. Files marked for
        /// deletion are removed from the chose-album data and sent to the recycle bin, and the
        /// album's new photos are downloaded into a folder named after the chose album under the
        /// default sync path. An empty guid, an empty name or an album ID of 0 is logged and ends
        /// the method.
        /// </summary>
        public void NetALbumSynToChoseAlbum(Point point, string sChoseGuid)
        {
            if (string.IsNullOrEmpty(sChoseGuid))
            {
                PhoebeGlobalTrace.WriteMsgLog("The chose album guid is empty when NetAlbum syn to chose album in function NetALbumSynToChoseAlbum", true);
                return;
            }
            string choseAlbumName = ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(sChoseGuid, XmlConstStringDefine.sChose_AlbumElement_NameAttribute);
            if (string.IsNullOrEmpty(choseAlbumName))
            {
                PhoebeGlobalTrace.WriteMsgLog("The chose album Name is empty when NetAlbum syn to chose album  in function NetALbumSynToChoseAlbum", true);
                return;
            }
            long albumID = PhoebeGlobalUtil.StringToLong(ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(sChoseGuid, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
            if (albumID == 0L)
            {
                PhoebeGlobalTrace.WriteMsgLog("The NetAlbum ID is 0 when NetAlbum syn to chose album in function NetALbumSynToChoseAlbum", true);
                return;
            }
            string defaultSyncPath = OptionsManager.Download_DefaultPath_Sync;
            string path = Path.Combine(defaultSyncPath, choseAlbumName);
            // The target folder is created if needed. If creation fails, the method returns
            // without logging.
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    return;
                }
            }
            // The reminder dialog appears only while the option is on, and ticking its checkbox
            // turns the option off for later syncs.
            if (OptionsManager.SynReminds_NetToChoseModify)
            {
                MsgBoxWindow window = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_IncreamtalSyncToChose_AreYouSure"), PhoebeGlobalUtil.GetStringByID("SID_IncreamtalSyncToChose_Attention"), PhoebeGlobalUtil.GetStringByID("SID_IncreamtalSyncToLocal_NeverMindAgain"), "", PhoebeGlobalUtil.GetStringByID("SID_Public_Sync"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel")) {
                    Owner = Application.Current.MainWindow
                };
                // This branch runs only when the option is true, so the checkbox starts unticked.
                window.Control_CheckBoxOne.IsChecked = new bool?(!OptionsManager.SynReminds_NetToChoseModify);
                window.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                bool? result = window.ShowMsgBox(true);
                // A null or false result cancels the sync before any file is deleted.
                if (!result.GetValueOrDefault() || !result.HasValue)
                {
                    return;
                }
                if (window.GetCheck1.GetValueOrDefault() && window.GetCheck1.HasValue)
                {
                    OptionsManager.SynReminds_NetToChoseModify = false;
                }
                else
                {
                    OptionsManager.SynReminds_NetToChoseModify = true;
                }
            }
            // Both lists are read before anything is changed, so the deletions below cannot change
            // which new photos are found.
            List<string> deleteChoseFileList = ChoseAlbumDataOperations.GetDeleteChoseFileList(sChoseGuid, albumID);
            List<long> netAlbumNewPhotos = NetAlbumDataOperations.GetNetAlbumNewPhotos(albumID);
            foreach (string filePath in deleteChoseFileList)
            {
                // The file's data node is removed before the file itself goes to the recycle bin.
                ChoseAlbumDataOperations.DelChoseFileNode(sChoseGuid, filePath);
                PhoebeGlobalUtil.SendToRecycleBin(filePath);
            }
            List<string> photoURLs = new List<string>();
            foreach (long photoID in netAlbumNewPhotos)
            {
                // An empty OF attribute is still added, so photoURLs stays index-aligned with
                // netAlbumNewPhotos when both are passed to the download helper.
                photoURLs.Add(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OFURLAttribute));
            }
            if (netAlbumNewPhotos.Count > 0)
            {
                NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(photoURLs, OperationType.Download_Syn_ToChoseAlbum, albumID, netAlbumNewPhotos, path, sChoseGuid.ToString());
            }
            else
            {
                // With nothing to download, the sync check and the sync states of both albums are
                // updated here.
                SynCommonUtil.UpdateSynCheck(sChoseGuid, AlbumType.ChoseAlbum);
                ChoseAlbumDataOperations.MaintainChoseAlbumSynState(sChoseGuid);
                NetAlbumDataOperations.MaintainNetAlbumSynState(albumID);
            }
            // The sync usage message is posted whether or not a download was started.
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.Syn);
        }

        /// <summary>
        /// Binds the album to a new local folder and downloads the whole album into it. Any
        /// existing registration for the same path is removed first, so the new entry carries this
        /// album's ID. The method stops if the directory cannot be created or the returned folder
        /// id is not a non-empty guid.
        /// </summary>
        public void NetAlbumSynToLocalFolderNoBinding(string sFolderPath, long albumID)
        {
            if (!Directory.Exists(sFolderPath))
            {
                try
                {
                    Directory.CreateDirectory(sFolderPath);
                }
                catch (Exception)
                {
                    return;
                }
            }
            string folderGuidByFullPath = LocalFolderDataOperations.GetFolderGuidByFullPath(sFolderPath);
            if (!string.IsNullOrEmpty(folderGuidByFullPath))
            {
                LocalFolderDataOperations.RemoveLocalFolder(folderGuidByFullPath);
            }
            // AddLocalFolder is given the album ID, so the folder entry records which album it is
            // bound to.
            folderGuidByFullPath = LocalFolderDataOperations.AddLocalFolder(sFolderPath, string.Empty, true, albumID, SyncStatesEnum.NotSync);
            Guid folderID = Guid.Empty;
            try
            {
                // The Guid constructor throws on text that is not in guid format, and the catch
                // turns that into a silent return before any binding is written.
                folderID = new Guid(folderGuidByFullPath);
            }
            catch (Exception)
            {
                return;
            }
            if (folderID == Guid.Empty)
            {
                return;
            }
            // The album node stores the folder guid, and the album's sync state is reset to
            // NotSync before the job is registered and the download begins.
            NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute, folderGuidByFullPath);
            NetAlbumDataOperations.ModifyAlbumSynState(albumID, SyncStatesEnum.NotSync);
            // Registers the album as syncing, which IsSyning and the right-click sync methods
            // check.
            AlbumsSynHelper.Add(new AlbumSynInfo(albumID, folderID));
            NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(albumID, sFolderPath, OperationType.NetAlbumSynToLocal, folderGuidByFullPath);
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.Syn);
        }

        /// <summary>
        /// Runs an incremental sync into an already bound folder. The album is registered as
        /// syncing first, local files that no longer belong are deleted, and the album's new photos
        /// are downloaded. new Guid throws if folderGuid is not a guid, and this happens before any
        /// file is touched.
        /// </summary>
        public void ProcessSynToLocalFolderBinding(long albumId, string folderGuid, string bindFolderPath)
        {
            AlbumsSynHelper.Add(new AlbumSynInfo(albumId, new Guid(folderGuid)));
            List<string> delLocalFileList = LocalFolderDataOperations.GetDelLocalFileList(folderGuid, albumId);
            List<long> netAlbumNewPhotos = NetAlbumDataOperations.GetNetAlbumNewPhotos(albumId);
            foreach (string filePath in delLocalFileList)
            {
                // Each file's node is removed from the folder data, and then the file goes to the
                // recycle bin.
                LocalFolderDataOperations.DelFileFromLocal(folderGuid, filePath);
                PhoebeGlobalUtil.SendToRecycleBin(filePath);
            }
            List<string> photoURLs = new List<string>();
            if (netAlbumNewPhotos.Count > 0)
            {
                foreach (long photoID in netAlbumNewPhotos)
                {
                    photoURLs.Add(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OFURLAttribute));
                }
                NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(photoURLs, OperationType.NetAlbumSynToLocal, albumId, netAlbumNewPhotos, bindFolderPath, folderGuid);
                // When a download is queued, the method returns here and the sync registration
                // stays in place.
                return;
            }
            // With nothing new to download, the sync check and both sync states are updated
            // through BeginSynMaintain, and the sync entry is removed at once.
            CommunicationUtil.BeginSynMaintain(delegate {
                SynCommonUtil.UpdateSynCheck(folderGuid, AlbumType.Local);
                LocalFolderDataOperations.MaintainLocalFolderSynState(folderGuid);
                NetAlbumDataOperations.MaintainNetAlbumSynState(albumId);
            });
            AlbumsSynHelper.Remove(albumId);
        }

        /// <summary>
        /// Requests the user's storage space and then rebuilds the album index, both through
        /// NetAlbumNormalHelper.
        /// </summary>
        public void Refresh()
        {
            NetAlbumNormalHelper.UniqueInstance.GetUserSpace();
            NetAlbumNormalHelper.UniqueInstance.CreateAlbumIndex();
        }

        /// <summary>
        /// Right-click action that sends the selected photos of the current network album to its
        /// bound chose album. The album ID comes from the global g_NetAlbumID, and -1 is only
        /// logged. Only photos that resolve to OF URLs are downloaded, into a folder named after
        /// the chose album under s_defaultDownload_DefaultPath_Sync.
        /// </summary>
        public static void RightSelectedPhotoSynToChoseAlbum()
        {
            long netAlbumID = PhoebeGlobalValue.g_NetAlbumID;
            if (netAlbumID == -1L)
            {
                PhoebeGlobalTrace.WriteMsgLog("the user do rightdownload operation when  don't selected a album,the albumID is empty!", true);
            }
            else
            {
                ArrayList selectedItemData = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
                List<long> photoIDs = new List<long>();
                foreach (RightShowPhoto photo in selectedItemData)
                {
                    photoIDs.Add(photo.PhotoProperty.PhotoIDProperty);
                }
                List<string> photoURLs = null;
                // Fills photoURLs with the OF URLs for the given IDs. The count test below decides
                // whether anything is sent.
                NetAlbumDataOperations.GetOFURLListByPhotoIDList(netAlbumID, photoIDs, out photoURLs);
                if (photoURLs.Count > 0)
                {
                    string localFolderName = "";
                    string choseGuid = "";
                    // Only the chose guid is used here; the local folder output is discarded.
                    NetAlbumDataOperations.NetAlbumSynToWhichAlbum(netAlbumID, out localFolderName, out choseGuid);
                    if (string.IsNullOrEmpty(choseGuid))
                    {
                        PhoebeGlobalTrace.WriteMsgLog("The chose album guid is empty when NetAlbum syn to chose album by right operation in function RightSelectedPhotoSynToChoseAlbum", true);
                        return;
                    }
                    string choseAlbumName = ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(choseGuid, XmlConstStringDefine.sChose_AlbumElement_NameAttribute);
                    if (string.IsNullOrEmpty(choseAlbumName))
                    {
                        PhoebeGlobalTrace.WriteMsgLog("The chose album Name is empty when NetAlbum syn to chose album by right operation in function RightSelectedPhotoSynToChoseAlbum", true);
                        return;
                    }
                    string sFolderPath = "";
                    try
                    {
                        // Path.Combine throws on a null part or invalid path characters; the catch
                        // logs that and ends the method.
                        sFolderPath = Path.Combine(OptionsManager.s_defaultDownload_DefaultPath_Sync, choseAlbumName);
                    }
                    catch (Exception)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("The chose album default path is empty when NetAlbum syn to chose album by right operation in function RightSelectedPhotoSynToChoseAlbum", true);
                        return;
                    }
                    NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(photoURLs, OperationType.Download_Syn_ToChoseAlbum, netAlbumID, photoIDs, sFolderPath, choseGuid);
                }
                photoIDs.Clear();
                photoURLs.Clear();
            }
        }

        /// <summary>
        /// Right-click action that downloads the selected photos into the album's bound local
        /// folder. If a sync is running and a transfer monitor is visible, the user is warned and
        /// nothing happens. If a sync is recorded but no monitor is visible, that entry is removed
        /// so a new one can be registered.
        /// </summary>
        public static void RightSelectedPhotoSynToLocalFolder()
        {
            long netAlbumID = PhoebeGlobalValue.g_NetAlbumID;
            if (netAlbumID == -1L)
            {
                PhoebeGlobalTrace.WriteMsgLog("the user do rightdownload operation when  don't selected a album,the albumID is empty!", true);
            }
            else
            {
                if (AlbumsSynHelper.IsSyning(netAlbumID))
                {
                    if ((TranJobsMonitor.UniqueInstanceUp.Visibility == Visibility.Visible) || (TranJobsMonitor.UniqueInstanceDown.Visibility == Visibility.Visible))
                    {
                        MsgBoxWindow window = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_SynTraning"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "") {
                            Owner = Application.Current.MainWindow
                        };
                        window.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                        window.ShowMsgBox(true);
                        return;
                    }
                    AlbumsSynHelper.Remove(netAlbumID);
                }
                ArrayList selectedItemData = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
                List<long> photoIDs = new List<long>();
                foreach (RightShowPhoto photo in selectedItemData)
                {
                    photoIDs.Add(photo.PhotoProperty.PhotoIDProperty);
                }
                List<string> photoURLs = null;
                NetAlbumDataOperations.GetOFURLListByPhotoIDList(netAlbumID, photoIDs, out photoURLs);
                if (photoURLs.Count > 0)
                {
                    string folderGuid = "";
                    string choseGuid = "";
                    NetAlbumDataOperations.NetAlbumSynToWhichAlbum(netAlbumID, out folderGuid, out choseGuid);
                    // Without a bound folder guid the method logs and stops; a bound guid whose
                    // folder path is empty stops without logging.
                    if (string.IsNullOrEmpty(folderGuid))
                    {
                        PhoebeGlobalTrace.WriteMsgLog("The local folder guid is empty when NetAlbum syn to local folder by right operation in function RightSelectedPhotoSynToLocalFolder", true);
                        return;
                    }
                    string folderPath = LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                    if (string.IsNullOrEmpty(folderPath))
                    {
                        return;
                    }
                    // Registers the album as syncing before the download is queued. This is the
                    // same registration that the IsSyning check at the top of this method looks
                    // for.
                    AlbumsSynHelper.Add(new AlbumSynInfo(netAlbumID, new Guid(folderGuid)));
                    NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(photoURLs, OperationType.NetAlbumSynToLocal, netAlbumID, photoIDs, folderPath, folderGuid.ToString());
                    Analysis.UniqueInstance.PostUserMessage(PostMessageType.Syn);
                }
                photoIDs.Clear();
                photoURLs.Clear();
            }
        }

        /// <summary>
        /// Selects the given album in the network-album list box on the UI thread, shows its
        /// description, and marks the photo list as showing that network album. Nothing happens
        /// when no Application is running.
        /// </summary>
        public static void SelectedAlbumItem(long albumID)
        {
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate {
                    GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItem = FileManager.UniqueInstance.NetAlbumDataSource.FindNetAlbumDataInfo(albumID);
                    GlobalManager.g_MainWindow.ShowAlbumDescription(NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_DescAttribute));
                    FManagerDatas.s_lstPhotosShow.AlbumType = AlbumType.NetAlbum;
                    FManagerDatas.s_lstPhotosShow.ID = albumID.ToString();
                });
            }
        }

        /// <summary>
        /// Opens an album item in the right-hand view. It first compares the album's photo count
        /// from the XML with the count held by the list item. On a mismatch it stops loading,
        /// clears the list, marks the load as failed and logs both counts. On a match it starts a
        /// new load that fills the list and then maintains the sync state when that state is 0 or
        /// 1.
        /// </summary>
        public void ShowNetAlbumOnRight(object item)
        {
            // Items that are not NetAlbumDataInfo are ignored and leave the load state unchanged.
            if (item is NetAlbumDataInfo)
            {
                FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.DOWNLOADING);
                // The field is set directly, so PhoebeGlobalValue.g_NetAlbumID is not updated by
                // this call.
                this.m_lSelectedAlbumID = (item as NetAlbumDataInfo).NetAlbumIDProperty;
                long albumPhotoCount = NetAlbumDataOperations.GetAlbumPhotoCount(this.m_lSelectedAlbumID);
                if (albumPhotoCount != (item as NetAlbumDataInfo).PhotosCountProperty)
                {
                    // The SF error counter is reset before loading stops, so the next load counts
                    // its download errors from zero.
                    NetAlbumBackgroundDownloadHelper.DownloadSFErrorCount = 0;
                    GlobalManager.StopLoad();
                    FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));
                    FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.LoadFailed);
                    this.ShowNetAlbumNameAndDescription(this.m_lSelectedAlbumID);
                    PhoebeGlobalTrace.WriteMsgLog("ID " + this.m_lSelectedAlbumID.ToString() + " XML Count " + albumPhotoCount.ToString() + " item count " + (item as NetAlbumDataInfo).PhotosCountProperty.ToString(), true);
                }
                else
                {
                    // The delegate reads m_lSelectedAlbumID when it runs, so it loads whichever
                    // album is selected at that moment.
                    GlobalManager.BeginNewLoad(delegate {
                        this.ShowNetAlbumOnRight(this.m_lSelectedAlbumID);
                        int albumSynState = NetAlbumDataOperations.GetAlbumSynState(this.m_lSelectedAlbumID);
                        if ((1 == albumSynState) || (0 == albumSynState))
                        {
                            NetAlbumDataOperations.MaintainNetAlbumSynState(this.m_lSelectedAlbumID);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds the right-hand list for an album. GetPhotoLocalPath returns the local paths
        /// with parallel lists of photo IDs and sync states, plus a list of photo IDs whose files
        /// are missing. Photos with a path are added on the UI thread. Missing ones start a
        /// background download, and otherwise the load is marked complete.
        /// </summary>
        public void ShowNetAlbumOnRight(long albumID)
        {
            ArrayList lstWrongPhotoIDs;
            ArrayList lstPhotosExistLocalID;
            ArrayList syns;
            NetAlbumBackgroundDownloadHelper.DownloadSFErrorCount = 0;
            FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.DOWNLOADING);
            ArrayList photoLocalPath = NetAlbumDataOperations.GetPhotoLocalPath(albumID, out lstWrongPhotoIDs, out lstPhotosExistLocalID, out syns);
            // A null path list marks the load as failed and leaves the import and scan threads
            // running.
            if (photoLocalPath == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("photolocalPath is null", true);
                FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.LoadFailed);
            }
            else
            {
                // Import and scan threads are suspended while the list is cleared and refilled,
                // and are resumed after the download-or-complete step.
                GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Suspend);
                FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));
                // The add loop is skipped when the list is empty or its first entry is empty.
                if ((photoLocalPath.Count > 0) && !string.IsNullOrEmpty(photoLocalPath[0].ToString()))
                {
                    bool isAddAny = false;
                    RightShowPhoto rightShowPhoto = null;
                    for (int i = 0; i < photoLocalPath.Count; i++)
                    {
                        if (string.IsNullOrEmpty(syns[i].ToString()))
                        {
                            // A missing sync state is stored back as 2 before parsing; int.Parse
                            // throws on any other non-numeric value.
                            syns[i] = 2.ToString();
                        }
                        int syn = int.Parse(syns[i].ToString());
                        if (!string.IsNullOrEmpty(photoLocalPath[i].ToString()) && (Application.Current != null))
                        {
                            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate {
                                // The list is cleared once more just before the first photo is
                                // added, inside the same dispatcher call that adds it.
                                if (!isAddAny)
                                {
                                    isAddAny = true;
                                    FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));
                                }
                                rightShowPhoto = new RightShowPhoto(photoLocalPath[i].ToString(), syn, AlbumType.NetAlbum, (long) lstPhotosExistLocalID[i]);
                                FManagerDatas.s_lstPhotosShow.AddPhoto(rightShowPhoto);
                            });
                        }
                    }
                }
                if (lstWrongPhotoIDs.Count > 0)
                {
                    // Pending multi-thumbnail downloads are cancelled before the missing photos of
                    // this album are requested.
                    ThreadsManager.ThreadsManager.CancleAllTasks(TransType.TRANS_MULTIPLE_THUMBNAIL_DOWNLOAD);
                    NetAlbumBackgroundDownloadHelper.DownloadNotExist(albumID, lstWrongPhotoIDs);
                }
                else
                {
                    // The load is marked complete only when no photo needs downloading.
                    FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.CompletedLoadNetAlbum);
                    GlobalManager.g_MainWindow.ProcessFileInfoBorderMargin();
                }
                GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Resume);
                this.ShowNetAlbumNameAndDescription(albumID);
            }
        }

        /// <summary>
        /// Reads the album's name and description on the calling thread, then applies them with the
        /// album ID to the right-hand header and the photo list on the UI thread at Send priority.
        /// </summary>
        private void ShowNetAlbumNameAndDescription(long albumID)
        {
            string albumName = NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);
            string desc = NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_DescAttribute);
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, delegate {
                    CommonUtil.SetRightNameAndImage(AlbumType.NetAlbum, albumName);
                    GlobalManager.g_MainWindow.ShowAlbumDescription(desc);
                    MyAlbumsAssistant.UniqueInstance.SetIDInPhotoShow(albumID.ToString(), AlbumType.NetAlbum);
                });
            }
        }

        /// <summary>
        /// Entry point for syncing into an already bound folder. It stops if a visible transfer is
        /// running for the album, if the folder is locked, or if the user declines the reminder
        /// dialog. The folder's stored album ID is used unless it is 0 or differs from SynAlbumID,
        /// in which case SynAlbumID is used.
        /// </summary>
        public void SynToLocalFolderBinding(string folderGuid, string bindFolderPath, long SynAlbumID)
        {
            if (this.IsSyning(SynAlbumID))
            {
                return;
            }
            if (this.IsSynLocalFolderLocked(folderGuid))
            {
                return;
            }
            if (this.ShowSynToLocalFolderBindingDialog())
            {
                long albumID = PhoebeGlobalUtil.StringToLong(LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute));
                if ((albumID == 0L) || (albumID != SynAlbumID))
                {
                    albumID = SynAlbumID;
                }
                this.ProcessSynToLocalFolderBinding(albumID, folderGuid, bindFolderPath);
            }
        }

        /// <summary>
        /// Flow for an album with no bound folder: pick a base folder, get a usable album name,
        /// then work out a free folder path. An empty result at any of these steps ends the flow
        /// before anything is created.
        /// </summary>
        private void SynToLocalFolderNoBinding()
        {
            string folderPath = this.GetSynFolderPathFromDialog();
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }
            string albumName = this.GetAlbumName(this.m_lSelectedAlbumID);
            if (string.IsNullOrEmpty(albumName))
            {
                return;
            }
            folderPath = this.GetSynFolderPath(folderPath, albumName);
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }
            this.NetAlbumSynToLocalFolderNoBinding(folderPath, this.m_lSelectedAlbumID);
        }

        /// <summary>
        /// Asks the user to confirm an incremental sync to a local folder. It returns true without
        /// a dialog when the reminder option is off. When the dialog is shown, it returns false
        /// unless the result is true, and the checkbox state decides whether the reminder appears
        /// next time.
        /// </summary>
        public bool ShowSynToLocalFolderBindingDialog()
        {
            if (OptionsManager.SynReminds_NetToLocalModify)
            {
                MsgBoxWindow window = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_IncreamtalSyncToLocal_AreYouSure"), PhoebeGlobalUtil.GetStringByID("SID_IncreamtalSyncToLocal_Attention"), PhoebeGlobalUtil.GetStringByID("SID_IncreamtalSyncToLocal_NeverMindAgain"), "", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_SyncToLocal"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel")) {
                    Owner = Application.Current.MainWindow
                };
                window.Control_CheckBoxOne.IsChecked = new bool?(!OptionsManager.SynReminds_NetToLocalModify);
                window.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                bool? result = window.ShowMsgBox(true);
                if ((!result.GetValueOrDefault() || !result.HasValue) || !result.Value)
                {
                    return false;
                }
                if (window.GetCheck1.GetValueOrDefault() && window.GetCheck1.HasValue)
                {
                    OptionsManager.SynReminds_NetToLocalModify = false;
                }
                else
                {
                    OptionsManager.SynReminds_NetToLocalModify = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Chooses a default target album name from what the right-hand list shows: the selected
        /// local folder's name, the selected chose album's name, or the localized new-album string
        /// for any other view. It then passes that name, the photos and the basket flag to the
        /// upload helper.
        /// </summary>
        public void UploadPhotoFromBasket(ArrayList photoList, bool isFromBasket)
        {
            string albumName = "";
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
            {
                albumName = GlobalManager.g_LocalFolderManage.GetSelectedFolderName();
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.ChoseAlbum)
            {
                albumName = GlobalManager.g_ChoseAlbumManage.GetSelectedChoseAlbumName();
            }
            else
            {
                albumName = PhoebeGlobalUtil.GetStringByID("SID_UploadDialog_NewAlbum");
            }
            NetAlbumUploadHelper.UniqueInstance.UploadBasketToAlbum(albumName, photoList, isFromBasket);
        }
    }
}
