/*
 * Post-args payload carrying one album description string, stored unchanged.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class ShowAlbumDescArgs : DelegateBasePostArgs
    {
        public string sDesc;

        public ShowAlbumDescArgs(string desc)
        {
            sDesc = desc;
        }
    }
}
