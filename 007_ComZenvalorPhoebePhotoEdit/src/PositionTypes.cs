using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// The constraint limits event data to RoutedEventArgs or a subclass of it.
    /// </summary>
    public delegate void PhotoEventHandler<TRoutedEventArgs>(object sender, TRoutedEventArgs e) where TRoutedEventArgs : RoutedEventArgs;

    /// <summary>
    /// 镜像类型
    /// </summary>
    public enum MirrorType
    {
        /// <summary>
        /// 无
        /// </summary>
        NONE,
        /// <summary>
        /// 垂直镜像
        /// </summary>
        Vertical,
        /// <summary>
        /// 水平镜像
        /// </summary>
        Horizontal
    }
    /// <summary>
    /// 照片编辑操作类型
    /// </summary>
    public enum PhotoEditOptTypes
    {
        /// <summary>
        /// 旋转
        /// </summary>
        ROTATE,
        /// <summary>
        /// 裁剪
        /// </summary>
        CROP,
        /// <summary>
        /// 大小
        /// </summary>
        SIZE,
        /// <summary>
        /// 亮度
        /// </summary>
        LIGHT,
        /// <summary>
        /// 色彩
        /// </summary>
        COLOR,
        /// <summary>
        /// 磨皮
        /// </summary>
        SKIN,
        /// <summary>
        /// 文字
        /// </summary>
        TEXT,
        /// <summary>
        /// 水印
        /// </summary>
        WATERMARK,
        /// <summary>
        /// 特效
        /// </summary>
        PHOTOEFFECT
    }

    /// <summary>
    /// RGB_Channel is pinned to 0 so the combined channel is the default value; R, G and B follow
    /// as 1, 2 and 3.
    /// </summary>
    public enum ChannelType
    {
        RGB_Channel = 0,
        R_Channel,
        G_Channel,
        B_Channel
    }

    /// <summary>
    /// Quick colour presets for common lighting conditions. Their order sets their underlying
    /// values, so reordering changes any stored or compared value.
    /// </summary>
    public enum QuickColorEnum
    {
        SUN,
        SHADOW,
        INCANDESCENTLAMP,
        FLUORESCENTLAMP,
        FLASH,
        CLOUDY
    }

    /// <summary>
    /// FORTH sits between FOURTH and SIXTH as the fifth preset; keep these names as they stand,
    /// since code may refer to them.
    /// </summary>
    public enum QuickSkinEnum
    {
        FIRST,
        SECOND,
        THIRD,
        FOURTH,
        FORTH,
        SIXTH
    }

    /// <summary>
    /// Light presets use the same six names and order as the skin presets.
    /// </summary>
    public enum QuickLightEnum
    {
        FIRST,
        SECOND,
        THIRD,
        FOURTH,
        FORTH,
        SIXTH
    }

    /// <summary>
    /// Quick effect presets, numbered from 0 in the order listed.
    /// </summary>
    public enum QuickPhotoEffectEnum
    {
        JAPANESE,
        CLASSICLOMO,
        CONVERT,
        DREAM,
        OLD,
        RETRO
    }
}
