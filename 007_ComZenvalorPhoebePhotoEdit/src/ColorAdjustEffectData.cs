/*
 * Carries the cyan, magenta and yellow amounts that BitmapColorAdjustEffect hands to
 * ColorAdjustOperation along with the inherited GdiBitmap.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
	internal class ColorAdjustEffectData : EffectData
	{
		public int Cyan;
		public int Magenta;
		public int Yellow;

		public ColorAdjustEffectData(int cyan,int magenta,int yellow)
		{
			Cyan=cyan;
			Magenta=magenta;
			Yellow=yellow;
		}
	}
}
