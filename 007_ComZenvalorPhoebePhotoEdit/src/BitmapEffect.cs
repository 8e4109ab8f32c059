/*
 * Wraps one image modification. A subclass supplies EffectProcess, and Execute marks the state
 * Processing, runs it on the stored EffectData, marks it Completed and keeps the result for the
 * Result property.
 */
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// each modification is represented by a effect.
    /// </summary>
    public abstract class BitmapEffect
    {
        protected abstract void EffectProcess(ref EffectData data, out OptResult result);
        #region data member
        EditOptState m_State;
        protected EffectData m_Data;
        OptResult m_Result;
        #endregion

        /// <summary>
        /// Leaves m_Data null until a subclass assigns it.
        /// </summary>
        protected BitmapEffect() { }

        public BitmapEffect(EffectData data)
        {
            this.m_Data = data;
        }
        public EditOptState State
        {
            get
            {
                return this.m_State;
            }
        }

        public EffectData Data
        {
            get
            {
                return this.m_Data;
            }
        }

        public OptResult Result
        {
            get
            {
                return this.m_Result;
            }
        }

        public OptResult Execute()
        {
            m_State = EditOptState.Processing;
            // The data is passed by ref, so a subclass may replace it, and Data then returns the
            // replacement.
            EffectProcess(ref m_Data, out m_Result);
            m_State = EditOptState.Completed;
            return m_Result;
        }
    }
}
