namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// A photo to upload for printing, with the pixel size it is printed at.
    /// </summary>
    public class PrintUploadFileParam
    {
        public string sFilePath;
        public int iWidth;
        public int iHeight;
    }

    /// <summary>
    /// What an account is checked for before a print step.
    /// </summary>
    public enum AuthorityCheckOpType
    {
        PrintOP = 0,
        PrintPayOP = 1,
        PrintProjectState = 2
    }

    /// <summary>
    /// Why the purchase page of a print project could not be had.
    /// </summary>
    public enum PrintProjectPurchaseURLerrorType
    {
        ConnectTimeOut = 0,
        GetPurchaseInitError = 1,
        GetPurchaseURLError = 2,
        ScriptDataError = 3
    }

    /// <summary>
    /// Whether a print project talks to the print service without a logged-in account; kept as
    /// its int in the project's isAnonyCommuniwithPELVITIX, where 1 is the logged-in account
    /// (PrintProjectManager asks for its token) and an empty or "0" flag anonymous.
    /// </summary>
    public enum AnonyNetUser
    {
        YES = 0,
        NO = 1
    }
}
