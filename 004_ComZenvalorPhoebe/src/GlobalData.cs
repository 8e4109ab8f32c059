/*
 * Holds two static flags recording whether the options window and the about window are open, plus
 * a change-notification event whose empty default handler lets it be raised without subscribers.
 */
using System.ComponentModel;

namespace Com.Zenvalor.Phoebe
{
    public class GlobalData : INotifyPropertyChanged
    {
        //操作选项窗口是否已存在。
        public static bool s_bIsOptionsSetWinExists = false;

        //关于照片圈窗口是否已存在。
        public static bool s_bIsAboutWinExists = false;

        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        private void RaisePropetyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }//end RaisePropetyChanged(string propertyName)
    }//end class GlobalData
}
