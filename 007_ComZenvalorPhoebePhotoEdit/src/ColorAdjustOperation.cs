/*
 * Applies cyan, magenta and yellow adjustments to a GDI+ bitmap in place. The bitmap is given at
 * construction. The three amounts come from the first constructor or from a later SetArguments
 * call; with the one-argument constructor they stay 0 until SetArguments runs. ExecuteOperation
 * locks the whole bitmap as 32-bit ARGB and passes the locked pixel buffer to
 * AlgorithmImportWrapper.AdjustColorUsingCMYK.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{

    class ColorAdjustOperation
    {
        private Bitmap m_pBitmap;
        private int m_iCyan;
        private int m_iMagenta;
        private int m_iYellow;

        public ColorAdjustOperation(Bitmap bitmap, int cyan, int magenta, int yellow)
        {
            m_pBitmap = bitmap;
            SetArguments(cyan,magenta,yellow);
        }

        public ColorAdjustOperation(Bitmap bitmap)
        {
            m_pBitmap = bitmap;
        }

        /// <summary>
        /// Set the parameter for operation
        /// </summary>
        /// <param name="cyan"></param>
        /// <param name="magenta"></param>
        /// <param name="yellow"></param>
        public void SetArguments(int cyan, int magenta, int yellow)
        {
            m_iCyan = cyan;
            m_iMagenta = magenta;
            m_iYellow = yellow;
        }

        public bool ExecuteOperation()
        {
            bool isSucceed = false;
            if (m_pBitmap != null)
            {
                try
                {
                    BitmapData srcImageData = m_pBitmap.LockBits(new System.Drawing.Rectangle(0,0, m_pBitmap.Width,m_pBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                    // The length passed is Height × Stride bytes, so 100 rows with a 400-byte
                    // stride give 40000. The 32 is the bits per pixel of the locked format.
                    isSucceed = AlgorithmImportWrapper.AdjustColorUsingCMYK(srcImageData.Scan0, srcImageData.Height * srcImageData.Stride, srcImageData.Width, 32, m_iCyan, m_iMagenta, m_iYellow);

                    m_pBitmap.UnlockBits(srcImageData);
                }
                catch (Exception)
                {
                    // Any exception from locking or from the adjustment turns the result into
                    // false, the same as a null bitmap.
                    isSucceed = false;
                }
            }
            return isSucceed;
        }
    }
}
