/*
 * Adjusts a GDI+ bitmap's brightness by handing its locked pixel buffer to the native
 * AlgorithmImportWrapper.AdjustBrightnessUsingGamma routine, along with black and white thresholds
 * and a gamma value. The arguments come either from the four-argument constructor or from
 * SetArguments after the one-argument constructor. ExecuteOperation then works on the bitmap held
 * since construction.
 */
using System;
using System.Drawing;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    class BrightnessAdjustOperation
    {
        private Bitmap m_pBitmap;
        /// <summary>
        /// With the one-argument constructor and no SetArguments call, the thresholds stay at 0 and
        /// 255 and gamma stays at 1.0.
        /// </summary>
        private int m_iBlackThreshold;
        private int m_iWhiteThreshold = 255;
        private double m_dGamma = 1.0;

        public BrightnessAdjustOperation(Bitmap bitmap, int blackThreshold, int whiteThreshold, double gamma)
        {
            m_pBitmap = bitmap;
            SetArguments(blackThreshold, whiteThreshold, gamma);
        }

        public BrightnessAdjustOperation(Bitmap bitmap)
        {
            m_pBitmap = bitmap;
        }

        public void SetArguments(int blackThreshold, int whiteThreshold, double gamma)
        {
            m_iBlackThreshold = blackThreshold;
            m_iWhiteThreshold = whiteThreshold;
            m_dGamma = gamma;
        }

        public bool ExecuteOperation()
        {
            bool bRes = false;
            if (m_pBitmap != null)
            {
                try
                {
                    // Locking as Format32bppArgb gives 4 bytes per pixel, which matches the 32
                    // passed as bit depth. The length passed is Height * Stride; for example, 100
                    // rows with a stride of 400 give 40000 bytes.
                    System.Drawing.Imaging.BitmapData bitmapData = m_pBitmap.LockBits(new Rectangle(0, 0, m_pBitmap.Width, m_pBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    bRes = AlgorithmImportWrapper.AdjustBrightnessUsingGamma(bitmapData.Scan0, bitmapData.Height * bitmapData.Stride, bitmapData.Width, 32, m_iBlackThreshold, m_iWhiteThreshold, m_dGamma);
                    m_pBitmap.UnlockBits(bitmapData);
                }
                catch (Exception)
                {
                    // Any exception, such as one from LockBits or from the native call, makes the
                    // operation report false.
                    bRes = false;
                }
            }
            return bRes;
        }
    };
}
