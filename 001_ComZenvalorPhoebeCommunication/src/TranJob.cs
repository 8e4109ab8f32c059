/*
 * Holds the display state of one upload or download row in the transfer monitor and raises
 * PropertyChanged so bound views refresh. Setting Progress is the only place where the status text
 * and its colour are recomputed. That step uses the direction flag set at construction plus the
 * retry and global-error flags; changing those flags alone leaves the status unchanged. The status
 * brushes are looked up once from application resources by the static constructor. DownloadTranJob
 * adds a URL, target folder, tag and operation type, and records foreground jobs in a recover-data
 * store; UploadTranJob wraps an UploadTranDataInfo and copies its IDs into the base.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.ComponentModel;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class TranJob : System.ComponentModel.INotifyPropertyChanged
    {
        string m_sStatusString;
        ImageSource m_imageThumbnail;
        double m_lfProgress;
        private bool m_bIsSuccess = true;
        /// <summary>
        /// Used as the thumbnail until a caller supplies one; a siteoforigin pack URI resolves
        /// against the application's site of origin rather than its embedded resources.
        /// </summary>
        string sDefaultImage = "pack://siteoforigin:,,,/SysImage/default.png";

        /// <summary>
        /// True for a download row; it decides which set of status strings the Progress setter
        /// uses. Only constructors set it.
        /// </summary>
        private bool m_bIsDown = false;

        private Guid m_Guid;
        private int m_IsPrint = 0;//电子相册中照片是否为打印照片
        protected string m_filePath;//如果是打印照片，真实文件路径

        string m_sErrorToolTip;
        public string ErrorToolTipProperty
        {
            set
            {
                m_sErrorToolTip = value;
                NotifyPropertyChanged("ErrorToolTipProperty");
            }
            get
            {
                return m_sErrorToolTip;
            }
        }

        string m_sErrorFlagImage;
        public string ErrorFlagImageProperty
        {
            set
            {
                m_sErrorFlagImage = value;
                NotifyPropertyChanged("ErrorFlagImageProperty");
            }
            get
            {
                return m_sErrorFlagImage;
            }
        }

        #region color brush
        public static SolidColorBrush ColorBrush_Status_Wait = null;
        public static SolidColorBrush ColorBrush_Status_Traning = null;
        public static SolidColorBrush ColorBrush_Status_Succes = null;
        public static SolidColorBrush ColorBrush_Status_Fail = null;
        SolidColorBrush m_colorStatusString;

        /// <summary>
        /// Runs once, on first use of TranJob, so Application.Current and its resources must exist
        /// by then. A missing resource leaves the matching brush null, and the StatusStringColor
        /// setter ignores null, which keeps the previous colour.
        /// </summary>
        static TranJob()
        {
            ColorBrush_Status_Wait = Application.Current.Resources["ColorBrush_TranMonitor_Status_Wait"] as SolidColorBrush;
            ColorBrush_Status_Traning = Application.Current.Resources["ColorBrush_TranMonitor_Status_Traning"] as SolidColorBrush;
            ColorBrush_Status_Succes = Application.Current.Resources["ColorBrush_TranMonitor_Status_Succes"] as SolidColorBrush;
            ColorBrush_Status_Fail = Application.Current.Resources["ColorBrush_TranMonitor_Status_Fail"] as SolidColorBrush;
        
        }
        #endregion

        long m_lAlbumID;
        bool m_bIsRetry = false;
        bool m_bIsGlobalError = false;
        long m_lPhotoID; //photoID的作用是在某些情况下可以由photoID来决定是否启动下载任务

        #region constructor input args
        public TranJob()
        {
            
            // Setting the property rather than the field also fills StatusString and its colour
            // for the zero-progress case.
            this.Progress = 0;
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            src.UriSource = new Uri(sDefaultImage);
            src.EndInit();
            this.Thumbnail = src;
            this.m_bIsSuccess = true;
                
            // Falls back to black when the wait brush resource was not found.
            if (ColorBrush_Status_Wait != null)
            {
                m_colorStatusString = ColorBrush_Status_Wait;
            }
            else
            {
                m_colorStatusString = new SolidColorBrush(Colors.Black);
            }
                
        }

        //isDown:同步过程中,是否是下载阶段
        public TranJob(bool isDown, Guid taskGuid) : this()
        {
            // Runs after the parameterless constructor, so the default thumbnail and initial
            // colour are already set; ordinary jobs get print flag 0.
            m_Guid = taskGuid;
            m_bIsDown = isDown;
            m_IsPrint = 0;
        }

        /// <summary>
        /// Used by both subclasses: downloads pass 0 for the print flag, and uploads pass their
        /// upload operation type cast to int.
        /// </summary>
        public TranJob(bool isDown, Guid taskGuid, int isPrint, string filePath) : this(isDown, taskGuid)
        {
            m_IsPrint = isPrint;
            m_filePath = filePath;
        }

        public TranJob(bool isDown, ImageSource image, Guid taskGuid)
            : this(isDown, taskGuid)
        {
            // Replaces the default thumbnail that the chained constructors loaded with the given
            // image.
            Thumbnail = image;
            this.m_bIsSuccess = true;
            m_bIsDown = isDown;
            m_IsPrint = 0;
        }

        /// <summary>
        /// A value of 1 marks a print photo; TranJobsManager.IsAllPrintJob compares each
        /// uncompleted job against 1.
        /// </summary>
        public int IsPrintProperty
        {
            get { return m_IsPrint; }
            set { m_IsPrint = value; }
        }

        public string FilePathProperty
        {
            get { return m_filePath; }
            set { m_filePath = value; }
        }
        #endregion

        #region property
        public ImageSource Thumbnail
        {
            get { return m_imageThumbnail; }
            set
            {
                m_imageThumbnail = value;
                NotifyPropertyChanged("Thumbnail");
            }
        }

        public Guid GuidProperty
        {
            get
            {
                return m_Guid;
            }
        }

        public long AlbumID
        {
            get
            {
                return m_lAlbumID;
            }
            set
            {
                m_lAlbumID = value;
            }
        }

        public bool IsSuccessProperty
        {
            get
            {
                return m_bIsSuccess;
            }

            set
            {
                // Also raises CloseTranJobButtonVisibility, because that value is derived from
                // this flag.
                m_bIsSuccess = value;
                NotifyPropertyChanged("IsSuccessProperty");
                //使右键菜单--关闭--按钮可见性能刷新
                NotifyPropertyChanged("CloseTranJobButtonVisibility");
            }
        }
        public bool IsRetryProperty
        {
            get
            {
                return m_bIsRetry;
            }

            set
            {
                // Only the Progress setter reads this flag, so a change shows in the status text
                // the next time Progress is assigned.
                m_bIsRetry = value;
                NotifyPropertyChanged("IsRetryProperty");
            }
        }
        public bool IsGlobalErrorProperty
        {
            get
            {
                return m_bIsGlobalError;
            }

            set
            {
                // Takes priority over progress in the Progress setter: when true, the status
                // becomes the upload or download error string in the fail brush, but only once
                // Progress is set again.
                m_bIsGlobalError = value;
                NotifyPropertyChanged("IsGlobalErrorProperty");
            }
        }

        public long PhotoIDProperty
        {
            get { return m_lPhotoID; }
            set { m_lPhotoID = value; }
        }


        /// <summary>
        /// Example: a successful job at progress 0 shows the close button, the same job at 0.5
        /// hides it, and a failed job shows it at any progress.
        /// </summary>
        public Visibility CloseTranJobButtonVisibility
        {
            get
            {
                if (false == IsSuccessProperty)
                {
                    return Visibility.Visible;
                }
                else //任务成功且已开始传输，则关闭按钮要隐藏，否则可能出现传输没有完成就关闭按钮的BUG
                {
                    if (this.m_lfProgress > 0)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }
        }
        
        public string StatusString
        {
            get
            {
                return m_sStatusString;
            }
            set
            {
                m_sStatusString = value;
                NotifyPropertyChanged("StatusString");
            }
        }

        public SolidColorBrush StatusStringColor
        {
            set
            {
                // A null value keeps the current brush but still raises the change notification.
                if (value != null)
                {
                    m_colorStatusString = value;
                }
                NotifyPropertyChanged("StatusStringColor");
            }

            get
            {
                return m_colorStatusString;
            }
        }

        /// <summary>
        /// 任务进度
        /// </summary>
        public double Progress
        {
            get
            {
                return m_lfProgress;
            }

            set
            {
                // Status choice for each direction: a global error gives the error string in the
                // fail brush; exactly 0 gives the wait string; strictly between 0 and 100 gives
                // the in-progress string, or the retry string when IsRetryProperty is set; any
                // other value, such as 100, counts as finished and uses the success brush.
                // Example: an upload at 42 with no retry shows the uploading string in the
                // transfer brush.
                m_lfProgress = value;

                if(false == m_bIsDown)//上传
                {
                    if (m_bIsGlobalError)
                    {
                        StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError");
                        StatusStringColor = ColorBrush_Status_Fail;
                    }
                    else
                    {
                        if (m_lfProgress == 0)
                        {
                            StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadWait");
                            StatusStringColor = ColorBrush_Status_Wait;
                        }
                        else if (m_lfProgress > 0 && m_lfProgress < 100)
                        {
                            if (!m_bIsRetry)
                            {
                                StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_Uploading");
                                StatusStringColor = ColorBrush_Status_Traning;
                            }
                            else
                            {
                                StatusString = PhoebeGlobalUtil.GetStringByID("SID_PhotoError_ReTry");
                                StatusStringColor = ColorBrush_Status_Traning;

                            }
                        }
                        else
                        {
                            StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_Uploaded");
                            StatusStringColor = ColorBrush_Status_Succes; 
                        }
                    }
                }
                else
                {
                    if (m_bIsGlobalError)
                    {
                        StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_DownloadError");
                        StatusStringColor = ColorBrush_Status_Fail;
                    }
                    else
                    {
                        if (m_lfProgress == 0)
                        {
                            StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_DownloadWait");
                            StatusStringColor = ColorBrush_Status_Wait;
                        }
                        else if (m_lfProgress > 0 && m_lfProgress < 100)
                        {
                            if (!m_bIsRetry)
                            {
                                StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_Downloading");
                                StatusStringColor = ColorBrush_Status_Traning;
                            }
                            else
                            {
                                StatusString = PhoebeGlobalUtil.GetStringByID("SID_PhotoError_ReTry");
                                StatusStringColor = ColorBrush_Status_Traning;
                            }
                        }
                        else
                        {
                            StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_Downloaded");
                            StatusStringColor = ColorBrush_Status_Succes;
                        }
                    }
                }

                // These notifications follow the status update, so bound views read the new text
                // and colour along with the progress; CloseTranJobButtonVisibility also depends on
                // progress.
                NotifyPropertyChanged("Progress");
                //使右键菜单--关闭--按钮可见性能刷新
                NotifyPropertyChanged("CloseTranJobButtonVisibility");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged synchronously on the calling thread; with no subscribers it does
        /// nothing.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// A download row that carries the URL, target folder, tag, operation type and background flag
    /// given at construction.
    /// </summary>
    public class DownloadTranJob : TranJob
    {
        string m_sTargetPath;
        //下载的URL
        string m_sDownloadURL;
        string m_sTag;
        OperationType m_OperationType;
        /// <summary>
        /// The background flag must be stored before IsBackground is read below. Foreground jobs
        /// are also recorded in the file manager's recover-data store under the GUID string;
        /// background jobs get no record.
        /// </summary>
        public DownloadTranJob(bool isDown, Guid taskGuid, long albumID, string targetPath, string photoPath, string URL, string tag, OperationType operationType, long photoID, bool IsBackGround)
            : base(isDown, taskGuid, 0, photoPath)
        {
            AlbumID = albumID;
            m_sTargetPath = targetPath;
            m_sDownloadURL = URL;
            m_sTag = tag;
            m_OperationType = operationType;
            PhotoIDProperty = photoID;
            m_bIsBackground = IsBackGround;
            if (!IsBackground)
            {
                Com.Zenvalor.Phoebe.FManager.FileManager.UniqueInstance.m_RecoverTranJobDataManager.AddDownloadTranJobElement(taskGuid.ToString(), albumID, targetPath, photoPath, (int)operationType, URL, photoID, tag);
            }
        }

        public OperationType OperationTypeProperty
        {
            get
            {
                return m_OperationType;
            }
            set
            {
                m_OperationType = value;
            }
        }

        /// <summary>
        /// Only the constructor sets it; the property has no setter.
        /// </summary>
        bool m_bIsBackground;
        public bool IsBackground
        {
            get
            {
                return m_bIsBackground;
            }
        }
        public string URLProperty
        {
            get
            {
                return m_sDownloadURL;
            }
        }
        public string TargetFolderPathProperty
        {
            get
            {
                return m_sTargetPath;
            }
        }
        public string TagProperty
        {
            get
            {
                return m_sTag;
            }
        }
    }

    public class UploadTranJob : TranJob
    {
        /// <summary>
        /// 上传那些数据的封装
        /// </summary>
        public UploadTranDataInfo m_UploadTranDataInfo;

        /// <summary>
        /// Uploads always pass false as the download flag. The info's operation type, cast to int,
        /// becomes the print flag, and its file path becomes FilePathProperty.
        /// </summary>
        public UploadTranJob(UploadTranDataInfo info)
            : base(false, info.GuidProperty, (int)info.UploadOperationTypeProperty, info.FilePathProperty)
        {
            m_UploadTranDataInfo = info;
            AlbumID = info.AlbumIDProperty;
            PhotoIDProperty = info.PhotoIDProperty;
        }
    }
}
