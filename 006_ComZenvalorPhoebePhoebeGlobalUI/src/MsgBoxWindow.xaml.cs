/*
 * A custom message box window. The constructors store a title, two texts, a check box caption and
 * up to three button captions, and Window_Loaded applies them, collapsing any part whose text is
 * null or empty. Callers may set the icon and focus button before ShowMsgBox shows the window
 * modal or modeless. Each button click records its button in ResultInDetail, and button 1 also
 * captures the check box state. A modal window then gets a DialogResult, a modeless one hands
 * activation back to the main window, and both close. ResultInDetail and GetCheck1 are read once
 * the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// MsgBoxWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MsgBoxWindow : Window
    {
        #region protected vars
        protected bool m_bIsModal = false; // 是否使用模态方式显示窗口
        /// <summary>
        /// Captured only by button 1; stays null if the window closes any other way.
        /// </summary>
        protected bool? m_bCheck1 = null; // check1是否选中
        /// <summary>
        /// Which button closed the window; keeps the enum's default value if none was clicked.
        /// </summary>
        protected MsgBoxWindowResults m_ResultInDetail;     // 操作结果
        #endregion //protected vars

        #region private vars
        private string m_stitle;
        private string m_sboldText;
        private string m_snormalText;
        private string m_scheckBoxText1;
        private string m_scheckBoxText2;
        private string m_sbuttonText1;
        private string m_sbuttonText2;
        private string m_sbuttonText3;
        /// <summary>
        /// Button focused by Window_Loaded; button 1 unless SetFocusBtn changes it.
        /// </summary>
        private MsgBoxWindowFocusBtnIndex m_focusIndex = MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE;
        #endregion

        #region public vars
        // Controls Exposure
        public Button Control_ButtonOne;    // 按钮1
        /// <summary>
        /// Public aliases of the XAML-named controls, assigned in init, so callers can adjust them
        /// after construction.
        /// </summary>
        public Button Control_ButtonTwo;    // 按钮2
        public Button Control_ButtonThree;  // 按钮3
        public CheckBox Control_CheckBoxOne;    // CheckBox选择
        #endregion

        #region Constructor
        public MsgBoxWindow()
        {
            this.InitializeComponent();
            this.init();
        }

        /// <summary>
        /// A null or empty buttonText1 gives the localized OK caption, and null or empty texts for
        /// the other parts hide them; with this overload button 3 stays hidden.
        /// </summary>
        public MsgBoxWindow(string title, string boldText, string normalText,
            string checkBoxText1, string checkBoxText2, string buttonText1,
            string buttonText2)
            : this()
        {
            this.m_stitle = title;
            this.m_sboldText = boldText;
            this.m_snormalText = normalText;
            this.m_scheckBoxText1 = checkBoxText1;
            this.m_scheckBoxText2 = checkBoxText2;
            this.m_sbuttonText1 = buttonText1;
            this.m_sbuttonText2 = buttonText2;
        }

        /// <summary>
        /// Adds the button 3 caption; the button is shown only when the caption is non-empty.
        /// </summary>
        public MsgBoxWindow(string title, string boldText, string normalText,
            string checkBoxText1, string checkBoxText2, string buttonText1,
            string buttonText2, string buttonText3)
            : this(title, boldText, normalText, checkBoxText1, checkBoxText2,
                buttonText1, buttonText2)
        {
            this.m_sbuttonText3 = buttonText3;
        }
        #endregion

        #region protected functions
        /// <summary>
        /// Called from the parameterless constructor, which every other constructor chains to, so
        /// the aliases and click handlers are in place before any caller code runs.
        /// </summary>
        protected void init()
        {
            /* Exposure Controls */
            this.Control_ButtonOne = this.Control_Button1;
            this.Control_ButtonTwo = this.Control_Button2;
            this.Control_ButtonThree = this.Control_Button3;
            this.Control_CheckBoxOne = this.Control_CheckBox1;

            /* Base Click Event Handle */
            this.Control_Button1.Click += new RoutedEventHandler(Control_Button1_Click);
            this.Control_Button2.Click += new RoutedEventHandler(Control_Button2_Click);
            this.Control_Button3.Click += new RoutedEventHandler(Control_Button3_Click);
        }

        #endregion //protected functions

        #region public functions
        /// <summary>
        /// Takes the icon from application-level resources; a type matched by none leaves the
        /// current icon, and a missing resource leaves it empty.
        /// </summary>
        public void SetMsgBoxIcon(MsgBoxWindowType type)
        {
            if (type == MsgBoxWindowType.Information)
            {
                this.MsgBoxIcon.Source = System.Windows.Application.Current.Resources["MsgBoxWinIcon_Tip"] as System.Windows.Media.ImageSource;
            }
            else if (type == MsgBoxWindowType.Warning)
            {
                this.MsgBoxIcon.Source = System.Windows.Application.Current.Resources["MsgBoxWinIcon_Warn"] as System.Windows.Media.ImageSource;
            }
            else if (type == MsgBoxWindowType.Error)
            {
                this.MsgBoxIcon.Source = System.Windows.Application.Current.Resources["MsgBoxWinIcon_Error"] as System.Windows.Media.ImageSource;
            }
        }

        /// <summary>
        /// Only stored here; it takes effect when Window_Loaded runs, so call it before showing the
        /// window.
        /// </summary>
        public void SetFocusBtn(MsgBoxWindowFocusBtnIndex index)
        {
            this.m_focusIndex = index;
        }

        /// <summary>
        /// 显示消息盒子窗口
        /// </summary>
        /// <param name="isModal">是否模态窗口</param>
        /// <returns>如果是模态方式则返回值代表是否弹出新窗口，否则返回Null</returns>
        public bool? ShowMsgBox(bool isModal)
        {
            this.m_bIsModal = isModal;

            //Check If I need Center this window
            if (this.Owner != null)
            {
                // Repositions the window only when an owner is set.
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(this);
            }

            this.ShowInTaskbar = false;

            //If IsModel, return Result of ShowDialog, else return null
            if (isModal)
            {
                try
                {
                    // Blocks until the window closes and returns the DialogResult set by the
                    // clicked button: true for button 1, false for buttons 2 and 3. Use
                    // ResultInDetail to tell buttons 2 and 3 apart. An exception while showing is
                    // reported as false.
                    return this.ShowDialog();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                // Returns at once; the results exist only after a button has closed the window.
                this.Show();
                return null;
            }
        }
        #endregion //public functions

        #region public properties
        public bool? GetCheck1
        {
            get
            {
                return this.m_bCheck1;
            }
        }
        #endregion //public properties

        #region public event functions
        /// <summary>
        /// Only this button stores the check box state.
        /// </summary>
        public void Control_Button1_Click(object sender, RoutedEventArgs e)
        {
            this.m_bCheck1 = this.Control_CheckBox1.IsChecked;
            this.m_ResultInDetail = MsgBoxWindowResults.RESULT_BUTTON_ONE;

            //Close this window
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    // Setting DialogResult ends ShowDialog with true; it throws when the window
                    // was not shown as a dialog, and that is only logged.
                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                }
            }
            else
            {
                // A modeless box hands activation back to the main window. It skips this when the
                // main window is missing, flagged hidden in PhoebeGlobalValue, or minimized, so
                // such a window is not brought forward.
                if (System.Windows.Application.Current.MainWindow != null && !PhoebeGlobalValue.IsMainWindowHide &&
                        System.Windows.Application.Current.MainWindow.WindowState != WindowState.Minimized)
                {
                    System.Windows.Application.Current.MainWindow.Activate();
                }
            }

            // Runs in both branches; for a modal window it follows the DialogResult already set.
            this.Close();
        }

        /// <summary>
        /// Same flow as button 1, but the check box is not read and the modal result is false.
        /// </summary>
        public void Control_Button2_Click(object sender, RoutedEventArgs e)
        {
            this.m_ResultInDetail = MsgBoxWindowResults.RESULT_BUTTON_TWO;

            //Close this window
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    this.DialogResult = false;
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                }
            }
            else
            {
                if (System.Windows.Application.Current.MainWindow != null && !PhoebeGlobalValue.IsMainWindowHide &&
                        System.Windows.Application.Current.MainWindow.WindowState != WindowState.Minimized)
                {
                    System.Windows.Application.Current.MainWindow.Activate();
                }
            }

            this.Close();
        }

        /// <summary>
        /// Identical to button 2 except for the recorded result.
        /// </summary>
        public void Control_Button3_Click(object sender, RoutedEventArgs e)
        {
            this.m_ResultInDetail = MsgBoxWindowResults.RESULT_BUTTON_THREE;

            //Close this window
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    this.DialogResult = false;
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                }
            }
            else
            {
                if (System.Windows.Application.Current.MainWindow != null && !PhoebeGlobalValue.IsMainWindowHide &&
                        System.Windows.Application.Current.MainWindow.WindowState != WindowState.Minimized)
                {
                    System.Windows.Application.Current.MainWindow.Activate();
                }
            }

            this.Close();
        }
        #endregion //public event functions

        #region public properties
        public MsgBoxWindowResults ResultInDetail
        {
            get
            {
                return this.m_ResultInDetail;
            }
        }
        #endregion //public properties

        #region 自定义事件
        /// <summary>
        /// Lets the user drag the window by pressing the left button on any part that does not
        /// handle the click itself. The pressed check matters because DragMove throws unless the
        /// left button is down.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        #endregion

        #region Window Event Functions
        /// <summary>
        /// Applies the stored strings. An empty bold text, normal text, check box caption, button 2
        /// caption or button 3 caption collapses that element, while button 1 always remains and
        /// falls back to the SID_Public_OK string.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Title
            this.Title = this.m_stitle;

            if (String.IsNullOrEmpty(this.m_sboldText))
            {
                this.Control_Text1.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Control_Text1.Text = this.m_sboldText;
            }

            if (String.IsNullOrEmpty(this.m_snormalText))
            {
                this.Control_Text2.Visibility = Visibility.Collapsed;
                // With only the bold line left, the text panel gets 10 units of margin above and
                // below.
                this.TextPanel.Margin = new Thickness(0, 10, 0, 10);
            }
            else
            {
                this.Control_Text2.Text = this.m_snormalText;
            }

            //check box
            if (String.IsNullOrEmpty(this.m_scheckBoxText1))
            {
                this.Control_CheckBox1.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Control_CheckBox1.Content = this.m_scheckBoxText1;
            }

            //button
            if (String.IsNullOrEmpty(this.m_sbuttonText1))
            {
                this.Control_Button1.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            }
            else
            {
                this.Control_Button1.Content = this.m_sbuttonText1;
            }
            if (String.IsNullOrEmpty(this.m_sbuttonText2))
            {
                this.Control_Button2.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Control_Button2.Content = this.m_sbuttonText2;
            }
            if (String.IsNullOrEmpty(this.m_sbuttonText3))
            {
                this.Control_Button3.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Set explicitly, so button 3 shows whenever it has a caption.
                this.Control_Button3.Visibility = Visibility.Visible;
                this.Control_Button3.Content = this.m_sbuttonText3;
            }

            //focus set
            if (m_focusIndex == MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE)
            {
                // Focus goes to the button chosen by SetFocusBtn; an index matched by none sets no
                // focus.
                this.Control_Button1.Focus();
            }
            else 
            if (m_focusIndex == MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO)
            {
                this.Control_Button2.Focus();
            }
            else
            if (m_focusIndex == MsgBoxWindowFocusBtnIndex.FB_BUTTON_THREE)
            {
                this.Control_Button3.Focus();
            }
        }
        #endregion
    }
}
