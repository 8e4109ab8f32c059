/*
 * Provides the text-insertion panel, which fills its font, size, colour and art-text pickers and
 * keeps the opacity text box in step with the opacity slider. InitializeComponent loads the XAML
 * resource once, guarded by m_contentLoaded. OnApplyTemplate then looks up the named controls and
 * attaches handlers, including the Loaded handler. Each Loaded event rebuilds all four lists from
 * scratch. Apply raises ApplyOperationEvent before reporting TEXT as finished through
 * SetContreteOperation, while Cancel only reports it. OnRemoveControl clears the flag so the
 * resource is loaded again next time.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Collections.Generic;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditConcreteTextOp : PhotoEditConcreteOp
    {
        //xaml资源文件的文件名
        private const string m_ResXaml = "PhotoEditConcreteTextOpRes.xaml";
        /// <summary>
        /// Appended directly to the application path, so the double slashes end up inside every
        /// art-text image path built below.
        /// </summary>
        private const string m_ArtImageDir = "//SysImage//ArtText//";

        /// <summary>
        /// Sizes are in ascending order from 3 to 144, and the size combo lists them in exactly
        /// this order.
        /// </summary>
        private static readonly double[] CommonlyUsedFontSizes = new double[]{
                3.0, 4.0 , 5.0, 6.0, 6.5, 7.0, 7.5, 8.0, 8.5, 9.0, 9.5, 10.0, 
                10.5, 11.0, 11.5, 12.0, 12.5, 13.0, 13.5, 14.0, 15.0, 16.0, 
                17.0, 18.0, 19.0, 20.0, 22.0,24.0, 26.0, 28.0, 30.0, 32.0, 34.0,
                36.0,38.0,40.0,44.0,48.0,52.0,56.0, 60, 64, 68, 72, 76, 80, 88,
                96, 104, 112, 120, 128, 136, 144};

        private Button m_ApplyBtn;
        private Button m_CancelBtn;
        private Slider m_RedSlider;
        private Slider m_GreenSlider;
        private Slider m_BlueSlider;
        private Slider m_OpacitySlider;
        private ComboBox m_TextTypeComb;
        private ComboBox m_TextSizeComb;
        private ComboBox m_TextColorComb;
        private ListBox m_ArtTextsListBox;
        private TextBox m_OpacityTxtBox;
        private ICollection<FontFamily> _familyCollection = null;

        public PhotoEditConcreteTextOp()
            : base()
        {

        }

        /// <summary>
        /// Returns the assigned collection if there is one and otherwise the system font families.
        /// Assigning null therefore brings back the system list rather than leaving the list empty.
        /// </summary>
        public ICollection<FontFamily> FontFamilyCollection
        {
            get
            {
                if (this._familyCollection != null)
                    return this._familyCollection;
                else
                    return Fonts.SystemFontFamilies;
            }
            set
            {
                if (value != this._familyCollection)
                    this._familyCollection = value;
            }
        }

        //初始化组件
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }

            m_contentLoaded = true;

            //加载资源
            Uri resourceLocater = new Uri("/PhotoEdit;component/resource/" + m_ResXaml, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        public override void OnApplyTemplate()
        {
            //在资源中查找控件
            m_ApplyBtn = FindName("ApplyBtn") as Button;
            m_CancelBtn = FindName("CancelBtn") as Button;
            m_RedSlider = FindName("RedSlider") as Slider;
            m_GreenSlider = FindName("GreenSlider") as Slider;
            m_BlueSlider = FindName("BlueSlider") as Slider;
            m_OpacitySlider = FindName("OpacitySlider") as Slider;
            m_OpacityTxtBox = FindName("OpacityTxtBox") as TextBox;

            m_TextTypeComb = FindName("TextTypeComb") as ComboBox;
            m_TextSizeComb = FindName("TextSizeComb") as ComboBox;
            m_TextColorComb = FindName("TextColorComb") as ComboBox;
            m_ArtTextsListBox = FindName("ArtTextsListBox") as ListBox;


            if (m_TextColorComb != null) 
            {
                m_TextColorComb.SelectionChanged += new SelectionChangedEventHandler(FontColor_SelectionChanged);
            }

            // Removing the handler before adding it keeps OnLoaded subscribed only once, even if
            // the template is applied more than once.
            this.Loaded -= new RoutedEventHandler(OnLoaded);
            this.Loaded += new RoutedEventHandler(OnLoaded);


            if (m_ApplyBtn != null && m_CancelBtn != null) //绑定控件与其事件处理函数
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }

            

            // The three colour sliders are wired only when all three are found.
            if (m_RedSlider != null && m_GreenSlider != null && m_BlueSlider != null)
            {
                m_RedSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_RedSlider_ValueChanged);
                m_GreenSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_GreenSlider_ValueChanged);
                m_BlueSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_BlueSlider_ValueChanged);
            }

            if( m_OpacityTxtBox != null )
            {
                m_OpacityTxtBox.TextChanged += new TextChangedEventHandler(OpacityText_TextChanged);
            }
        }

        //加载UI时的事件处理
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
             m_contentLoaded = true;
             InitializeArtFontList();
             InitializeFontFamilyList();
             InitializeFontSizeList();
             InitializeFontColorList();
        }

        //加载艺术字List
        private void InitializeArtFontList()
        {
            if(m_ArtTextsListBox != null)
            {
                m_ArtTextsListBox.Items.Clear();
                ArtFontDisplayDataSource item;
                item = new ArtFontDisplayDataSource();
                item.ArtFontImgPath = PhoebeGlobalUtil.GetAppPath() + m_ArtImageDir + "A1.bmp";
                m_ArtTextsListBox.Items.Add(item);

                item = new ArtFontDisplayDataSource();
                item.ArtFontImgPath = PhoebeGlobalUtil.GetAppPath() + m_ArtImageDir + "A2.bmp" ;
                m_ArtTextsListBox.Items.Add(item);

                item = new ArtFontDisplayDataSource();
                item.ArtFontImgPath = PhoebeGlobalUtil.GetAppPath() + m_ArtImageDir + "A3.bmp" ;
                m_ArtTextsListBox.Items.Add(item);

                item = new ArtFontDisplayDataSource();
                item.ArtFontImgPath = PhoebeGlobalUtil.GetAppPath() + m_ArtImageDir + "A4.bmp" ;
                m_ArtTextsListBox.Items.Add(item);

                item = new ArtFontDisplayDataSource();
                item.ArtFontImgPath = PhoebeGlobalUtil.GetAppPath() + m_ArtImageDir + "A5.bmp" ;
                m_ArtTextsListBox.Items.Add(item);

                item = new ArtFontDisplayDataSource();
                item.ArtFontImgPath = PhoebeGlobalUtil.GetAppPath() + m_ArtImageDir + "A6.bmp" ;
                m_ArtTextsListBox.Items.Add(item);

                item = new ArtFontDisplayDataSource();
                item.ArtFontImgPath = PhoebeGlobalUtil.GetAppPath() + m_ArtImageDir + "A7.bmp" ;
                m_ArtTextsListBox.Items.Add(item);

            }
        }
        //加载字体类型List
        private void InitializeFontFamilyList()
        {
            // Without an assigned collection, this holds the system font families.
            ICollection<FontFamily> ff = this.FontFamilyCollection;
            if (ff != null)
            {
                // The array is sized from Count and then filled by enumeration, so the collection
                // must not change while it is being copied.
                FontFamilyListItem[] ffArr = new FontFamilyListItem[ff.Count];
                int j = 0;
                foreach (System.Windows.Media.FontFamily f in ff)
                {
                    ffArr[j++] = new FontFamilyListItem(f);
                }
                // Array.Sort uses FontFamilyListItem's own comparison, so that type decides the
                // order the font combo shows.
                Array.Sort(ffArr);
                if (m_TextTypeComb != null)
                {
                    m_TextTypeComb.Items.Clear();
                    foreach (FontFamilyListItem li in ffArr)
                    {
                        m_TextTypeComb.Items.Add(li);
                    }
                }
            }
        }
        //加载字号List
        private void InitializeFontSizeList()
        {
            if (m_TextSizeComb != null)
            {
                m_TextSizeComb.Items.Clear();
                double x;
                foreach (double i in CommonlyUsedFontSizes)
                {
                    x = (double)i;
                    FontSizeListItem li = new FontSizeListItem(x);
                    m_TextSizeComb.Items.Add(li);
                }
            }
        }
        //加载颜色List
        private void InitializeFontColorList()
        {
            // Every colour starts at saturation 0.8 and lightness 0.5, and the inner loop then
            // moves it toward paler shades.
            const double BASE_S = 0.8;
            const double BASE_L = 0.5;

            HSLStruct hslNumbericStruct = new HSLStruct(0, BASE_S, BASE_L);
            RGBStruct rgbNumbericStruct = new RGBStruct(255, 0, 0);

            if (m_TextColorComb != null)
            {
                m_TextColorComb.Items.Clear();
                byte r;
                byte g;
                byte b;

                // Builds 16 hue groups of 16 shades each, giving 256 items. For totalColor = 2 and
                // i = 5, the hue is 32, saturation is 0.8 − 0.05 = 0.75 and lightness is 0.5 +
                // 0.10 = 0.6.
                for (int totalColor = 0; totalColor < 16; totalColor++)
                {
                    RGBStruct rgbTmp = FontColorTranslationHelper.UniqueInstance.hsl2Bgra(new HSLStruct(hslNumbericStruct.m_dh + (totalColor * 16), hslNumbericStruct.m_ds,
                     hslNumbericStruct.m_dl));
                    for (int i = 0; i < 16; i++)
                    {
                        rgbTmp = FontColorTranslationHelper.UniqueInstance.hsl2Bgra(new HSLStruct(hslNumbericStruct.m_dh + (totalColor * 16),
                            hslNumbericStruct.m_ds - 0.01 * (double)i, hslNumbericStruct.m_dl + 0.02 * (double)i));
                        // Convert.ToByte rounds the double to the nearest value and throws if it
                        // falls outside 0 to 255, so hsl2Bgra must return channels in that range.
                        r = Convert.ToByte(rgbTmp.m_dr);
                        g = Convert.ToByte(rgbTmp.m_dg);
                        b = Convert.ToByte(rgbTmp.m_db);

                        FontColorComboBoxItem item = new FontColorComboBoxItem();
                        item.FontColor = new SolidColorBrush(Color.FromRgb (r, g ,b));

                        m_TextColorComb.Items.Add(item);
                    }
                }
            }
        }
        //输入框的值和滑动条的值绑定
        private void OpacityText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Text that cannot be parsed, such as an empty box or a lone minus sign, throws here.
            // The catch swallows it, so the slider keeps its last value.
            try
            {
                if (tb != null)
                {
                    double newAcityVal = double.Parse(tb.Text);
                    if (newAcityVal <= 100 && newAcityVal >= 0)
                    {
                        if (m_OpacitySlider != null)
                        {
                            m_OpacitySlider.Value = newAcityVal;
                            // Returning here skips the Handled flag below, so only an in-range
                            // value with a slider present lets the event continue unhandled.
                            return;
                        }
                    }
                    else if (newAcityVal > 100)
                    {
                        tb.Text = "100";
                    }
                    else if (newAcityVal < 0)
                    {
                        tb.Text = "0";
                    }
                }
            }
            catch (Exception)
            {
            }
            e.Handled = true;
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
        //颜色ComboBox发生变化
        private void FontColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontColorComboBoxItem clr = m_TextColorComb.SelectedItem as FontColorComboBoxItem;
           
            if (clr != null)
            {
                // Painting the combo with the chosen brush shows the current colour even while the
                // drop-down is closed.
                m_TextColorComb.Background = clr.FontColor; 
            }   
        }
        //修改变化的确定按钮
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.TEXT);
            }
        }
        //修改变化的取消按钮
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.TEXT);
            }
        }
        /// <summary>
        /// Clearing the flag makes the next InitializeComponent call load the XAML resource again.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
             m_contentLoaded = false;
        }
    }
}
