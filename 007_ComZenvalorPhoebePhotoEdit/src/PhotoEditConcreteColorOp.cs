/*
 * A color-adjustment panel that loads its content from a XAML resource and finds its buttons,
 * sliders and preset list by name. It fills the list with six light presets, each previewing the
 * current photo's image. InitializeComponent loads the resource once, until OnRemoveControl clears
 * the shared m_contentLoaded flag so that the next call loads it again. Apply raises
 * ApplyOperationEvent and then reports COLOR with false through SetContreteOperation; Cancel only
 * makes that report. The presets are rebuilt on every Loaded event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditConcreteColorOp : PhotoEditConcreteOp
    {
        private const string m_ResXaml = "PhotoEditConcreteColorOpRes.xaml";


        private Button m_ApplyBtn = null;
        private Button m_CancelBtn = null;
        private Slider m_RedSlider = null;
        private Slider m_GreenSlider = null;
        private Slider m_BlueSlider = null;
        private ListBox m_QuickSetEffectListBox = null;

        public PhotoEditConcreteColorOp()
        {

        }

        /// <summary>
        /// Sets the flag before loading, so a repeated call returns at once. The relative URI is
        /// resolved against the resource folder of the PhotoEdit assembly.
        /// </summary>
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            Uri loc = new Uri("/PhotoEdit;component/resource/" + PhotoEditConcreteColorOp.m_ResXaml, UriKind.Relative);
            Application.LoadComponent(this, loc);
        }


        /// <summary>
        /// FindName returns null for a missing name, and the as casts give null for a wrong type.
        /// Each group of handlers is therefore attached only when all controls in that group were
        /// found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            m_ApplyBtn = this.FindName("ApplyBtn") as Button;
            m_CancelBtn = this.FindName("CancelBtn") as Button;
            m_RedSlider = this.FindName("RedSlider") as Slider;
            m_GreenSlider = this.FindName("GreenSlider") as Slider;
            m_BlueSlider = this.FindName("BlueSlider") as Slider;

            m_QuickSetEffectListBox = this.FindName("QuickSetEffectListBox") as ListBox;


            // Only one Loaded handler is kept, and each Loaded event rebuilds the six presets.
            this.Loaded -= new RoutedEventHandler(OnLoaded);
            this.Loaded += new RoutedEventHandler(OnLoaded);


            if (m_ApplyBtn != null && m_CancelBtn != null)
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }

            if (m_RedSlider != null && m_GreenSlider != null && m_BlueSlider != null)
            {
                m_RedSlider.ValueChanged += new RoutedPropertyChangedEventHandler<Double>(m_RedSlider_ValueChanged);
                m_GreenSlider.ValueChanged += new RoutedPropertyChangedEventHandler<Double>(m_GreenSlider_ValueChanged);
                m_BlueSlider.ValueChanged += new RoutedPropertyChangedEventHandler<Double>(m_BlueSlider_ValueChanged);
            }
        }

        /// <summary>
        /// Sets the flag again, which covers a Loaded event that follows OnRemoveControl, and then
        /// rebuilds the preset list.
        /// </summary>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;

            InitQuickSetEffectList();
        }


        /// <summary>
        /// Does nothing if the list box, the current photo or its PhotoProperty is missing.
        /// Otherwise it clears the list first, so repeated calls do not add duplicates. It then
        /// adds CLOUDY, FLASH, FLUORESCENTLAMP, INCANDESCENTLAMP, SHADOW and SUN in that order,
        /// each with the same PhotoImage as its preview.
        /// </summary>
        private void InitQuickSetEffectList()
        {
            if (m_QuickSetEffectListBox != null&&Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto!=null
                &&Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty!=null)
            {
                m_QuickSetEffectListBox.Items.Clear();
                // Each item gets a new data source object, so every list entry is a separate
                // instance.
                QuickColorSetDataSource quickColorSetDataSource =new QuickColorSetDataSource();
                quickColorSetDataSource.EffectType = QuickColorEnum.CLOUDY;
                quickColorSetDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetEffectListBox.Items.Add(quickColorSetDataSource);

                quickColorSetDataSource = new QuickColorSetDataSource();
                quickColorSetDataSource.EffectType = QuickColorEnum.FLASH;
                quickColorSetDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetEffectListBox.Items.Add(quickColorSetDataSource);

                quickColorSetDataSource = new QuickColorSetDataSource();
                quickColorSetDataSource.EffectType = QuickColorEnum.FLUORESCENTLAMP;
                quickColorSetDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetEffectListBox.Items.Add(quickColorSetDataSource);

                quickColorSetDataSource = new QuickColorSetDataSource();
                quickColorSetDataSource.EffectType = QuickColorEnum.INCANDESCENTLAMP;
                quickColorSetDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetEffectListBox.Items.Add(quickColorSetDataSource);

                quickColorSetDataSource = new QuickColorSetDataSource();
                quickColorSetDataSource.EffectType = QuickColorEnum.SHADOW;
                quickColorSetDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetEffectListBox.Items.Add(quickColorSetDataSource);

                quickColorSetDataSource = new QuickColorSetDataSource();
                quickColorSetDataSource.EffectType = QuickColorEnum.SUN;
                quickColorSetDataSource.EffectImg = Phoebe.FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetEffectListBox.Items.Add(quickColorSetDataSource);
            }
        }

        private void m_RedSlider_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {

        }
        private void m_GreenSlider_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {

        }
        private void m_BlueSlider_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {

        }

        private void ApplyBtn_Click(Object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.COLOR);
            }
        }

        /// <summary>
        /// Closes the panel without raising ApplyOperationEvent, so no edit is applied.
        /// </summary>
        private void CancelBtn_Click(Object sender, RoutedEventArgs e)
        {
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.COLOR);
            }
        }

        /// <summary>
        /// Clearing the flag lets a later InitializeComponent call load the XAML resource again.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }
    }
}
