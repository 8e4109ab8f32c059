/*
 * Wraps MirrorOperation as a BitmapEffect. MirrorEffectData carries the mirror type alongside the
 * GDI+ bitmap, and EffectProcess runs a MirrorOperation on that bitmap, mapping its boolean
 * outcome to S_SUCC or E_FAIL.
 */
namespace Com.Zenvalor.Phoebe.PhotoEdit.Manage
{
    class MirrorEffectData : EffectData
    {
        // mirror type
        public MirrorType TMirrorType;

        public MirrorEffectData(MirrorType mirrorType)
        {
            TMirrorType = mirrorType;
        }
    };

    class BitmapMirrorEffect : BitmapEffect
    {
        public BitmapMirrorEffect(MirrorEffectData data)
        {
            m_Data = data;
        }

        override protected void EffectProcess(ref EffectData data, out OptResult result)
        {
            // A missing data object, effect data of another type, or a missing GDI+ bitmap fails
            // without running any operation.
            if (data == null || !(this.Data is MirrorEffectData) || data.GdiBitmap == null)
            {
                result = OptResult.E_FAIL;
                return;
            }

            MirrorEffectData mirrorEffectData = data as MirrorEffectData;
            MirrorOperation mirrorOperation = new MirrorOperation(mirrorEffectData.GdiBitmap, mirrorEffectData.TMirrorType);
            if (mirrorOperation.ExecuteOperation())
            {
                result = OptResult.S_SUCC;
                return;
            }

            result = OptResult.E_FAIL;
        }
    };
}
