/*
 * Performs a clip as a bitmap effect. EffectProcess passes the source bitmap, the ClipBitmap and
 * the X, Y, Width and Height values from ClipEffectData to a ClipOperation. On success it swaps
 * data.GdiBitmap for the clipped image and reports S_SUCC, and otherwise reports E_FAIL.
 */
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit.Manage
{
	internal class BitmapClipEffect : BitmapEffect
	{
		public BitmapClipEffect(ClipEffectData data)
		{
			m_Data=data;
		}

		// 实现父类的处理过程
		protected override void EffectProcess(ref EffectData data,out OptResult result)
		{
			// If any check fails, it returns E_FAIL before an operation is built and leaves
			// data.GdiBitmap as it was.
			if(null==data || !(Data is ClipEffectData)|| data.GdiBitmap == null)
			{
				result=OptResult.E_FAIL;
				return;
			}

			ClipEffectData realData=(data as ClipEffectData);
			ClipOperation oper=new ClipOperation(realData.GdiBitmap,realData.ClipBitmap,realData.X,realData.Y,realData.Width,realData.Height);

			if(oper.ExecuteOperation())
			{
				// The clipped bitmap becomes the effect's output.
				data.GdiBitmap=oper.GetClippedImage();
				result=OptResult.S_SUCC;
			}
			else
			{
				result=OptResult.E_FAIL;
			}
		}
	}
}
