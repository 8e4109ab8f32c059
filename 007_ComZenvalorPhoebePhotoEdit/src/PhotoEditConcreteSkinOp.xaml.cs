/*
 * Builds the skin-beautifying panel on top of PhotoEditConcreteOp, loading its layout from a XAML
 * resource by hand. InitializeComponent loads that resource once per m_contentLoaded cycle.
 * OnApplyTemplate then resolves the named buttons, sliders, text boxes and list box and attaches
 * handlers. Each Loaded event fills the quick-preset list from the current photo in
 * FManagerDatas.s_EditBrowsePhotoDataSource. The three text boxes clamp typed numbers to the range
 * 0 to 100 and copy them into their sliders. Apply raises ApplyOperationEvent and closes the panel
 * through SetContreteOperation, Cancel only closes it, and OnRemoveControl clears m_contentLoaded
 * so the layout is reloaded next time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// PhotoEditConcreteSkinOp UserControl对应的XAML
    /// </summary>
    ///
    public class PhotoEditConcreteSkinOp : PhotoEditConcreteOp
    {
        //皮肤美化 资源路径
        private const string m_ResXaml = "PhotoEditConcreteSkinOpRes.xaml";

        /// <summary>
        /// Resolved by name in OnApplyTemplate and null until then. The Apply and Cancel handlers
        /// are attached only when both buttons are found.
        /// </summary>
        private System.Windows.Controls.Button m_ApplyBtn = null;
        private System.Windows.Controls.Button m_CancelBtn = null;
        //红，绿，蓝
        private Slider m_RedSlider = null;
        private Slider m_GreenSlider = null;
        private Slider m_BlueSlider = null;

        //点大小
        private TextBox m_PanSizeTxtBox = null;
        /// <summary>
        /// Target of PanSizeTxtBox; it only receives values that the text box handler has accepted
        /// as lying between 0 and 100.
        /// </summary>
        private Slider m_PanSizeSlider = null;

        //磨皮度
        private TextBox m_SkinDegreeTxtBox = null;
        private Slider m_SkinDegreeSlider = null;

        //美白度
        private TextBox m_WhiteDegreeTxtBox = null;
        private Slider m_WhiteDegreeSlider = null;

        /// <summary>
        /// 快速滤镜集合
        /// </summary>
        private ListBox m_QuickSetSkinListBox = null;

        public PhotoEditConcreteSkinOp() : base()
        {
       
        }

        /// <summary>
        /// The m_contentLoaded guard turns repeated calls into no-ops until OnRemoveControl resets
        /// it. LoadComponent then loads the relative URI /PhotoEdit;component/resource/ plus
        /// m_ResXaml into this instance.
        /// </summary>
        public override void InitializeComponent()
        {
            if (this.m_contentLoaded)
            {
                return;
            }
            this.m_contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PhotoEdit;component/resource/" + m_ResXaml, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        public override void OnApplyTemplate()
        {
            // FindName returns null for a name that is absent from the loaded XAML, and an as cast
            // gives null on a type mismatch, so each field below may stay null.
            m_ApplyBtn = this.FindName("ApplyBtn") as System.Windows.Controls.Button;
            m_CancelBtn = this.FindName("CancelBtn") as System.Windows.Controls.Button;
            //红，绿，蓝
            m_RedSlider = this.FindName("RedSlider") as Slider;
            m_GreenSlider = this.FindName("GreenSlider") as Slider;
            m_BlueSlider = this.FindName("BlueSlider") as Slider;
            //点大小
            m_PanSizeTxtBox = this.FindName("PanSizeTxtBox") as TextBox;
            m_PanSizeSlider = this.FindName("PanSizeSlider") as Slider;

            //磨皮度
            m_SkinDegreeTxtBox = this.FindName("SkinDegreeTxtBox") as TextBox;
            m_SkinDegreeSlider = this.FindName("SkinDegreeSlider") as Slider;

            //美白度
            m_WhiteDegreeTxtBox = this.FindName("WhiteDegreeTxtBox") as TextBox;
            m_WhiteDegreeSlider = this.FindName("WhiteDegreeSlider") as Slider;

            m_QuickSetSkinListBox = this.FindName("QuickSetSkinListBox") as ListBox;
            // Removing the handler before adding it keeps a single OnLoaded subscription if
            // OnApplyTemplate runs more than once.
            this.Loaded -= OnLoaded;
            this.Loaded += OnLoaded;
            if (m_ApplyBtn != null && m_CancelBtn != null)
            {
                m_ApplyBtn.Click += ApplyBtn_Click;
                m_CancelBtn.Click += CancelBtn_Click;
              
            }

            // The ValueChanged handlers are attached only if all three colour sliders were found.
            if (m_RedSlider != null && m_GreenSlider != null && m_BlueSlider != null)
            {
                m_RedSlider.ValueChanged += m_RedSlider_ValueChanged;
                m_GreenSlider.ValueChanged += m_GreenSlider_ValueChanged;
                m_BlueSlider.ValueChanged += m_BlueSlider_ValueChanged;

            }
            // The three TextChanged handlers are attached together, and only when every text box
            // is present. A missing slider is checked later, inside each handler.
            if (m_PanSizeTxtBox != null && m_SkinDegreeTxtBox != null && m_WhiteDegreeTxtBox != null)
            {
                m_PanSizeTxtBox.TextChanged += PanSizeTxtBox_TextChanged;
                m_SkinDegreeTxtBox.TextChanged += SkinDegreeTxtBox_TextChanged;
                m_WhiteDegreeTxtBox.TextChanged += WhiteDegreeTxtBox_TextChanged;
               
            }
        }

        /// <summary>
        /// 加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Also set here, so a Loaded event that follows OnRemoveControl marks the content as
            // loaded again.
            m_contentLoaded = true;

            // The list is cleared and the presets rebuilt on each Loaded.
            InitQuickSetEffectList();
        }

        /// <summary>
        /// 初始化快速滤镜列表
        /// </summary>
        private void InitQuickSetEffectList()
        {
            // Needs the list box, a current photo and that photo's PhotoProperty. If any of them
            // is null, the list is left exactly as it was, not cleared.
            if (m_QuickSetSkinListBox != null && FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto != null &&
                FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty != null)
            {
                m_QuickSetSkinListBox.Items.Clear();
                //原图
                QuickSkinSetDataSource firstItem = new QuickSkinSetDataSource();
                // All six presets use the same PhotoImage as their preview and differ only in
                // EffectType, in the order FIRST, SECOND, THIRD, FOURTH, FORTH, SIXTH.
                firstItem.EffectType = QuickSkinEnum.FIRST;
                firstItem.EffectImg = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetSkinListBox.Items.Add(firstItem);
                //初学圆滑
                QuickSkinSetDataSource secondItem = new QuickSkinSetDataSource();
                secondItem.EffectType = QuickSkinEnum.SECOND;
                secondItem.EffectImg = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetSkinListBox.Items.Add(secondItem);
                //中级圆滑
                QuickSkinSetDataSource thirdItem = new QuickSkinSetDataSource();
                thirdItem.EffectType = QuickSkinEnum.THIRD;
                thirdItem.EffectImg = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetSkinListBox.Items.Add(thirdItem);
                //高级磨皮
                QuickSkinSetDataSource fourthItem = new QuickSkinSetDataSource();
                fourthItem.EffectType = QuickSkinEnum.FOURTH;
                fourthItem.EffectImg = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetSkinListBox.Items.Add(fourthItem);
                QuickSkinSetDataSource forthItem = new QuickSkinSetDataSource();
                forthItem.EffectType = QuickSkinEnum.FORTH;
                forthItem.EffectImg = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetSkinListBox.Items.Add(forthItem);
                //内置皮肤
                QuickSkinSetDataSource sxithItem = new QuickSkinSetDataSource();
                sxithItem.EffectType = QuickSkinEnum.SIXTH;
                sxithItem.EffectImg = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto.PhotoProperty.PhotoImage;
                m_QuickSetSkinListBox.Items.Add(sxithItem);

            }
           
        }

        /// <summary>
        /// 点大小文本框
        /// </summary>
        private void PanSizeTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            try
            {
                if (textBox != null)
                {
                    // double.Parse throws on empty or non-numeric text, for example while the box
                    // is being cleared during typing. The empty catch below then leaves the slider
                    // unchanged.
                    double value = double.Parse(textBox.Text);

                    // Worked example: typing 150 fails this test, so the text is rewritten to 100.
                    // That rewrite raises TextChanged again, and the nested call parses 100 and
                    // sets the slider to 100.
                    if (value <= 100 && value >= 0 && m_PanSizeSlider != null)
                    {
                        m_PanSizeSlider.Value = value;
                        // The in-range path returns before e.Handled is set. Only clamping, parse
                        // failures and a missing slider mark the event as handled.
                        return;
                    }
                    else if (value > 100)
                    {
                        textBox.Text = "100";
                    }
                    else if (value < 0)
                    {
                        textBox.Text = "0";
                    }


                }
            }
            catch (Exception ex)
            { }
            e.Handled = true;
        }

        /// <summary>
        /// 圆滑度文本框
        /// </summary>
        private void SkinDegreeTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            try
            {
                if (textBox != null)
                {
                    // Same clamp-and-copy logic as PanSizeTxtBox_TextChanged, this time feeding
                    // the skin-smoothing slider. For example, -5 becomes 0 through a second
                    // TextChanged event.
                    double value = double.Parse(textBox.Text);

                    if (value <= 100 && value >= 0 && m_SkinDegreeSlider != null)
                    {
                        m_SkinDegreeSlider.Value = value;
                        return;
                    }
                    else if (value > 100)
                    {
                        textBox.Text = "100";
                    }
                    else if (value < 0)
                    {
                        textBox.Text = "0";
                    }
                   
                }

            }
            catch (Exception ex)
            { }
            e.Handled = true;
        }
        

        /// <summary>
        /// 美白度文本框
        /// </summary>
        private void WhiteDegreeTxtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            try
            {
                if (textBox != null)
                {
                    // Same logic again for the whitening slider. A value inside 0 to 100 with no
                    // slider found falls through every branch and only sets e.Handled.
                    double value = double.Parse(textBox.Text);

                    if (value <= 100 && value >= 0 && m_WhiteDegreeSlider != null)
                    {
                        m_WhiteDegreeSlider.Value = value;
                        return;
                    }
                    else if (value > 100)
                    {
                        textBox.Text = "100";
                    }
                    else if (value < 0)
                    {
                        textBox.Text = "0";
                    }
                }

            }
            catch (Exception ex)
            { }
            e.Handled = true;
        }

        /// <summary>
        /// 红色滑块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_RedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// 绿色滑块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_GreenSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// 蓝色滑块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_BlueSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

         /// <summary>
         /// 应用事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            // Apply and Cancel both close the panel; only Apply raises ApplyOperation.
            if (SetContreteOperation != null)
                SetContreteOperation(false, PhotoEditOptTypes.SKIN);
           
        }

        /// <summary>
        /// 返回事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
           
            // Closes the panel through the host's delegate with the same arguments that Apply
            // uses. When no delegate is attached, nothing happens.
            if (SetContreteOperation != null)
                SetContreteOperation(false, PhotoEditOptTypes.SKIN);
          
        }

        /// <summary>
        /// 从Stage上移出时，此时控件被设置为未加载，以便下次再显示该控件时可以重新加载，避免错误的释放内存问题
        /// </summary>
        /// <param name="e"></param>
        public override void OnRemoveControl(System.Windows.RoutedEventArgs e)
        {
            // Lets the next InitializeComponent call pass its guard and run LoadComponent again.
            this.m_contentLoaded = false;
        }
    }
}
