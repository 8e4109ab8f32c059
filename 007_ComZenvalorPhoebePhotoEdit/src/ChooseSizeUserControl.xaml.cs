/*
 * Lets the user pick a print size from a set of radio buttons, each labelled with its dimensions
 * and its per-sheet price for the chosen paper type. A host calls InitUserControl with the window
 * mode, paper type, current size and its OK button. That method stores all four in fields and then
 * runs SetRadio, SetRulyDisplay and SetPrice, which read those fields and the shared
 * FManagerDatas.sg_PhotoPrintParamItemList. SetRadio checks the matching radio and starts a size
 * storyboard from the control's own resources. The double-click handler passes the stored OK
 * button to PhoebeGloablUIUtil.HackCallEvent, so InitUserControl has to run before any
 * double-click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public partial class ChooseSizeUserControl : UserControl
    {
        /// <summary>
        /// These defaults apply only until InitUserControl overwrites them. SetPrice shows Fuji
        /// wording when the paper type is Type_Fuji and Kodak wording for any other value.
        /// </summary>
        private PaperType m_papertype = PaperType.Type_Fuji;
        private PhotoSize m_photosize = PhotoSize.Type_SixInch;
        /// <summary>
        /// Stays null until InitUserControl sets it, and the double-click handler passes it along
        /// as it is.
        /// </summary>
        private Button m_OKBtn;
        private ShowSizeWindowType m_showtype;

        public ChooseSizeUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化控件，设置默认价格
        /// </summary>
        public void InitUserControl(ShowSizeWindowType showtype, PaperType papertype, PhotoSize photosize, Button okBtnObj)
        {
            // All four fields are stored before the three setup calls below, because each of those
            // calls reads the fields instead of taking parameters.
            m_papertype = papertype;
            m_photosize = photosize;
            m_OKBtn = okBtnObj;
            m_showtype = showtype;
            //设置默认的大小
            SetRadio();
            //标识标签上的文本
            SetRulyDisplay();
            //单价
            SetPrice();
        }

        /// <summary>
        /// 按当前尺寸选中对应的单选按钮，未指定尺寸时默认选中六寸
        /// </summary>
        public void SetRadio()
        {
            // Only the PhotoEdittoPrint mode replaces the prompt text; in every other mode
            // ChooseLabel keeps whatever text it already holds.
            if (m_showtype == ShowSizeWindowType.PhotoEdittoPrint)
            {
                ChooseLabel.Text = PhoebeGlobalUtil.GetStringByID("SID_Print_CheckSizeDiff");
            }
            Storyboard storyboard = null;
            // A size that is not listed in this switch leaves storyboard null, and this method
            // then checks no radio.
            switch (m_photosize)
            {
                case PhotoSize.Type_FullSixInch:
                    {
                        storyboard =
                         this.Resources["ShowFullSixInch"] as Storyboard;
                        FullSixInchRadio.IsChecked = true;
                        break;
                    }
                case PhotoSize.Type_SixInch:
                    {
                        storyboard =
                          this.Resources["ShowSixInch"] as Storyboard;
                        SixInchRadio.IsChecked = true;
                        break;
                    }
                case PhotoSize.Type_SevenInch:
                    {
                        storyboard =
                         this.Resources["ShowSevenInch"] as Storyboard;
                        SevenInchRadio.IsChecked = true;
                        break;
                    }
                case PhotoSize.Type_EightInch:
                    {
                        storyboard =
                          this.Resources["ShowEightInch"] as Storyboard;
                        EightInchRadio.IsChecked = true;
                        break;
                    }
                case PhotoSize.Type_TenInch:
                    {
                        storyboard =
                          this.Resources["ShowTenInch"] as Storyboard;
                        TenInchRadio.IsChecked = true;
                        break;
                    }
                // When no size has been chosen yet, the code falls back to the six-inch storyboard
                // and radio, the same as for Type_SixInch.
                case PhotoSize.Type_None:
                    {
                        storyboard =
                         this.Resources["ShowSixInch"] as Storyboard;
                        SixInchRadio.IsChecked = true;
                        break;
                    }
            }
            // An as cast yields null when a resource key is missing. In that case the radio is
            // still checked, but no animation starts.
            if (storyboard != null)
            {
                this.BeginStoryboard(storyboard);
            }
        }

        /// <summary>
        /// 标签上的文本显示
        /// </summary>
        private void SetRulyDisplay()
        {
            // Without the shared list, every radio keeps the content it was given in XAML.
            if (FManagerDatas.sg_PhotoPrintParamItemList == null)
                return;
            foreach (PhotoPrintParamItem photoPrintParamItem in FManagerDatas.sg_PhotoPrintParamItemList)
            {
                // Items are matched on their integer Type cast against PhotoSize values. An item
                // for an unlisted size is skipped, and a later item for the same size overwrites
                // an earlier one.
                switch (photoPrintParamItem.Type)
                {
                    case (int)PhotoSize.Type_SixInch:
                        {
                            // For example, Desc D with CmWidth 10.2 and CmHeight 15.2 produces the
                            // content "D (10.2cm × 15.2cm)".
                            SixInchRadio.Content = string.Format("{0} ({1}cm × {2}cm)", photoPrintParamItem.Desc, photoPrintParamItem.CmWidth, photoPrintParamItem.CmHeight);
                            break;
                        }
                    case (int)PhotoSize.Type_FullSixInch:
                        {
                            FullSixInchRadio.Content = string.Format("{0} ({1}cm × {2}cm)", photoPrintParamItem.Desc, photoPrintParamItem.CmWidth, photoPrintParamItem.CmHeight);
                            break;
                        }
                    case (int)PhotoSize.Type_SevenInch:
                        {
                            SevenInchRadio.Content = string.Format("{0} ({1}cm × {2}cm)", photoPrintParamItem.Desc, photoPrintParamItem.CmWidth, photoPrintParamItem.CmHeight);
                            break;
                        }
                    case (int)PhotoSize.Type_EightInch:
                        {
                            EightInchRadio.Content = string.Format("{0} ({1}cm × {2}cm)", photoPrintParamItem.Desc, photoPrintParamItem.CmWidth, photoPrintParamItem.CmHeight);
                            break;
                        }
                    case (int)PhotoSize.Type_TenInch:
                        {
                            TenInchRadio.Content = string.Format("{0} ({1}cm × {2}cm)", photoPrintParamItem.Desc, photoPrintParamItem.CmWidth, photoPrintParamItem.CmHeight);
                            break;
                        }
                }
            }

        }

        /// <summary>
        /// 设置各尺寸价格
        /// </summary>
        private void SetPrice()
        {
            // Any paper type other than Type_Fuji gets the Kodak heading.
            if (m_papertype == PaperType.Type_Fuji)
            {
                PhotoRulyLable.Text = PhoebeGlobalUtil.GetStringByID("SID_Print_UnitPrice_Fuji");
            }
            else
            {
                PhotoRulyLable.Text = PhoebeGlobalUtil.GetStringByID("SID_Print_UnitPrice_Kodak");
            }
            string persheet = PhoebeGlobalUtil.GetStringByID("SID_Print_YuanPerSheet");
            // This loop reads the list directly and matches on PrintParamPhotoSize, whereas
            // SetRulyDisplay matches on the integer Type.
            foreach (PhotoPrintParamItem photoPrintParamItem in FManagerDatas.sg_PhotoPrintParamItemList)
            {
                switch (photoPrintParamItem.PrintParamPhotoSize)
                {
                    case PhotoSize.Type_SixInch:
                        {
                            // Prices are written only for Type_Fuji and Type_Kodak. Any other
                            // paper type leaves every price label unchanged, while the heading
                            // above still shows the Kodak wording.
                            if (m_papertype == PaperType.Type_Fuji)
                            {
                                // Worked example: a PriceFuji of 1.5 yields "1.5" followed
                                // directly by the localized per-sheet suffix, with no space
                                // between them.
                                SixLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceFuji, persheet);
                            }
                            else if (m_papertype == PaperType.Type_Kodak)
                            {
                                SixLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceKodak, persheet);
                            }
                            break;
                        }
                    case PhotoSize.Type_FullSixInch:
                        {
                            if (m_papertype == PaperType.Type_Fuji)
                            {
                                FullSixLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceFuji, persheet);
                            }
                            else if (m_papertype == PaperType.Type_Kodak)
                            {
                                FullSixLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceKodak, persheet);
                            }
                            break;
                        }
                    case PhotoSize.Type_SevenInch:
                        {
                            if (m_papertype == PaperType.Type_Fuji)
                            {
                                SevenLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceFuji, persheet);
                            }
                            else if (m_papertype == PaperType.Type_Kodak)
                            {
                                SevenLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceKodak, persheet);
                            }
                            break;
                        }
                    case PhotoSize.Type_EightInch:
                        {
                            if (m_papertype == PaperType.Type_Fuji)
                            {
                                EightLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceFuji, persheet);
                            }
                            else if (m_papertype == PaperType.Type_Kodak)
                            {
                                EightLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceKodak, persheet);
                            }
                            break;
                        }
                    case PhotoSize.Type_TenInch:
                        {
                            if (m_papertype == PaperType.Type_Fuji)
                            {
                                TenLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceFuji, persheet);
                            }
                            else if (m_papertype == PaperType.Type_Kodak)
                            {
                                TenLabel.Content = string.Format("{0}{1}", photoPrintParamItem.PriceKodak, persheet);
                            }
                            break;
                        }
                }
            }
        }

        private void InchRadio_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Hands the OK button stored by InitUserControl, the event name "Click" and empty
            // arguments to PhoebeGloablUIUtil.HackCallEvent. Nothing else is done on a
            // double-click here.
            PhoebeGloablUIUtil.HackCallEvent(m_OKBtn, "Click", EventArgs.Empty);

        }
    }
}
