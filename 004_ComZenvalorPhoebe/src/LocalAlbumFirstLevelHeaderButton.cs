/*
 * A header button for the local album section. Its template supplies two radio buttons that switch
 * between tree and parallel display, plus a button that starts a local folder import. The header
 * can make a hidden "shadow" copy of itself: the copy's IsExpanded is bound to this header, and
 * each header links back to the other. When a style button is clicked, or when a visible header
 * renders, the radio buttons of both the header and its shadow are set to the same choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Com.Zenvalor.Phoebe;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.Communication;

namespace Com.Zenvalor.Phoebe
{
    class LocalAlbumFirstLevelHeaderButton : FirstLevelHeaderButton
    {
        
        public RadioButton m_TreeStyleButton;
        public RadioButton m_ParallelStyleButton;
        public Button m_ImportLocalButton;

        private LocalAlbumFirstLevelHeaderButton m_ShadowHeader;

        public LocalAlbumFirstLevelHeaderButton ShadowHeader
        {
            get { return m_ShadowHeader; }
            set { m_ShadowHeader = value; }
        }


        public LocalAlbumFirstLevelHeaderButton() : base()
        {
            
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain all three named parts; a missing one leaves its field null
            // and the event wiring below throws.
            m_ParallelStyleButton = Template.FindName("ParallelStyleButton", this) as RadioButton;
            m_TreeStyleButton = Template.FindName("TreeStyleButton", this) as RadioButton;
            m_ImportLocalButton = Template.FindName("PART_ImportLocalFolder_Button", this) as Button;
            m_TreeStyleButton.Click += LocalStyleButton_Click;
            m_ParallelStyleButton.Click += LocalStyleButton_Click;
            m_ImportLocalButton.PreviewMouseLeftButtonUp += ImportLocalFolder_Button_PreviewMouseLeftButtonUp;
            // The initial check state comes from the stored option, so a newly templated header
            // matches the current display mode.
            if (PhoebeGlobal.OptionsManager.LocalShowType == LocalShowTypes.Parallel)
            {
                m_ParallelStyleButton.IsChecked = true;
            }
            else
            {
                m_TreeStyleButton.IsChecked = true;
            }
        }

        /// <summary>
        /// Re-applies the stored display mode to this header's and the shadow's radio buttons on
        /// every render while visible, which keeps the two copies in step even when only one was
        /// clicked.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (PhoebeGlobal.OptionsManager.LocalShowType == LocalShowTypes.Parallel)
            {
                if (Visibility == Visibility.Visible)
                {
                    LocalAlbumFirstLevelHeaderButton.EnterButton(m_ParallelStyleButton, m_TreeStyleButton);
                    if (m_ShadowHeader != null)
                    {
                        LocalAlbumFirstLevelHeaderButton.EnterButton(m_ShadowHeader.m_ParallelStyleButton, m_ShadowHeader.m_TreeStyleButton);
                    }
                }
            }
            else
            {
                if (Visibility == Visibility.Visible)
                {
                    LocalAlbumFirstLevelHeaderButton.EnterButton(m_TreeStyleButton, m_ParallelStyleButton);
                    if (m_ShadowHeader != null)
                    {
                        LocalAlbumFirstLevelHeaderButton.EnterButton(m_ShadowHeader.m_TreeStyleButton, m_ShadowHeader.m_ParallelStyleButton);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a hidden twin that shares this header's content and style, with opacity 0.92 and
        /// the name suffix "Shadow".
        /// </summary>
        public override void ShadowCopy()
        {
            m_ShadowHeader = new LocalAlbumFirstLevelHeaderButton();
            m_ShadowHeader.Content = Content;
            m_ShadowHeader.Style = Style;
            m_ShadowHeader.Visibility = Visibility.Hidden;
            m_ShadowHeader.Opacity = 0.92;
            m_ShadowHeader.Name = Name+"Shadow";
            Binding pathbind = new Binding();
            pathbind.Source = this;
            pathbind.Path = new PropertyPath("IsExpanded");
            // Binds the twin's IsExpanded to this header's IsExpanded, so the twin follows this
            // header's expansion state.
            m_ShadowHeader.SetBinding(LocalAlbumFirstLevelHeaderButton.IsExpandedProperty, pathbind);
            m_ShadowHeader.ShadowHeader = this;
           
           
            // Sets the link in the base class as well, in both directions, so code working through
            // the base type can reach the pair.
            base.ShadowHeader = m_ShadowHeader;
            base.ShadowHeader.ShadowHeader = this;
            
        }

        /// <summary>
        /// Checks one button and unchecks the other; it does nothing if either is null, for example
        /// before a template has been applied.
        /// </summary>
        public static void EnterButton(RadioButton showButton, RadioButton hideButton)
        {
            if (showButton == null || hideButton == null)
            {
                return;
            }
            showButton.IsChecked = true;
            hideButton.IsChecked = false;

        }
      
        private void LocalStyleButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = Application.Current.MainWindow as MainWindow;
            DependencyObject temp = VisualTreeHelper.GetParent(sender as DependencyObject);
            // The parallel button is recognised by its template name; any other sender is handled
            // as the tree button.
            if ((sender as FrameworkElement).Name.Equals("ParallelStyleButton"))
            {
                // Asks the main window to switch the view before the radio buttons are synced,
                // then records the user's choice with the analysis service.
                window.TreeParallelChange(LocalShowTypes.Parallel);
                LocalAlbumFirstLevelHeaderButton.EnterButton(m_ParallelStyleButton, m_TreeStyleButton);
                if (m_ShadowHeader != null && m_ShadowHeader.m_ParallelStyleButton != null)
                {
                    LocalAlbumFirstLevelHeaderButton.EnterButton(m_ShadowHeader.m_ParallelStyleButton, m_ShadowHeader.m_TreeStyleButton);
                }
                Analysis.UniqueInstance.PostUserMessage(PostMessageType.主界面_选中平行化浏览);
            }
            else
            {
                window.TreeParallelChange(LocalShowTypes.Tree);
                LocalAlbumFirstLevelHeaderButton.EnterButton(m_TreeStyleButton, m_ParallelStyleButton);
                if (m_ShadowHeader != null && m_ShadowHeader.m_ParallelStyleButton != null)
                {
                    LocalAlbumFirstLevelHeaderButton.EnterButton(m_ShadowHeader.m_TreeStyleButton, m_ShadowHeader.m_ParallelStyleButton);
                }
                Analysis.UniqueInstance.PostUserMessage(PostMessageType.主界面_选中树形化浏览);
            }
        }

        private void ImportLocalFolder_Button_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The import is started on mouse-up through a static helper.
            LocalFolderManage.DoImportLocalFolder();
        }
    }
}
