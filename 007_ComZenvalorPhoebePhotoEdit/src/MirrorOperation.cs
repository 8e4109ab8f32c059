/*
 * Flips a GDI+ Bitmap in place, either horizontally or vertically, through the native routine in
 * AlgorithmImportWrapper. ExecuteOperation locks the entire bitmap as 32-bit ARGB for reading and
 * writing. It then passes the pixel buffer address, the total byte count, the width and the bit
 * depth to the routine and unlocks the bitmap again. A null bitmap or any exception gives false.
 * The single-argument constructor leaves the mirror type at the enum's zero value until
 * SetArguments is called.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 水平/垂直翻转算法封装
    /// </summary>
    internal class MirrorOperation
    {
        /// <summary>
        /// 位图
        /// </summary>
        private Bitmap m_pBitmap;
        /// <summary>
        /// 翻转类型：0：水平(默认)； 1：垂直；
        /// </summary>
        private MirrorType m_tMirrorType;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="bitmap">输入位图</param>
        /// <param name="mirrorType">翻转类型</param>
        public MirrorOperation(Bitmap bitmap, MirrorType mirrorType)
        {
            m_pBitmap = bitmap;

            SetArguments(mirrorType);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="bitmap">输入位图</param>
        public MirrorOperation(Bitmap bitmap)
        {
            m_pBitmap = bitmap;
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="mirrorType">翻转类型：0：水平(默认)； 1：垂直；</param>
        public void SetArguments(MirrorType mirrorType)
        {
            m_tMirrorType = mirrorType;
        }

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <returns>操作是否成功</returns>
        public bool ExecuteOperation()
        {
            bool result = false;
            if (null != m_pBitmap)
            {
                try
                {
                    // Asking for Format32bppArgb makes GDI+ give a buffer in that layout whatever
                    // the stored format is, which matches the bit depth of 32 passed below.
                    // ReadWrite makes GDI+ write the changed pixels back when the bitmap is
                    // unlocked.
                    BitmapData bmpData = m_pBitmap.LockBits(
                        new Rectangle(0, 0, m_pBitmap.Width, m_pBitmap.Height),
                        ImageLockMode.ReadWrite,
                        PixelFormat.Format32bppArgb);

                    // Buffer size is Height × Stride. For example, 100×50 pixels at 4 bytes each
                    // gives a stride of 400 and a size of 50 × 400 = 20000 bytes.
                    result = AlgorithmImportWrapper.Mirror(bmpData.Scan0, bmpData.Height * bmpData.Stride, bmpData.Width,
                                                32, m_tMirrorType);
                    m_pBitmap.UnlockBits(bmpData);

                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
