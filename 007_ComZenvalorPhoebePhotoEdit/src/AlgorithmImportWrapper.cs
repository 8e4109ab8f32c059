using System;
using System.Runtime.InteropServices;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// P/Invoke signatures for native image routines. Each call takes a raw pixel buffer with its
    /// byte size, width in pixels and bits per pixel; these must describe the same buffer, since
    /// the native code cannot check them. Most return false on failure.
    /// </summary>
    public class AlgorithmImportWrapper
    {
        #region EFFECT
        //调整亮度,Gamma算法
        [DllImport("NEImageLibrary")]
        public static extern bool AdjustBrightnessUsingGamma(IntPtr buf,Int32 size,Int32 widthPixels, 
            Int32 bitCount, Int32 blackThreshold, Int32 whiteThreshold, Double gamma);


        //调整CMYK颜色
        [DllImport("NEImageLibrary")]
        public static extern bool AdjustColorUsingCMYK(IntPtr buf, Int32 size, Int32 widthPixels,
            Int32 bitCount, Int32 cyan, Int32 magenta, Int32 yellow);


        //自动白平衡处理
        [DllImport("NEImageLibrary")]
        public static extern bool AutoWhiteBalance(IntPtr buf,Int32 size,Int32 widthPixels,
            Int32 bitCount);


        //单通道调整颜色，Gamma算法
        [DllImport("NEImageLibrary")]
        public static extern bool AdjustColorUsingGamma(IntPtr buf, Int32 size, Int32 widthPixels,
            Int32 bitCount, ChannelType cType, Int32 blackThreshold, Int32 whiteThreshold, Double gamma);


        //生成直方图数据
        [DllImport("NEImageLibrary")]
        public static extern IntPtr GetImageHistogram(IntPtr buf, Int32 size, Int32 widthPixels,
            Int32 bitCount);


        //图像混合
        [DllImport("NEImageLibrary")]
        public static extern bool ImageBlend(IntPtr dstBuf,Int32 dstSize,Int32 dstWidthPixels,
            Int32 dstBitCount,IntPtr srcBuf,Int32 srcSize,Int32 srcWidthPixels,Int32 srcBitCount,
            Int32 x,Int32 y,Int32 width,Int32 height,Double alpha);


        //图像镜像处理
        [DllImport("NEImageLibrary")]
        public static extern bool Mirror(IntPtr dstBuf, Int32 dstSize, Int32 dstWidthPixels,
            Int32 dstBitCount, MirrorType mirrorType);
        #endregion

        #region Edit
        //剪切图像操作:剪切出目标图像
        [DllImport("NEImageLibrary")]
        public static extern bool Clip(IntPtr srcBuf,Int32 size,Int32 widthPixels,Int32 bitCount,
            IntPtr detBuf,Int32 detSize,Int32 detWidthPixels,Int32 startX,Int32 startY);
        #endregion
    }
}
