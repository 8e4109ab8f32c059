/*
 * Post-args payload carrying the user name of a successful login, stored unchanged by the
 * constructor.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class SuccessLoginUpdateMainWindowArgs : DelegateBasePostArgs
    {
        public string sUserName;

        public SuccessLoginUpdateMainWindowArgs(string userName)
        {
            sUserName = userName;
        }
    }
}
