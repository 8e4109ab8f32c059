/*
 * Declares the two ways a photo is added when printing: normal or extra.
 */
using Com.Zenvalor.Phoebe.FManager;
using System.Windows;
using Com.Zenvalor.Phoebe.PhotoEdit;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 打印的时候添加图片的类型
    /// </summary>
    public enum PrintAddPhotoEnum
    {
        NormalAdd,
        ExtraAdd
    }
}
