/*
 * Holds one static callback slot per UI action, so code can trigger that action without holding
 * the object that handles it. Window code registers a handler through a Set… method or by
 * assigning the public field directly, and other code later invokes the field. Each setter
 * overwrites its slot by plain assignment rather than +=, so the last registration wins and
 * earlier handlers are dropped. Every slot starts as null, so a caller must check before invoking
 * or it gets a NullReferenceException. No locking guards the fields.
 */
using System.Windows;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Callback with no parameters and no result; the slots of this type below take it.
    /// </summary>
    public delegate void AccessPhoebeWithNotArgs();

    /// <summary>
    /// Every member is static, so one set of handlers is shared by all code in the process.
    /// </summary>
    public class CommunicationAccessPhoebe
    {
        public static GlobalDelegateWithPostArgs m_OpenFileWithAppDelegate;
        public static GlobalDelegateWithPostArgs m_ViewLocalPhotosDelegate;
        public static GlobalDelegateWithPostArgs m_ViewPhotosDelegate;
        public static GlobalDelegateWithPostArgs m_ShowAlbumDescriptionDelegate;

        /// <summary>
        /// These slots receive an album ID as a long; the same delegate type also serves
        /// m_DownloadErrorMFDelegate.
        /// </summary>
        public static NetAlbumDelegate m_SelectedNetAlbumItemDelegate;
        public static AccessPhoebeWithNotArgs m_ModifyDescErrorDelegate;
        public static SelectedFolderItemDelegate m_SelectedFolderItemDelegate;
        public static NetAlbumIndexDelegate m_NetAlbumIndexDelegate;
        public static GlobalDelegateWithPostArgs m_ClearPhotoShowDelegate;

        public static NetAlbumDelegate m_ShowNetAlbumOnRightDelegate;

        public static GlobalDelegateWithPostArgs m_SelectedCollectionNameDelegate;
        public static GlobalDelegateWithPostArgs m_RightDownLoadBigPhotoProcessDelegate;

        /// <summary>
        /// The logout callback returns a bool to its invoker; what true means is decided by the
        /// registered handler.
        /// </summary>
        public static AccountUserLogoutDelegate m_AccountUserLogoutDelegate;
        public static AccessPhoebeWithNotArgs m_BringWindowToTopDelegate;
        public static NetAlbumDelegate m_DownloadErrorMFDelegate;

        public static LoginObbeTiaButtonEnableDelegate m_LoginObbeTiaButtonEnableDelegate;
        public static AccessPhoebeWithNotArgs m_SetProxyDelegate;
        public static AccessPhoebeWithNotArgs m_InitLoginControlsDelegate;
        /// <summary>
        /// Reads the button's enabled state as a bool, while m_LoginObbeTiaButtonEnableDelegate
        /// writes it. If the stored delegate is multicast, invoking it yields only the last
        /// handler's result.
        /// </summary>
        public static GetLoginObbeTiaButtonEnableDelegate m_GetLoginObbeTiaButtonEnableDelegate;
        public static AccessPhoebeWithNotArgs m_ProcessPrintLoginCompletedDelegate;
        public static GlobalDelegateWithPostArgs m_SuccessLoginUpdateMainWindowDelegate;

        /// <summary>
        /// Typed as CommuAccessPhoebeNotReturnDelegate, so the handler receives a
        /// DelegateBasePostArgs; UploadPrintTaskDoneArgs is one such subclass in this namespace.
        /// </summary>
        public static CommuAccessPhoebeNotReturnDelegate m_UploadPrintTaskCompletedDelegate;
        /// <summary>
        /// Of these no-argument slots, m_ProcessShowImageFileInfoBorderMargin and
        /// m_NetAlbumListBoxFocus have no setter method, so they are filled by assigning the field
        /// directly.
        /// </summary>
        public static GlobalDelegateWithNoArgs m_AlbumItemSelectedDelegate;
        public static GlobalDelegateWithNoArgs m_ProcessRecoverTranJob;
        public static GlobalDelegateWithNoArgs m_ProcessShowImageFileInfoBorderMargin;
        public static GlobalDelegateWithNoArgs m_NetAlbumListBoxFocus;

        /// <summary>
        /// These two slots and m_SetScrollViewByCreateAlbumDelegate likewise have no Set… method
        /// and must be assigned directly.
        /// </summary>
        public static GlobalDelegateWithPostArgs m_ProcessShowBigDeletePhotoDelegate;
        public static GlobalDelegateWithPostArgs m_ProcessDownloadMFToSetWallPaperDelegate;

        public static GlobalDelegateWithNoArgs m_SetScrollViewByCreateAlbumDelegate;

        // 打开文件
        public static void SetMonitorOpenFileWithAppDelegate(GlobalDelegateWithPostArgs openFileWithAppDelegate)
        {
            // Replaces any earlier handler, and passing null empties the slot; every setter below
            // behaves the same way.
            m_OpenFileWithAppDelegate = openFileWithAppDelegate;
        }

        // 浏览本地图片
        public static void SetMonitorViewLocalPhotosDelegate(GlobalDelegateWithPostArgs viewLocalPhotosDelegate)
        {
            m_ViewLocalPhotosDelegate = viewLocalPhotosDelegate;
        }

        // 浏览在线相册
        public static void SetMonitorViewPhotosDelegate(GlobalDelegateWithPostArgs viewPhotosDelegate)
        {
            m_ViewPhotosDelegate = viewPhotosDelegate;
        }

        // 显示相册的描述
        public static void SetShowAlbumDescriptionDelegate(GlobalDelegateWithPostArgs showAlbumDescriptionDelegate)
        {
            m_ShowAlbumDescriptionDelegate = showAlbumDescriptionDelegate;
        }

        public static void SetSelectedNetAlbumItemDelegate(NetAlbumDelegate selectedNetAlbumItemDelegate)
        {
            m_SelectedNetAlbumItemDelegate = selectedNetAlbumItemDelegate;
        }

        public static void SetModifyDescErrorDelegate(AccessPhoebeWithNotArgs modifyDescErrorDelegate)
        {
            m_ModifyDescErrorDelegate = modifyDescErrorDelegate;
        }

        public static void SetSelectedFolderItemDelegate(SelectedFolderItemDelegate selectedFolderItemDelegate)
        {
            m_SelectedFolderItemDelegate = selectedFolderItemDelegate;
        }

        public static void SetNetAlbumIndexDelegate(NetAlbumIndexDelegate netAlbumIndexDelegate)
        {
            m_NetAlbumIndexDelegate = netAlbumIndexDelegate;
        }

        public static void SetClearPhotoShowDelegate(GlobalDelegateWithPostArgs clearPhotoShowDelegate)
        {
            m_ClearPhotoShowDelegate = clearPhotoShowDelegate;
        }

        public static void SetShowNetAlbumOnRightDelegate(NetAlbumDelegate showNetAlbumOnRightDelegate)
        {
            m_ShowNetAlbumOnRightDelegate = showNetAlbumOnRightDelegate;
        }

        /// <summary>
        /// Fills m_SelectedCollectionNameDelegate even though the method name drops the Delegate
        /// suffix; SetRightDownLoadBigPhotoProcess and SetBringWindowToTop follow the same pattern.
        /// </summary>
        public static void SetSelectedCollectionName(GlobalDelegateWithPostArgs selectedCollectionNameDelegate)
        {
            m_SelectedCollectionNameDelegate = selectedCollectionNameDelegate;
        }

        public static void SetRightDownLoadBigPhotoProcess(GlobalDelegateWithPostArgs rightDownLoadBigPhotoProcessDelegate)
        {
            m_RightDownLoadBigPhotoProcessDelegate = rightDownLoadBigPhotoProcessDelegate;
        }

        public static void SetDownloadErrorMFDelegate(NetAlbumDelegate downloadErrorMFDelegate)
        {
            m_DownloadErrorMFDelegate = downloadErrorMFDelegate;
        }

        public static void SetAccountUserLogoutDelegate(AccountUserLogoutDelegate accountUserLogoutDelegate)
        {
            m_AccountUserLogoutDelegate = accountUserLogoutDelegate;
        }

        public static void SetBringWindowToTop(AccessPhoebeWithNotArgs bringWindowToTopDelegate)
        {
            m_BringWindowToTopDelegate = bringWindowToTopDelegate;
        }

        public static void SetLoginObbeTiaButtonEnableDelegate(LoginObbeTiaButtonEnableDelegate loginObbeTiaButtonEnableDelegate)
        {
            m_LoginObbeTiaButtonEnableDelegate = loginObbeTiaButtonEnableDelegate;
        }

        /// <summary>
        /// Only stores the handler in m_SetProxyDelegate; it does not run it.
        /// </summary>
        public static void SetProxyDelegate(AccessPhoebeWithNotArgs setProxyDelegate)
        {
            m_SetProxyDelegate = setProxyDelegate;
        }

        public static void SetInitLoginControlsDelegate(AccessPhoebeWithNotArgs setInitLoginControlDelegate)
        {
            m_InitLoginControlsDelegate = setInitLoginControlDelegate;
        }

        public static void SetGetLoginObbeTiaButtonEnableDelegate(GetLoginObbeTiaButtonEnableDelegate getLoginObbeTiaButtonEnableDelegate)
        {
            m_GetLoginObbeTiaButtonEnableDelegate = getLoginObbeTiaButtonEnableDelegate;
        }

        public static void SetProcessPrintLoginCompletedDelegate(AccessPhoebeWithNotArgs printLoginCompletedDelegate)
        {
            m_ProcessPrintLoginCompletedDelegate = printLoginCompletedDelegate;
        }

        public static void SetSuccessLoginUpdateMainWindowDelegate(GlobalDelegateWithPostArgs successLoginUpdateMainWindowDelegate)
        {
            m_SuccessLoginUpdateMainWindowDelegate = successLoginUpdateMainWindowDelegate;
        }

        public static void SetUploadPrintTaskCompletedDelegate(CommuAccessPhoebeNotReturnDelegate commuAccessPhoebeNotReturnDelegate)
        {
            m_UploadPrintTaskCompletedDelegate = commuAccessPhoebeNotReturnDelegate;
        }

        public static void SetAlbumItemSelectedDelegate(GlobalDelegateWithNoArgs albumItemSelectedDelegate)
        {
            m_AlbumItemSelectedDelegate = albumItemSelectedDelegate;
        }

        /// <summary>
        /// The field name lacks the Delegate suffix, but this setter fills it like the others.
        /// </summary>
        public static void SetProcessRecoverTranJobDelegate(GlobalDelegateWithNoArgs processRecoverTranJob)
        {
            m_ProcessRecoverTranJob = processRecoverTranJob;
        }
    }
}
