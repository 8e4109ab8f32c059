/*
 * Applies a brightness adjustment to an effect's bitmap. It passes the black threshold, white
 * threshold and gamma to a BrightnessAdjustOperation, then maps that operation's boolean outcome
 * onto an OptResult.
 */
#region Using directives


#endregion

namespace Com.Zenvalor.Phoebe.PhotoEdit.Manage
{
    class BitmapBrightnessAdjustEffect : BitmapEffect
    {
        public BitmapBrightnessAdjustEffect(BrightnessAdjustEffectData data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Returns E_FAIL without running anything when the argument is null, the stored settings
        /// are not brightness data, or no bitmap is attached.
        /// </summary>
        protected override void EffectProcess(ref EffectData data, out OptResult result)
        { 
            if(data == null || !(this.Data is BrightnessAdjustEffectData) || data.GdiBitmap == null)
            {
                result = OptResult.E_FAIL;
                return;
            }
            BrightnessAdjustEffectData brightnessData = data as BrightnessAdjustEffectData;
            BrightnessAdjustOperation brightnessOpt = new BrightnessAdjustOperation(brightnessData.GdiBitmap, brightnessData.BlackThreshold, brightnessData.WhiteThreshold, brightnessData.Gamma);
            if(brightnessOpt.ExecuteOperation())
            {
                result = OptResult.S_SUCC;
            }
            else
            {
                result = OptResult.E_FAIL;
            }
            return;
        }
    }
}
