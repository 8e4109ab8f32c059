/*
 * Dialog for choosing the print size of photos. When the window loads, right-click mode fills the
 * size control with the size the caller passed in. Other modes first work out a recommended size
 * from the aspect ratios of every photo in the basket. OK reads the checked radio button; in drag
 * mode it hands that size to the AddPhotobyDrag callback, then starts the hide animation. Cancel
 * only sets IsOKButtonProperty to false and hides, so the caller can tell the two outcomes apart.
 */
using System.Windows;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// ChooseSizeAndPaperWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseSizeAndPaperWindow : AnimationWindow
    {
        /// <summary>
        /// Callback type for passing the chosen size back to the owner after a drag.
        /// </summary>
        public delegate void AddPhotobyDragdelegate(PhotoSize photosize);

        /// <summary>
        /// Must be assigned before OK is pressed in drag mode, because the OK handler calls it
        /// without a null check.
        /// </summary>
        public AddPhotobyDragdelegate AddPhotobyDrag;
        PaperType m_papertype;
        /// <summary>
        /// In modes other than right-click, Loaded replaces this with the recommended size before
        /// the control is initialised.
        /// </summary>
        PhotoSize m_photosize;                    //将要打印的尺寸
        ShowSizeWindowType m_showType;

        public ChooseSizeAndPaperWindow(ShowSizeWindowType showtype, PaperType papertype, PhotoSize photosize)
        {
            InitializeComponent();            
            m_papertype = papertype;
            m_photosize = photosize;
            m_showType = showtype;
        }

        private void HideCanelChooseSizeAndPaperButton_Click(object sender, RoutedEventArgs e)
        {
            // Records that the dialog was dismissed without confirming, for the caller to read
            // once the window is hidden.
            IsOKButtonProperty = false;
            CloseLoginDialogAnimation();
        }

        private void HideOKChooseSizeAndPaperButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            // The size is read from the radio buttons here, not from m_photosize, so it reflects
            // the user's final choice.
            PhotoSize photosize = GetSize();           
            
            if (ShowSizeWindowType.DragWindowType == m_showType)
            {
               // Only drag mode reports the size back; other modes rely on IsOKButtonProperty
               // alone.
               AddPhotobyDrag(photosize);
            }

            CloseLoginDialogAnimation();  
        }
     
        private void CloseLoginDialogAnimation()
        {
            HideWindowAnimation();
        }

        /// <summary>
        /// Radio buttons are tested in a fixed order and the first checked one wins. If none is
        /// checked, the result is the eight-inch default set below.
        /// </summary>
        private PhotoSize GetSize()
        {
            PhotoSize photosize = PhotoSize.Type_EightInch;
            if (ChooseSizeUserControl_CWin.SixInchRadio.IsChecked == true)
            {
                photosize = PhotoSize.Type_SixInch;
            }
            else if (ChooseSizeUserControl_CWin.FullSixInchRadio.IsChecked == true)
            {
                photosize = PhotoSize.Type_FullSixInch;
            }
            else if (ChooseSizeUserControl_CWin.SevenInchRadio.IsChecked == true)
            {
                photosize = PhotoSize.Type_SevenInch;
            }
            else if (ChooseSizeUserControl_CWin.EightInchRadio.IsChecked == true)
            {
                photosize = PhotoSize.Type_EightInch;
            }
            else if (ChooseSizeUserControl_CWin.TenInchRadio.IsChecked == true)
            {
                photosize = PhotoSize.Type_TenInch;
            }
            return photosize;
        }

        /// <summary>
        /// 获取推荐选择的尺寸
        /// 1:均比较靠近6寸，则推荐6寸
        /// 2:有任意一张靠近8寸、其余靠近6寸，则弹出提示选择尺寸框
        /// 3:有任意一张靠近8寸，其余均未落在两个尺寸的推荐top最小与最大值之内，则推荐8寸
        /// 4:均靠近8寸时，则推荐8寸
        /// 
        /// 两个框框的比值考虑与6和8，与解意：一、照片的比值就是6或者8，算法比较好处理；一、考虑以后放大到其他尺寸算法的统一性
        /// </summary>
        /// <returns></returns>
        private PhotoSize GetRecommendSize()
        {
            // Photos are sorted into six-inch and eight-inch groups. Each photo is tested as long
            // side over short side, so landscape and portrait shots use the same ranges.
            int m_kSixCount = 0, m_kEightCount = 0;
            PhotoRulyRatio kSixratio = new PhotoRulyRatio(PhotoSize.Type_SixInch);
            PhotoRulyRatio kEightratio = new PhotoRulyRatio(PhotoSize.Type_EightInch);

            foreach (BasketPhoto basketPhoto in FManagerDatas.s_PhotosBasketDataSource.PhotosData)
            {
                // A ratio above 1 counts as landscape. A square photo (ratio 1) goes to the else
                // branch, which gives the same value of 1.
                if (basketPhoto.PhotoProperty.m_iOriWidth / basketPhoto.PhotoProperty.m_iOriHeight > 1)    //横图
                {
                    // Both bounds are exclusive. The six-inch range is tested first, so a photo
                    // whose ratio fits both ranges is counted as six-inch only. A photo that fits
                    // neither range is not counted at all.
                    if (basketPhoto.PhotoProperty.m_iOriWidth / basketPhoto.PhotoProperty.m_iOriHeight > kSixratio.MinRatio && basketPhoto.PhotoProperty.m_iOriWidth / basketPhoto.PhotoProperty.m_iOriHeight < kSixratio.MaxRatio)    //满足6寸的条件
                    {
                        m_kSixCount++;
                    }
                    else if (basketPhoto.PhotoProperty.m_iOriWidth / basketPhoto.PhotoProperty.m_iOriHeight > kEightratio.MinRatio && basketPhoto.PhotoProperty.m_iOriWidth / basketPhoto.PhotoProperty.m_iOriHeight < kEightratio.MaxRatio)    //满足8寸的条件
                    {
                        m_kEightCount++;
                    }
                }
                else
                {
                    if (basketPhoto.PhotoProperty.m_iOriHeight / basketPhoto.PhotoProperty.m_iOriWidth > kSixratio.MinRatio && basketPhoto.PhotoProperty.m_iOriHeight / basketPhoto.PhotoProperty.m_iOriWidth < kSixratio.MaxRatio)    //满足6寸的条件
                    {
                        m_kSixCount++;
                    }
                    else if (basketPhoto.PhotoProperty.m_iOriHeight / basketPhoto.PhotoProperty.m_iOriWidth > kEightratio.MinRatio && basketPhoto.PhotoProperty.m_iOriHeight / basketPhoto.PhotoProperty.m_iOriWidth < kEightratio.MaxRatio)    //满足8寸的条件
                    {
                        m_kEightCount++;
                    }
                }
            }

            // Example: three photos, two in the six-inch range and one in the eight-inch range,
            // give Type_None, which leaves the choice to the user.
            if (m_kSixCount > 0 && m_kEightCount > 0)
            {
                return PhotoSize.Type_None;
            }
            else if (m_kSixCount >= 0 && m_kEightCount == 0)
            {
                return PhotoSize.Type_SixInch;
            }
            else if (m_kSixCount == 0 && m_kEightCount > 0)
            {
                return PhotoSize.Type_EightInch;
            }

            return PhotoSize.Type_SixInch;
        }

        /// <summary>
        /// Right-click mode keeps the size supplied by the caller. Every other mode replaces it
        /// with the recommendation first. The OK button is passed into the size control as well.
        /// </summary>
        private void ChooseSizeAndPaperWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (ShowSizeWindowType.RightclickWindowType == m_showType)
            {
                ChooseSizeUserControl_CWin.InitUserControl(m_showType, m_papertype, m_photosize, OkButton);
            }
            else
            {
                m_photosize = GetRecommendSize();
                ChooseSizeUserControl_CWin.InitUserControl(m_showType, m_papertype, m_photosize, OkButton);
            }
        }
    }
}
