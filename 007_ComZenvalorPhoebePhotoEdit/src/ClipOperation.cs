/*
 * Copies a rectangular region out of a source GDI+ bitmap into a newly created 32-bit ARGB bitmap,
 * using the native AlgorithmImportWrapper.Clip routine. The region's top-left corner and size are
 * set by the six-argument constructor or by SetArguments. ExecuteOperation creates the output at
 * that size, and GetClippedImage returns it afterwards.
 */
using System;
using System.Drawing;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    class ClipOperation
    {
        public ClipOperation(Bitmap srcBitmap, Bitmap dstBitmap)
        {
            m_pSrcBitmap = srcBitmap;
            m_pDstBitmap = dstBitmap;
        }

        public ClipOperation(Bitmap srcBitmap, Bitmap dstBitmap, int x, int y, int width, int height)
        {
            m_pSrcBitmap = srcBitmap;
            m_pDstBitmap = dstBitmap;
            SetArguments(x, y, width, height);
        }

        public void SetArguments(int x, int y, int width, int height)
        {
            m_iX = x;
            m_iY = y;
            m_iWidth = width;
            m_iHeight = height;
        }

        public bool ExecuteOperation()
        {
            bool bRes = false;
            if (m_pDstBitmap != null && m_pSrcBitmap != null)
            {
                System.Drawing.Imaging.BitmapData srcBitmapData = null;
                try
                {
                    srcBitmapData = m_pSrcBitmap.LockBits(new Rectangle(0, 0, m_pSrcBitmap.Width, m_pSrcBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    // The destination given to the constructor is replaced here by a new bitmap of
                    // m_iWidth by m_iHeight, so GetClippedImage returns this new bitmap rather
                    // than the one passed in. A zero or negative size makes the Bitmap constructor
                    // throw, and the catch turns that into false.
                    m_pDstBitmap = new Bitmap(m_iWidth, m_iHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    System.Drawing.Imaging.BitmapData dstBitmapData = m_pDstBitmap.LockBits(new Rectangle(0, 0, m_pDstBitmap.Width, m_pDstBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    bRes = AlgorithmImportWrapper.Clip(srcBitmapData.Scan0, srcBitmapData.Height * srcBitmapData.Stride, srcBitmapData.Width, 32, dstBitmapData.Scan0, dstBitmapData.Height * dstBitmapData.Stride, dstBitmapData.Width, m_iX, m_iY);
                    m_pDstBitmap.UnlockBits(dstBitmapData);
                }
                catch(Exception)
                {
                    bRes = false;
                }
                finally
                {
                    // The finally block unlocks the source whether or not the copy threw. It does
                    // so only when LockBits had succeeded and set srcBitmapData.
                    if (srcBitmapData != null)
                    {
                        m_pSrcBitmap.UnlockBits(srcBitmapData);
                    }
                }
            }
            return bRes;
        }

        public Bitmap GetClippedImage()
        {
            return m_pDstBitmap;
        }

        private Bitmap m_pSrcBitmap;
        private Bitmap m_pDstBitmap;
        private int m_iX;
        private int m_iY;
        private int m_iWidth;
        private int m_iHeight;
    };
}
