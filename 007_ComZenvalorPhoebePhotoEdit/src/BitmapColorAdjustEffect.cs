/*
 * Applies a cyan, magenta and yellow colour adjustment as a bitmap effect. EffectProcess takes the
 * three amounts and the bitmap from the effect data and passes them to a ColorAdjustOperation. It
 * then turns that operation's boolean outcome into S_SUCC or E_FAIL.
 */
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
	internal class BitmapColorAdjustEffect : BitmapEffect
	{
		public BitmapColorAdjustEffect(ColorAdjustEffectData data)
		{
			m_Data=data;
		}

		// 实现父类的处理过程
		protected override void EffectProcess(ref EffectData data,out OptResult result)
		{
			if(null==data || !(Data is ColorAdjustEffectData) || data.GdiBitmap == null)
			{
				result=OptResult.E_FAIL;
				return;
			}

			ColorAdjustEffectData realData=(data as ColorAdjustEffectData);
			ColorAdjustOperation oper=new ColorAdjustOperation(realData.GdiBitmap,realData.Cyan,realData.Magenta,realData.Yellow);

			// Unlike the clip effect, data.GdiBitmap is not reassigned here, and a successful run
			// only sets the result code.
			if(oper.ExecuteOperation())
			{
				result=OptResult.S_SUCC;
			}
			else
			{
				result=OptResult.E_FAIL;
			}
		}
	}
}
