/*
 * Holds the signed-in account's credentials and session token in static fields shared across the
 * process. It renews the token by logging in again once the token has aged. Reading token checks
 * the expiry under a lock. If the expiry has passed, it resets the event, starts a login whose
 * response goes to ResponseCallback, and waits up to 15 seconds for that callback to set the
 * event. A successful response is stored through the setter, which moves the expiry 12 hours
 * ahead.
 */
using System;
using System.Threading;

using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public static class AccountInfo
    {
        public static string m_sFullusername;
        public static string username;
        public static string password;

        public static ManualResetEvent m_clManualResetEvent = new ManualResetEvent(true);

        /// <summary>
        /// Starts at MaxValue, so Now minus it is negative and no renewal happens until a token has
        /// been set once.
        /// </summary>
        private static DateTime m_clDisableTime = DateTime.MaxValue;
        private static string m_sToken;
        private static object m_oLock = new object();

        public static string token
        {
            get
            {
                // If the lock is not taken within 15 seconds, the current token is returned
                // without any renewal.
                if (Monitor.TryEnter(m_oLock, 15000))
                {
                    if ((DateTime.Now - m_clDisableTime).TotalMilliseconds > 0)
                    {
                        m_clManualResetEvent.Reset();
                        Callback clCallback = new Callback();
                        clCallback.AddResponseDelegate(new NetCallBackDelegate_Response(ResponseCallback));
                        AccountProcess.Login(Guid.NewGuid(), clCallback);
                        m_clManualResetEvent.WaitOne(15000, false);
                    }
                    Monitor.Exit(m_oLock);
                }

                if (string.IsNullOrEmpty(m_sToken))
                {
                    PhoebeGlobalTrace.WriteMsgLog("AccountInfo.Token is empty", false);
                }
                return m_sToken;
            }

            set
            {
                m_sToken = value;
                m_clDisableTime = DateTime.Now.AddHours(12);
            }
        }



        public static void ResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            LoginResult clLoginResult = ServerAPILib.DecodeLogin(responseData);
            if (clLoginResult.Status == ServerAPIStatus.SUCCESS)
            {
                token = clLoginResult.Token;
            }

            // Set on failure too, so a waiting reader returns at once; the expiry then stays in
            // the past and the next read logs in again.
            m_clManualResetEvent.Set();
        }

        public static void CleanAll()
        {
            m_sFullusername = "";
            username = "";
            password = "";
            // Releases any reader blocked in the token getter.
            m_clManualResetEvent.Set();
            m_sToken = "";
        }

        private static bool m_bIsLoginSuccess = false;

        public static bool IsLoginIn()
        {
            return m_bIsLoginSuccess;
        }
        public static void SetIsLoginIn(bool isLogin)
        {
            m_bIsLoginSuccess = isLogin;
        }
    }
}
