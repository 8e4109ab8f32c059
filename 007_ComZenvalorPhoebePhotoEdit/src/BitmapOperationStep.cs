/*
 * A bitmap edit step is a WPF DependencyObject, so its Description can be data-bound. It follows
 * the dispose pattern: Dispose() and the finalizer both lead into Dispose(bool), which releases
 * the held Component only on the explicit path. A companion class keeps a file path and a
 * BitmapSource for a step.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using Com.Zenvalor.Phoebe.FManager;


namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    class BitmapStepFile
    {
        #region Private Members 
        private string m_sFilePath = "";
        private BitmapSource m_Bitmap = null;
        #endregion

        #region Public Functions

        public bool SaveToFile(BitmapSource bitmap)
        {
            return false;
        }
        public BitmapSource GetBitmapSource()
        {
            return null;
        }
        #endregion


        #region Private Functions

        private BitmapSource DoLoadFromFile(string filePath)
        {
            return null;
        }
        private string GetRandomFilePath()
        {
            return "";
        }
        #endregion

    }
    public class BitmapOperationStep : DependencyObject, IDisposable
    {
        private BitmapStepFile m_StepFile;
        private EditPhoto m_Photo;
        /// <summary>
        /// m_bIsDisposed = flag.
        /// </summary>
        private bool m_bIsDisposed;
        /// <summary>
        /// Passes false because during finalization other managed objects, Components included, may
        /// already have been finalized; only the disposed flag is set.
        /// </summary>
        ~BitmapOperationStep()
        {
            // Do not re-create Dispose clean-up code here.
            Dispose(false);
        }
        public void ResumeToThisStep()
        {

        }

        private System.ComponentModel.Component Components;
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after an explicit Dispose keeps the finalizer from running
            // Dispose(false) a second time.
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!m_bIsDisposed)
            {
                // Components is released only on the first explicit call and only when it is not
                // null; later calls find the flag already set and do nothing.
                if (disposing && Components != null)
                {
                    Components.Dispose();
                }
            }
            m_bIsDisposed = true;
        }

        public static BitmapOperationStep SaveCurrentBitmapStep(PhotoEditOptTypes type)
        {
            return null;
        }
        /// <summary>
        /// Registered without metadata, so Description reads as null until a value is set.
        /// </summary>
        private static DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(BitmapOperationStep));
        #region Public Members

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        #endregion

        private string GetDescriptionFromType(PhotoEditOptTypes type)
        {
            return "";
        }
    }

}
