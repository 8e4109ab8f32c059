/*
 * Wraps a CleanPhotosShowArgs in a DelegateBasePostArgs subclass so it can be passed to post-args
 * callbacks.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class DelegateClearPhotoShowArgs : DelegateBasePostArgs
    {
        public CleanPhotosShowArgs m_ClearPhotosShowArgs;

        public DelegateClearPhotoShowArgs(CleanPhotosShowArgs args)
        {
            m_ClearPhotosShowArgs = args;
        }
    }
}
