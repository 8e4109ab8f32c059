/*
 * Post-args payload pairing a DownloadRequestToResponseData with a download path. Despite the s
 * prefix, sData holds that object, not a string.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class RightDownloadBigPhotoProcessArgs : DelegateBasePostArgs
    {
        public DownloadRequestToResponseData sData;
        public string sDownloadPath;

        public RightDownloadBigPhotoProcessArgs(DownloadRequestToResponseData data, string downloadPath)
        {
            sData = data;
            sDownloadPath = downloadPath;
        }
    }
}
