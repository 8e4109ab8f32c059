/*
 * Post-args payload naming a local file path and the Guid string of its folder.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class ViewLocalPhotosArgs : DelegateBasePostArgs
    {
        public string sFilePath;
        public string sFolderGuid;

        public ViewLocalPhotosArgs(string filePath, string sGuid)
        {
            sFilePath = filePath;
            sFolderGuid = sGuid;
        }
    }
}
