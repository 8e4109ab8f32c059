/*
 * Dialog for choosing one of two upload types through a pair of radio buttons whose exclusivity is
 * kept by hand, plus an optional text watermark set in an embedded control. The confirm handler
 * reads the radio state into UpdateTypeProperty, validates the watermark input, sets
 * IsOKButtonProperty and starts the hide animation. The WindowLeftAnimation_Completed override
 * turns that flag into DialogResult and closes the window. Afterwards, callers read
 * UpdateTypeProperty, m_IsAddWaterMark and m_sAddWaterMarkStr.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// UploadPhotoTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UploadPhotoTypeWindow : AnimationWindow
    {
        private UploadPhotoType m_iUpdateType = UploadPhotoType.COMMON;
        private bool m_bNextNotTip = false;

        public bool m_IsAddWaterMark = false;
        public string m_sAddWaterMarkStr;


        /// <summary>
        /// The setter also syncs the radio buttons, so it needs InitializeComponent to have run.
        /// Any value other than COMMON checks the print button.
        /// </summary>
        public UploadPhotoType UpdateTypeProperty
        {
            get
            {
                return this.m_iUpdateType;
            }
            set
            {
                this.m_iUpdateType = value;
                if (this.m_iUpdateType == UploadPhotoType.COMMON)
                {
                    QuickradioButton.IsChecked = true;
                    PrintTranslateRadioButton.IsChecked = false;
                }
                else
                {
                    QuickradioButton.IsChecked = false;
                    PrintTranslateRadioButton.IsChecked = true;
                }
            }
        }

        public UploadPhotoTypeWindow(string sAccountName, string sWaterExampleFilePath)
        {
            InitializeComponent();

            PART_AddWaterMarkUserControl.LoginAccountName = sAccountName;
            // The watermark section and its divider appear only when an example image path is
            // given.
            if (!string.IsNullOrEmpty(sWaterExampleFilePath))
            {
                Part_SpliteLine.Visibility = Visibility.Visible;
                PART_AddWaterMarkUserControl.Visibility = Visibility.Visible;
            }
            else
            {
                Part_SpliteLine.Visibility = Visibility.Collapsed;
                PART_AddWaterMarkUserControl.Visibility = Visibility.Collapsed;
            }

            // Assigned even when the path is null or empty.
            PART_AddWaterMarkUserControl.WaterMarkExampleImagePath = sWaterExampleFilePath;
        }

        private void BeginUpdatePhoto_Click(object sender, RoutedEventArgs args)
        {
            // Runs before validation, so the type is updated even when validation fails and the
            // dialog stays open.
            GetUploadType();

            // A validation failure leaves the dialog open for correction.
            if (!CheckWaterMarkData())
                return;

            this.IsOKButtonProperty = true;
            this.HideWindowAnimation();
        }

        private void CancelUpdatePhoto_Click(object sender, RoutedEventArgs args)
        {
            this.IsOKButtonProperty = false;
            this.HideWindowAnimation();
        }

        private void GetUploadType()
        {
            // IsChecked is nullable: only true maps to COMMON, while false or null maps to PRINT.
            if (QuickradioButton.IsChecked == true)
                UpdateTypeProperty = UploadPhotoType.COMMON;
            else
                UpdateTypeProperty = UploadPhotoType.PRINT;
        }

        private void PrintTranslateRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Unchecks the other button explicitly, keeping exactly one selected.
            this.QuickradioButton.IsChecked = false;
            this.PrintTranslateRadioButton.IsChecked = true;
        }

        private void QuickradioButton_Click(object sender, RoutedEventArgs e)
        {
            this.QuickradioButton.IsChecked = true;
            this.PrintTranslateRadioButton.IsChecked = false;
        }

        protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            // Converts the flag set by the click handlers into the modal result.
            if (this.IsOKButtonProperty)
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }

            this.Close();
        }

        private bool CheckWaterMarkData()
        {
            // Only an explicit false skips the watermark. An indeterminate (null) checkbox goes on
            // to validation. Skipping leaves both watermark outputs at whatever they already hold.
            if (PART_AddWaterMarkUserControl.AddWaterMarkCheckBox.IsChecked == false)
                return true;

            // On failure the outputs are left untouched.
            if (!PART_AddWaterMarkUserControl.CheckWaterMarkData())
                return false;

            // Only TextWaterMark produces watermark text. Any other type clears both outputs, even after
            // passing validation.
            if (PART_AddWaterMarkUserControl.AddWaterMarkTypeProperty == AddTextWaterMarkEnum.TextWaterMark)
            {
                m_IsAddWaterMark = true;
                m_sAddWaterMarkStr = PART_AddWaterMarkUserControl.WaterMarkText;
            }
            else
            {
                m_IsAddWaterMark = false;
                m_sAddWaterMarkStr = string.Empty;
            }


            return true;
        }
    }
}
