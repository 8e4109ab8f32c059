/*
 * Defines the shared base for the photo-edit operation panels and the brightness panel built on
 * it. The base holds the SetContreteOperation callback, which a panel calls to close itself, and
 * registers the bubbling ApplyOperation routed event. The light panel loads its layout from a XAML
 * resource and looks up its named buttons, sliders, text boxes and quick-set list in
 * OnApplyTemplate. It fills that list from the current photo whenever Loaded fires, and keeps each
 * text box feeding its slider within -100 to 100. Apply raises ApplyOperation and then closes the
 * panel through the callback, while Cancel only closes it.
 */
#pragma warning disable 1591
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    /// <summary>
    /// Signature of SetContreteOperation: it receives a flag and the operation type the calling
    /// panel stands for.
    /// </summary>
    public delegate void SetContreteOperationDelegate(bool bValue, PhotoEditOptTypes OptionType);

    /// <summary>
    /// 修图左侧操作控件，暂时不在此放置详细代码与界面
    /// </summary>
    public class PhotoEditConcreteOp : PhotoControlBase, IComponentConnector
    {
        /// <summary>
        /// Left null unless the owner assigns it; every call site checks for null first, so without
        /// it the buttons do nothing beyond raising the event.
        /// </summary>
        public SetContreteOperationDelegate SetContreteOperation;
        /// <summary>
        /// Empty resource name handed to PhotoControlBase; derived panels declare their own
        /// m_ResXaml, which hides this one and is the one their InitializeComponent uses.
        /// </summary>
        private const string m_ResXaml = "";

        /// <summary>
        /// Raised by a panel's Apply button (not by Cancel); bubbles to the edit overlay, which reads
        /// the panel's named parts and does the edit.
        /// </summary>
        public static readonly RoutedEvent ApplyOperationEvent = EventManager.RegisterRoutedEvent(
            "ApplyOperation", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PhotoEditConcreteOp));
        public PhotoEditConcreteOp()
            : base(m_ResXaml)
        {

        }
    }

    /// <summary>
    /// 明暗调节控件
    /// </summary>
    public class PhotoEditConcreteLightOp : PhotoEditConcreteOp
    {
        #region 字段
        /// <summary>
        /// Hides the base constant; InitializeComponent appends it to the PhotoEdit assembly's
        /// resource folder path.
        /// </summary>
        private const string m_ResXaml = "PhotoEditConcreteLightOpRes.xaml";
        private Button m_ApplyBtn;
        private Button m_CancelBtn;
        //注意控件命名必须匹配
        private TextBox m_AddLightTxtBox;
        private Slider m_AddLightSlider;
        private TextBox m_HighLightTxtBox;
        private Slider m_HighLightSlider;
        private TextBox m_ShadowTxtBox;
        private Slider m_ShadowSlider;
        private ListBox m_QuickSetListBox;
        #endregion

        #region 构造函数
        public PhotoEditConcreteLightOp()
        {
        }
        #endregion

        #region 成员方法
        /// <summary>
        /// Loads the panel XAML into this instance at most once per m_contentLoaded cycle: the flag
        /// is set before LoadComponent, and OnRemoveControl clears it so a later call loads again.
        /// The relative URI resolves to resource/PhotoEditConcreteLightOpRes.xaml in the PhotoEdit
        /// assembly.
        /// </summary>
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            Uri resourceLocator = new System.Uri("/PhotoEdit;component/resource/" + m_ResXaml, UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        /// <summary>
        /// 覆盖了OnApplyTemplate,在此方法里，对模板里的控件进行操作
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each lookup yields null if the XAML has no element with that name or it is of
            // another type, so the null checks below decide which handlers get attached.
            m_ApplyBtn = this.FindName("ApplyBtn") as System.Windows.Controls.Button;
            m_CancelBtn = this.FindName("CancelBtn") as System.Windows.Controls.Button;
            m_AddLightTxtBox = this.FindName("AddLightTxtBox") as System.Windows.Controls.TextBox;
            m_AddLightSlider = this.FindName("AddLightSlider") as System.Windows.Controls.Slider;
            m_HighLightTxtBox = this.FindName("HighLightTxtBox") as System.Windows.Controls.TextBox;
            m_HighLightSlider = this.FindName("HighLightSlider") as System.Windows.Controls.Slider;
            m_ShadowTxtBox = this.FindName("ShadowTxtBox") as System.Windows.Controls.TextBox;
            m_ShadowSlider = this.FindName("ShadowSlider") as System.Windows.Controls.Slider;
            m_QuickSetListBox = this.FindName("QuickSetListBox") as System.Windows.Controls.ListBox;
            

            // Removing before adding keeps exactly one OnLoaded subscription even if the template
            // is applied more than once.
            base.Loaded -= new RoutedEventHandler(OnLoaded);
            base.Loaded += new RoutedEventHandler(OnLoaded);

            // Both buttons must be found before either gets a handler.
            if (m_ApplyBtn != null && m_CancelBtn != null)
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);

            }
            // Text handlers are attached only when all three text boxes were found; each slider is
            // checked separately inside its handler.
            if (m_AddLightTxtBox != null && m_HighLightTxtBox != null && m_ShadowTxtBox != null)
            {
                m_AddLightTxtBox.TextChanged += new TextChangedEventHandler(AddLightTxtBox_TextChanged);
                m_HighLightTxtBox.TextChanged += new TextChangedEventHandler(HighLightTxtBox_TextChanged);
                m_ShadowTxtBox.TextChanged += new TextChangedEventHandler(ShadowTxtBox_TextChanged);
            }
        }

        /// <summary>
        /// Setting the flag here also marks content as loaded when the panel is shown again after
        /// OnRemoveControl; the quick-set list is rebuilt on every Loaded.
        /// </summary>
        void OnLoaded(object sender,RoutedEventArgs e)
        {
            m_contentLoaded = true;
            InitQuickSetEffectList();
        }

        private void InitQuickSetEffectList()
        {
            // Nothing is built without the list box, a current photo in the shared edit data
            // source, and that photo's PhotoProperty.
            if (m_QuickSetListBox != null && FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto != null 
                && FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty != null)
            {
                // Clearing first keeps repeated Loaded events from stacking duplicate entries.
                m_QuickSetListBox.Items.Clear();
                // Six entries follow, each showing the same current photo image and differing only
                // in their EffectType member.
                QuickLightSetDataSource itemdatasource = new QuickLightSetDataSource();
                itemdatasource.EffectType = QuickLightEnum.FIRST;
                itemdatasource.EffectImg = FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;

                m_QuickSetListBox.Items.Add(itemdatasource);

                itemdatasource = new QuickLightSetDataSource();
                itemdatasource.EffectType = QuickLightEnum.SECOND;
                itemdatasource.EffectImg = FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;

                m_QuickSetListBox.Items.Add(itemdatasource);

                itemdatasource = new QuickLightSetDataSource();
                itemdatasource.EffectType = QuickLightEnum.THIRD;
                itemdatasource.EffectImg = FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;

                m_QuickSetListBox.Items.Add(itemdatasource);

                itemdatasource = new QuickLightSetDataSource();
                itemdatasource.EffectType = QuickLightEnum.FOURTH;
                itemdatasource.EffectImg = FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;

                m_QuickSetListBox.Items.Add(itemdatasource);

                itemdatasource = new QuickLightSetDataSource();
                itemdatasource.EffectType = QuickLightEnum.FORTH;
                itemdatasource.EffectImg = FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;

                m_QuickSetListBox.Items.Add(itemdatasource);

                itemdatasource = new QuickLightSetDataSource();
                itemdatasource.EffectType = QuickLightEnum.SIXTH;
                itemdatasource.EffectImg = FManager.FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;

                m_QuickSetListBox.Items.Add(itemdatasource);
            }
        }

        /// <summary>
        /// Keeps the brightness text box and its slider in step. Text that parses to a value in
        /// -100..100 moves the slider and returns, leaving the event unhandled. A value outside the
        /// range is rewritten to the nearest bound, which raises TextChanged again: typing 150 sets
        /// the text to 100, the nested call parses 100 and moves the slider to 100. Text that fails
        /// to parse, such as an empty box or a lone minus sign, throws inside Double.Parse, is
        /// swallowed, and leaves the slider where it was.
        /// </summary>
        void AddLightTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox addlightTxt = sender as TextBox;
            try
            {
                if (addlightTxt != null)
                {
                    // Double.Parse reads the text with the current culture's number format.
                    double txtContent = Double.Parse(addlightTxt.Text);
                    if (txtContent <= 100 && txtContent >= -100 && m_AddLightSlider != null)
                    {
                        m_AddLightSlider.Value = txtContent;
                        return;
                    }
                    else
                    {
                        if (txtContent > 100)
                        {
                            addlightTxt.Text = "100";
                        }
                        else if (txtContent < -100)
                        {
                            addlightTxt.Text = "-100";
                        }
                    }

                }
            }
            catch (System.Exception)
            {
            	
            }
            // Reached after clamping, after a parse failure, or when the slider is missing;
            // in-range values return before this.
            e.Handled = true;
        }
         /// <summary>
         /// Same rule as AddLightTxtBox_TextChanged, for the highlight text box and slider:
         /// in-range values move the slider, out-of-range values are clamped to 100 or -100 and
         /// re-parsed through a second TextChanged, and unparsable text is ignored.
         /// </summary>
         void HighLightTxtBox_TextChanged(object sender, TextChangedEventArgs e)
         {
             TextBox addlightTxt = sender as TextBox;
             try
             {
                 if (addlightTxt != null)
                 {
                     double txtContent = Double.Parse(addlightTxt.Text);
                     if (txtContent <= 100 && txtContent >= -100 && m_HighLightSlider != null)
                     {
                         m_HighLightSlider.Value = txtContent;
                         return;
                     }
                     else
                     {
                         if (txtContent > 100)
                         {
                             addlightTxt.Text = "100";
                         }
                         else if (txtContent < -100)
                         {
                             addlightTxt.Text = "-100";
                         }
                     }

                 }
             }
             catch (System.Exception)
             {

             }
             e.Handled = true;
         }

         /// <summary>
         /// Same rule again for the shadow text box and slider; for example -120 is rewritten to
         /// -100, which the nested call then applies to the slider.
         /// </summary>
         void ShadowTxtBox_TextChanged(object sender, TextChangedEventArgs e)
         {
             TextBox addlightTxt = sender as TextBox;
             try
             {
                 if (addlightTxt != null)
                 {
                     double txtContent = Double.Parse(addlightTxt.Text);
                     if (txtContent <= 100 && txtContent >= -100 && m_ShadowSlider != null)
                     {
                         m_ShadowSlider.Value = txtContent;
                         return;
                     }
                     else
                     {
                         if (txtContent > 100)
                         {
                             addlightTxt.Text = "100";
                         }
                         else if (txtContent < -100)
                         {
                             addlightTxt.Text = "-100";
                         }
                     }

                 }
             }
             catch (System.Exception)
             {

             }
             e.Handled = true;
         }

        /// <summary>
        /// Handles Apply; attached in OnApplyTemplate only when both buttons were found.
        /// </summary>
        void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            // Both buttons close the panel with false and LIGHT; only Apply raises ApplyOperation.
            if (this.SetContreteOperation != null)
            {
                this.SetContreteOperation(false, PhotoEditOptTypes.LIGHT);
            }
        }

        /// <summary>
        /// Closes the panel without raising ApplyOperation, so no edit is requested from here.
        /// </summary>
        void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SetContreteOperation != null)
            {
                this.SetContreteOperation(false, PhotoEditOptTypes.LIGHT);
            }
        }

        /// <summary>
        /// Clearing the flag lets the next InitializeComponent call load the XAML again; the cached
        /// control references are left as they are.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }

        #endregion
    }
}
#pragma warning restore 1591
