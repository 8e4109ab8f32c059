/*
 * Builds login and logout requests from the shared AccountInfo credentials and hands them to
 * ThreadsManager.OtherAPI. The caller's Callback goes into the encoder and receives the outcome.
 * When encoding yields null, both methods return silently without calling that callback.
 */
using System;


using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 构造账户流程：登录、登出
    /// </summary>
    public class AccountProcess
    {
        /// <summary>
        /// 登录
        /// </summary>
        public static void Login(Guid clGuid,Callback clLoginCallback)
        { 
            RequestData tempData = ServerAPI.ServerAPILib.EncodeLogin(clGuid,clLoginCallback, AccountInfo.username, AccountInfo.password);
            if (tempData == null)
            {
                return;
            }

            // Keeps the reply body in memory instead of saving it to a file; no ResponseFile is
            // set on this request.
            tempData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(tempData);
        }

        /// <summary>
        /// 登出
        /// </summary>
        public static void Logout(Guid clGuid, Callback clLogoutCallback)
        {
            RequestData tempData = ServerAPI.ServerAPILib.EncodeLogout(clGuid, clLogoutCallback, AccountInfo.token);
            if (tempData == null)
            {
                return;
            }

            tempData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(tempData);
        }
    }
}
