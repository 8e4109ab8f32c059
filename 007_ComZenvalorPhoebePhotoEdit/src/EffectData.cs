/*
 * Abstract effect input carrying a GDI+ bitmap reachable only within this assembly.
 */
using System.Drawing;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public abstract class EffectData
    {
        internal Bitmap GdiBitmap;
    }
}
