using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Local file path for the wallpaper; the error flag marks a failed download.
    /// </summary>
    public class DelegateDownloadMFToSetWallPaperArgs : DelegateBasePostArgs
    {
        public string m_sFilePath;
        public bool m_IsError;

        public DelegateDownloadMFToSetWallPaperArgs(string sFilePath, bool isError)
        {
            m_sFilePath = sFilePath;
            m_IsError = isError;
        }
    }
}
