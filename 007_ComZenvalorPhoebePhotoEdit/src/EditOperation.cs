/*
 * Runs a BitmapEffect on a GDI+ copy of a shared WPF image and reports the outcome on the UI
 * dispatcher. SetUIBitmapCache stores the source image in a static field shared by every
 * EditOperation, and it must be set before StartOperation. StartOperation converts that image into
 * the effect's GDI+ bitmap, then executes the effect either directly or on a new background
 * thread. Afterwards the GDI+ result is converted back to a BitmapSource on the dispatcher. The
 * Completed or Failed event is raised there with the effect's result and output image.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public enum EditOptRunMode { ThreadPool, Thread };

    /// <summary>
    /// Carries the effect's Result and whatever output image the operation holds at the moment the
    /// event is raised.
    /// </summary>
    public class EditOperationEventArgs : EventArgs
    {
        public OptResult Result;
        public BitmapSource OutputBitmap;
    };

    public delegate void EditOperationDelegate(object sender, EditOperationEventArgs e);

    public class EditOperation
    {
        // handler
        private BitmapEffect m_effect;

        // BitmapSource that cached to apply effect
        private static BitmapSource s_uiBitmapCache;

        // BitmapSource that after effect applied
        private BitmapSource m_uiBitmapOutput;

        // thread
        private Thread m_threadExe;

        public EditOperation(BitmapEffect effect)
        {
            m_effect = effect;
        }

        public bool StartOperation(EditOptRunMode mode)
        {
            // Without an effect or a cached source image, nothing starts and no event is raised.
            if (m_effect == null || s_uiBitmapCache == null)
            {
                return false;
            }

            // convert ui BitmapSource to gdi Bitmap
            m_effect.Data.GdiBitmap = EditOptConvertToGdiBitmap(s_uiBitmapCache);
            // A failed conversion raises Failed through the dispatcher before returning false.
            if (m_effect.Data.GdiBitmap == null)
            {
                _EditOptCallback(Failed);
                return false;
            }

            // default
            if (mode == EditOptRunMode.ThreadPool)
            {
                // In ThreadPool mode the effect runs synchronously on the calling thread, so
                // StartOperation returns only after _ExecuteOperation has run.
                _ExecuteOperation();
                return true;
            }

            // new thread;
            m_threadExe = new Thread(() =>
            {
                _ExecuteOperation();
            });

            m_threadExe.Name = "EditOperationThread";
            // A background thread does not keep the process alive, so a run still in progress ends
            // when the application exits.
            m_threadExe.IsBackground = true;
            m_threadExe.Start();
            return true;
        }

        public EditOptState GetState()
        {
            if (m_effect != null)
            {
                return m_effect.State;
            }
            return EditOptState.NotStart;
        }

        public OptResult GetResult()
        {
            if (m_effect == null)
            {
                return OptResult.Unkown;
            }
            return m_effect.Result;
        }

        // get bitmap after effect applied
        public BitmapSource GetUIBitmap()
        {
            // The output is returned only after a completed, successful run. Otherwise the caller
            // gets null, even when m_uiBitmapOutput still holds an older image.
            if (m_effect != null && m_effect.State == EditOptState.Completed && m_effect.Result == OptResult.S_SUCC)
            {
                return m_uiBitmapOutput;
            }
            return null;
        }


        public BitmapEffect Effect
        {
            get { return m_effect; }
            set { m_effect = value; }
        }


        public static void SetUIBitmapCache(BitmapSource uiBitmap)
        {
            // Because the field is static, the cache is replaced for every instance, including
            // ones already constructed but not yet started.
            s_uiBitmapCache = uiBitmap;
        }

        private void _ExecuteOperation()
        {
            // execute operation
            OptResult result = m_effect.Execute();

            // convert gdi bitmap to ui BitmapSource
            if (Application.Current != null)
            {
                // With no current WPF Application, the result is neither converted nor reported.
                // When there is one, Completed is raised after every execution, including failed
                // ones, so handlers must check e.Result. The conversion runs inside the dispatcher
                // delegate so the BitmapSource is created on the dispatcher's thread.
                PhoebeGlobalUtil.Invoke_s
                (
                    Application.Current.Dispatcher,
                    System.Windows.Threading.DispatcherPriority.Normal,
                    (ThreadStart)delegate()
                    {
                        // convert to ui bitmap
                        if (result == OptResult.S_SUCC)
                        {
                            m_uiBitmapOutput = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(m_effect.Data.GdiBitmap);
                        }
                        else
                        {
                            m_uiBitmapOutput = null;
                        }

                        // call back
                        _EditOptCallback(Completed);
                    }
                );
            }
        }
        /// <summary>
        /// Raises the given event on the application's dispatcher. An event with no subscribers
        /// arrives as null and is skipped, and nothing is raised when there is no current
        /// Application.
        /// </summary>
        private void _EditOptCallback(EditOperationDelegate callback)
        {
            if (callback == null)
            {
                return;
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s
                (
                    Application.Current.Dispatcher,
                    System.Windows.Threading.DispatcherPriority.Normal,
                    (ThreadStart)delegate()
                    {
                        EditOperationEventArgs e = new EditOperationEventArgs();
                        e.Result = m_effect.Result;
                        e.OutputBitmap = m_uiBitmapOutput;
                        callback(this, e);
                    }
                );
            }
        }

        private System.Drawing.Bitmap EditOptConvertToGdiBitmap(BitmapSource uiBitmap)
        {
            System.Drawing.Bitmap dstBitmap = PhoebeGlobalUtil.ConvertBitmapSourceToBitmap(uiBitmap);
            if (dstBitmap == null)
            {
                return null;
            }

            if (dstBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb ||
                dstBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb ||
                dstBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppPArgb ||
                dstBitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb)
            {
                // The converted copy replaces the first bitmap, which is then disposed so only one
                // GDI+ bitmap stays alive. If conversion fails, the original is disposed and null
                // is returned.
                System.Drawing.Bitmap convertedBitmap = PhoebeGlobalUtil.GdiBitmapConvertTo32Bpp(dstBitmap);
                if (convertedBitmap == null)
                {
                    dstBitmap.Dispose();
                    dstBitmap = null;
                    return null;
                }

                System.Drawing.Bitmap temp = dstBitmap;
                dstBitmap = convertedBitmap;
                temp.Dispose();
                temp = null;
            }

            return dstBitmap;
        }


        public event EditOperationDelegate Completed;
        public event EditOperationDelegate Failed;
    }
}
