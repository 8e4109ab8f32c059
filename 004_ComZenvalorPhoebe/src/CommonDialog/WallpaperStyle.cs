/*
 * Lists the three wallpaper layouts: stretched, centered or tiled.
 */
namespace Com.Zenvalor.Phoebe.CommonDialog
{
    /// <summary>
    /// wallpaper显示方式的枚举
    /// </summary>
    public enum WallpaperStyle
    {
        Strech,
        Center,
        Tile
    }
}
