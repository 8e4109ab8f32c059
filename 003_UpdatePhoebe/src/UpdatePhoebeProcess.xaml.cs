/*
 * Progress dialog for a program update. UpdateProcess calls UpdatingDisp for each file to move the
 * bar and list the file. It calls UpdateResDisp once with the outcome, which closes the window on
 * success or swaps the progress grid for a tip grid on failure. The cancel button is hidden on
 * load.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace UpdatePhoebe
{
    /// <summary>
    /// Interaction logic for UpdatePhoebeProcess.xaml
    /// </summary>
    public partial class UpdatePhoebeProcessWindow : Window
    {
        /// <summary>
        /// Holds the outcome from the last UpdateResDisp call and is false until then.
        /// </summary>
        private bool m_bSuccess;
        public bool m_bSuccessProb
        {
            get
            {
                return m_bSuccess;
            }
        }
        public UpdatePhoebeProcessWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Closes only while DialogResult is still null; a close on an already closed window throws
        /// and is ignored.
        /// </summary>
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.DialogResult == null)
            {
                try
                {
                    this.Close();
                }
                catch(Exception ee)
                {
                    //if an attempt is made to close a closed window, it will throw InvalidOperationException
                }
            }
        }

        public void UpdateResDisp(bool res, string sDetailDisp)
        {
            m_bSuccess = res;
            if (res)
            {
                if (this.DialogResult == null)
                {
                    try
                    {
                        this.Close();
                    }
                    catch(Exception e)
                    {
                        //if an attempt is made to close a closed window, it will throw InvalidOperationException
                    }
                }
            }
            else
            {
                // On failure the window stays open, so the ShowDialog caller keeps waiting until
                // the user closes it.
                this.TipGrid.Visibility = Visibility.Visible;                
                this.ProgressGrid.Visibility = Visibility.Collapsed;
            }
        }

        public void UpdatingDisp(int iCompleteNum, int iTotalNum, string sfileName)
        {
            if (iTotalNum == 0) return; //avoid devided by zero

            this.tipTextBlock.Text = GaloblManager.GetStringByID("CHS_UpdatePhoebeProcessWin_UpdatingTip");
            // The casts keep integer division from truncating: 3 of 12 files gives 0.25 * 100 =
            // 25, while int division would give 0.
            updateProgressBar.Value = (double)iCompleteNum / (double)iTotalNum * 100;
            
            string filePath = sfileName;
            DetailListView.Items.Add(filePath);
        }

        private void DetailBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DetailListView.Visibility = Visibility.Visible;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.cancelBtn.Visibility=Visibility.Collapsed;
            this.DetailBtn.FocusVisualStyle = null;
        }
    }
}
