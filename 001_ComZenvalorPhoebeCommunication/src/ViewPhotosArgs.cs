/*
 * Post-args payload carrying one file path for photo viewing.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class ViewPhotosArgs : DelegateBasePostArgs
    {
        public string sFilePath;

        public ViewPhotosArgs(string filePath)
        {
            sFilePath = filePath;
        }
    }
}
