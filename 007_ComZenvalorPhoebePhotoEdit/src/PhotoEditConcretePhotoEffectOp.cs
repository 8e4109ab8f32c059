/*
 * A photo-effect panel that loads its content from a XAML resource and finds its apply and cancel
 * buttons, three sliders and a preset list by name. It fills the list with six effect presets,
 * each previewing the current photo's image. The shared m_contentLoaded flag makes
 * InitializeComponent load the resource only once. OnRemoveControl clears that flag, and OnLoaded
 * sets it again. Apply raises ApplyOperationEvent and then reports PHOTOEFFECT with false through
 * SetContreteOperation; Cancel only makes that report.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditConcretePhotoEffectOp : PhotoEditConcreteOp
    {
        private const string m_ResXaml = "PhotoEditConcretePhotoEffectOpRes.xaml";


        private Button m_ApplyBtn = null;
        private Button m_CancelBtn = null;
        private Slider m_RedSlider = null;
        private Slider m_GreenSlider = null;
        private Slider m_BlueSlider = null;
        private ListBox m_QuickSetListBox = null;

        public PhotoEditConcretePhotoEffectOp()
        {

        }

        /// <summary>
        /// Returns at once when the content is already loaded. The flag is set before LoadComponent
        /// runs, and the relative URI points into the resource folder of the PhotoEdit assembly.
        /// </summary>
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            Uri loc = new Uri("/PhotoEdit;component/resource/" + PhotoEditConcretePhotoEffectOp.m_ResXaml, UriKind.Relative);
            Application.LoadComponent(this, loc);
        }


        /// <summary>
        /// Each lookup yields null when its name is absent or the element has another type. Button
        /// handlers are attached only when both buttons exist, and slider handlers only when all
        /// three sliders exist.
        /// </summary>
        public override void OnApplyTemplate()
        {
            m_ApplyBtn = this.FindName("ApplyBtn") as Button;
            m_CancelBtn = this.FindName("CancelBtn") as Button;
            m_RedSlider = this.FindName("RedSlider") as Slider;
            m_GreenSlider = this.FindName("GreenSlider") as Slider;
            m_BlueSlider = this.FindName("BlueSlider") as Slider;

            m_QuickSetListBox = this.FindName("QuickSetEffectListBox") as ListBox;

            // A single Loaded handler is kept across repeated template application, and every
            // Loaded event rebuilds the six items of the list box.
            this.Loaded -= new RoutedEventHandler(OnLoaded);
            this.Loaded += new RoutedEventHandler(OnLoaded);

            if (m_ApplyBtn != null && m_CancelBtn != null)
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }

            if (m_RedSlider != null && m_GreenSlider != null && m_BlueSlider != null)
            {
                m_RedSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_RedSlider_ValueChanged);
                m_GreenSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_GreenSlider_ValueChanged);
                m_BlueSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_BlueSlider_ValueChanged);
            }
        }

        /// <summary>
        /// Sets the flag again, which covers a Loaded event that follows OnRemoveControl, and then
        /// refills the preset list from the current photo.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;

            InitQuickSetEffectList();
        }


        /// <summary>
        /// Skips all work if the list box, the current photo or its PhotoProperty is null.
        /// Otherwise it clears the list so that repeated Loaded events do not stack duplicates. It
        /// then adds JAPANESE, CLASSICLOMO, DREAM, OLD, CONVERT and RETRO in that order, all
        /// previewing the same PhotoImage.
        /// </summary>
        private void InitQuickSetEffectList()
        {
            if (m_QuickSetListBox != null && Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto != null
                && Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty != null)
            {
                m_QuickSetListBox.Items.Clear();

                // A new QuickPhotoEffectSetDataSource is created for each preset, so the six list
                // entries are distinct objects.
                QuickPhotoEffectSetDataSource quickXorFlagsDataSource = new QuickPhotoEffectSetDataSource();
                quickXorFlagsDataSource.EffectType = QuickPhotoEffectEnum.JAPANESE;
                quickXorFlagsDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetListBox.Items.Add(quickXorFlagsDataSource);

                quickXorFlagsDataSource = new QuickPhotoEffectSetDataSource();
                quickXorFlagsDataSource.EffectType = QuickPhotoEffectEnum.CLASSICLOMO;
                quickXorFlagsDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetListBox.Items.Add(quickXorFlagsDataSource);

                quickXorFlagsDataSource = new QuickPhotoEffectSetDataSource();
                quickXorFlagsDataSource.EffectType = QuickPhotoEffectEnum.DREAM;
                quickXorFlagsDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetListBox.Items.Add(quickXorFlagsDataSource);

                quickXorFlagsDataSource = new QuickPhotoEffectSetDataSource();
                quickXorFlagsDataSource.EffectType = QuickPhotoEffectEnum.OLD;
                quickXorFlagsDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetListBox.Items.Add(quickXorFlagsDataSource);

                quickXorFlagsDataSource = new QuickPhotoEffectSetDataSource();
                quickXorFlagsDataSource.EffectType = QuickPhotoEffectEnum.CONVERT;
                quickXorFlagsDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetListBox.Items.Add(quickXorFlagsDataSource);

                quickXorFlagsDataSource = new QuickPhotoEffectSetDataSource();
                quickXorFlagsDataSource.EffectType = QuickPhotoEffectEnum.RETRO;
                quickXorFlagsDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetListBox.Items.Add(quickXorFlagsDataSource);
            }
        }

        private void m_RedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }
        private void m_GreenSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }
        private void m_BlueSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.PHOTOEFFECT);
            }
        }

        /// <summary>
        /// Reports the same closing call as Apply but never raises ApplyOperationEvent, so the
        /// photo is left unchanged.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.PHOTOEFFECT);
            }
        }

        /// <summary>
        /// Clearing the flag allows the next InitializeComponent call to load the XAML resource
        /// again instead of returning early.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }
    }
}
