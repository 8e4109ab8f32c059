/*
 * Holds the settings for a brightness adjustment: a black threshold, a white threshold and a gamma
 * value.
 */
#region Using directives

using System;

#endregion

namespace Com.Zenvalor.Phoebe.PhotoEdit.Manage
{
    class BrightnessAdjustEffectData : EffectData
    {
        public int BlackThreshold;

        public int WhiteThreshold = 255;

        public Double Gamma = 1.0;

        /// <summary>
        /// The constructor always replaces the 255 and 1.0 field defaults, and gamma arrives as an
        /// int, so it can only be set to whole numbers here.
        /// </summary>
        public BrightnessAdjustEffectData(int blackThreshold, int whiteThreshold, int gamma)
        {
            this.BlackThreshold = blackThreshold;
            this.WhiteThreshold = whiteThreshold;
            this.Gamma = gamma;
        }
    }
}
