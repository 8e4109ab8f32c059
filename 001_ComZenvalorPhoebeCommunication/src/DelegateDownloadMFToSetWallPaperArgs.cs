using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Local file path for the wallpaper; the flag marks a finished download.
    /// </summary>
    public class DelegateDownloadMFToSetWallPaperArgs : DelegateBasePostArgs
    {
        public string m_sFilePath;
        public bool m_IsSucceeded;

        public DelegateDownloadMFToSetWallPaperArgs(string sFilePath, bool isSucceeded)
        {
            m_sFilePath = sFilePath;
            m_IsSucceeded = isSucceeded;
        }
    }
}
