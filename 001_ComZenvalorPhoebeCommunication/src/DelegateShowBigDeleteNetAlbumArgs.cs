/*
 * Post-args payload that pairs a photo ID with an error flag; the constructor sets both once.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class DelegateShowBigDeleteNetAlbumArgs : DelegateBasePostArgs
    {
        public long m_PhotoID;
        public bool m_IsError;

        public DelegateShowBigDeleteNetAlbumArgs(long photoID, bool isError)
        {
            m_PhotoID = photoID;
            m_IsError = isError;
        }
    }
}
