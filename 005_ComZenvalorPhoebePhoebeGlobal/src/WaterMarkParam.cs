/*
 * Carries a watermark's type and its text or image path, with no behaviour.
 */
namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    public class WaterMarkParam
    {
        //不同的作用类型
        public WATERMARKTYPE WatermarkType;

        //图片 或者 字符串
        public string WordOrPicPath;

        /// <summary>
        /// Sets nothing, so the path starts null and the type holds its zero value.
        /// </summary>
        public WaterMarkParam()
        {
        }
    }
}
