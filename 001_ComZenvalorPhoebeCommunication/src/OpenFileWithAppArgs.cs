/*
 * Post-args payload naming an application, a file path and an open path, all stored exactly as the
 * constructor receives them.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class OpenFileWithAppArgs : DelegateBasePostArgs
    {
        public string sApp;
        public string sFilePath;
        public string sOpenPath;

        public OpenFileWithAppArgs(string app, string filePath, string openPath)
        {
            sApp = app;
            sFilePath = filePath;
            sOpenPath = openPath;
        }
    }
}
