/*
 * Holds the rectangle values X, Y, Width and Height and a ClipBitmap, which BitmapClipEffect
 * passes to ClipOperation together with the inherited GdiBitmap.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Drawing;

namespace Com.Zenvalor.Phoebe.PhotoEdit.Manage
{
	internal class ClipEffectData : EffectData
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public Bitmap ClipBitmap;

		public ClipEffectData(int x,int y,int width, int height,Bitmap bitmap)
		{
			X=x;
			Y=y;
			Width=width;
			Height=height;
			ClipBitmap=bitmap;
		}
	}
}
