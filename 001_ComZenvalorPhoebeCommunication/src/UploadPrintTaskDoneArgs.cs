/*
 * Post-args payload reporting one print upload task by its Guid string, with a flag for whether it
 * succeeded.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class UploadPrintTaskDoneArgs : DelegateBasePostArgs
    {
        public string m_sGuid;
        public bool m_bSuccess;

        public UploadPrintTaskDoneArgs(string sGuid, bool success)
        {
            m_sGuid = sGuid;
            m_bSuccess = success;
        }
    }
}
