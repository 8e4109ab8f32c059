/*
 * A basket toggle with a photo-count bubble. PhotoCount is a string that defaults to "0". Any
 * value other than "0" shows the bubble, and "0" hides it while the basket is collapsed. Expanding
 * copies the basket list's item count into PhotoCount. Both change callbacks act on the main
 * window's PART_PhotosBasketButton rather than on the instance that changed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Com.Zenvalor.Phoebe;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Interaction logic for NEBasketButton.xaml
    /// </summary>
    public partial class NEBasketButton : UserControl
    {
        /// <summary>
        /// The count is compared as text, so only the exact string "0" counts as empty.
        /// </summary>
        private static string zeroStr = "0";
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(NEBasketButton), new PropertyMetadata(false, OnExpandedStateChange));
        public static readonly DependencyProperty PhotoCountProperty = DependencyProperty.Register("PhotoCount", typeof(string), typeof(NEBasketButton), new PropertyMetadata(zeroStr, OnPhotoCountChange));
        /// <summary>
        /// Public handles to the named XAML parts, assigned in the constructor after
        /// InitializeComponent.
        /// </summary>
        public Label NEPhotoCountLabel;
        public ToggleButton NEToggleButton;
        public NEBasketButton()
        {
            InitializeComponent();
            NEToggleButton = Part_BasketToggleButton;
            NEPhotoCountLabel = PART_PhotoCountLabel;
        }

        public bool IsExpanded
        {
            get 
            {
                return (bool)GetValue(IsExpandedProperty);
            }
            set
            {
                SetValue(IsExpandedProperty, value);
            }
        }

        /// <summary>
        /// On expand, the count is refreshed from the basket list source. On collapse, the bubble
        /// is hidden only if the count is "0", so a nonzero count leaves it shown.
        /// </summary>
        private static void OnExpandedStateChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                GlobalManager.g_MainWindow.PART_PhotosBasketButton.PhotoCount 
                    = NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.itemsSource.Count.ToString();
            }
            else
            {
                if (GlobalManager.g_MainWindow.PART_PhotosBasketButton.PhotoCount == zeroStr)
                    GlobalManager.g_MainWindow.PART_PhotosBasketButton.HideBubbleAnimation();
            }
        }

        public string PhotoCount
        {
            get
            {
                return (string)GetValue(PhotoCountProperty);
            }
            set
            {
                SetValue(PhotoCountProperty, value);
            }
        }

        private static void OnPhotoCountChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((string)e.NewValue != zeroStr)
            {
                GlobalManager.g_MainWindow.PART_PhotosBasketButton.ShowBubbleAnimation();
            }
            else
            {
                if (!GlobalManager.g_MainWindow.PART_PhotosBasketButton.IsExpanded)
                    GlobalManager.g_MainWindow.PART_PhotosBasketButton.HideBubbleAnimation();
            }
        }

        /// <summary>
        /// This flag makes ShowBubbleAnimation start the show storyboard only once per shown
        /// period. HideBubbleAnimation runs its storyboard and clears the flag each time it is
        /// called.
        /// </summary>
        private bool m_IsShowAnimation = false;
        public void ShowBubbleAnimation()
        {
            Storyboard anim = this.Resources["showBubble"] as Storyboard;
            if (!m_IsShowAnimation)
            {
                if (anim != null)
                {
                    this.BeginStoryboard(anim);
                }
                m_IsShowAnimation = true;
            }
        }

        public void HideBubbleAnimation()
        {
            Storyboard anim = this.Resources["hideBubble"] as Storyboard;
            if (anim != null)
            {
                this.BeginStoryboard(anim);
            }
            m_IsShowAnimation = false;
        } 
    }
}
