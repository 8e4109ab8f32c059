/*
 * Post-args payload carrying a single selected collection name, stored unchanged by the
 * constructor.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class SelectedCollectionNameArgs : DelegateBasePostArgs
    {
        public string sSelectedCollectionName;

        public SelectedCollectionNameArgs(string selectedCollectionName)
        {
            sSelectedCollectionName = selectedCollectionName;
        }
    }
}
