/*
 * Blends a source GDI+ bitmap into a destination bitmap through the native
 * AlgorithmImportWrapper.ImageBlend routine, with both bitmaps locked as 32-bit ARGB buffers. The
 * position, size and alpha weight come from the seven-argument constructor or from SetArguments.
 * ExecuteOperation passes them along with both buffers and returns the native result, or false on
 * any exception or null bitmap.
 */
using System;
using System.Drawing;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    class ImageBlendOperation
    {
        // @bitmap that need blend
        private Bitmap m_pDstBitmap;

        // @bitmap that will be blended
        private Bitmap m_pSrcBitmap;

        // tl of dst bitmap
        private int m_iX;
        private int m_iY;

        // size to blend
        private int m_iWidth;
        private int m_iHeight;

        // weight used to blend bitmap
        private double m_dAlpha;

        /// <summary>
        /// With this constructor and no SetArguments call, the position, size and alpha all stay 0
        /// and are passed to the native routine unchanged.
        /// </summary>
        public ImageBlendOperation(Bitmap dstBitmap, Bitmap srcBitmap)
        {
            m_pDstBitmap = dstBitmap;
            m_pSrcBitmap = srcBitmap;
        }

        public ImageBlendOperation(Bitmap dstBitmap, Bitmap srcBitmap, int x, int y, int width, int height, double alpha)
        {
            m_pDstBitmap = dstBitmap;
            m_pSrcBitmap = srcBitmap;

            SetArguments(x, y, width, height, alpha);
        }

        public void SetArguments(int x, int y, int width, int height, double alpha)
        {
            m_iX = x;
            m_iY = y;
            m_iWidth = width;
            m_iHeight = height;
            m_dAlpha = alpha;
        }

        public bool ExecuteOperation()
        {
            bool bRes = false;
            if (m_pDstBitmap != null && m_pSrcBitmap != null)
            {
                try
                {
                    // The destination is locked first and the source second, both ReadWrite for
                    // the duration of the call. Each buffer length passed is Height * Stride
                    // bytes.
                    System.Drawing.Imaging.BitmapData dstBitmapData = m_pDstBitmap.LockBits(new Rectangle(0, 0, m_pDstBitmap.Width, m_pDstBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    System.Drawing.Imaging.BitmapData srcBitmapData = m_pSrcBitmap.LockBits(new Rectangle(0, 0, m_pSrcBitmap.Width, m_pSrcBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    bRes = AlgorithmImportWrapper.ImageBlend(dstBitmapData.Scan0, dstBitmapData.Height * dstBitmapData.Stride, dstBitmapData.Width, 32,
                                                        srcBitmapData.Scan0, srcBitmapData.Height * srcBitmapData.Stride, srcBitmapData.Width, 32, m_iX, m_iY,
                                                        m_iWidth, m_iHeight, m_dAlpha);

                    m_pDstBitmap.UnlockBits(dstBitmapData);
                    m_pSrcBitmap.UnlockBits(srcBitmapData);
                }
                catch(Exception)
                {
                    bRes = false;
                }
            }
            return bRes;
        }
    };
}
