/*
 * Carries the data of a login exchange. LoginDoneTag holds a request's guid, account full name and
 * password; LoginDoneArgs repeats those three and adds the token and ServerAPIStatus from the
 * reply; LoginErrorArgs pairs the guid with an ErrorCode. All three keep the guid as a string, the
 * one value they all share.
 */
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class LoginDoneTag : BaseDataRequestToResponse
    {
        public string m_sGuid;
        public string m_sAccountFullName;
        public string m_sAccountPsw;

        public LoginDoneTag(string sGuid, string sAccountFullName, string sAccountPsw)
        {
            m_sGuid = sGuid;
            m_sAccountFullName = sAccountFullName;
            m_sAccountPsw = sAccountPsw;
        }
    }

    public class LoginDoneArgs : DelegateBasePostArgs
    {
        public string m_sGuid;
        public string m_sAccountFullName;
        public string m_sAccountPsw;
        public string m_sToken;
        public ServerAPIStatus m_status;

        public LoginDoneArgs(string sGuid, string sAccountFullName, string sAccountPsw, string sToken, ServerAPIStatus status)
        {
            m_sGuid = sGuid;
            m_sAccountFullName = sAccountFullName;
            m_sAccountPsw = sAccountPsw;
            m_sToken = sToken;
            m_status = status;
        }
    }

    public class LoginErrorArgs : DelegateBasePostArgs
    {
        public string m_sGuid;
        /// <summary>
        /// Despite the s prefix, this holds an ErrorCode value rather than a string.
        /// </summary>
        public ErrorCode m_sErrorCode;

        public LoginErrorArgs(string sGuid, ErrorCode sErrorCode)
        {
            m_sGuid = sGuid;
            m_sErrorCode = sErrorCode;
        }
    }
}
