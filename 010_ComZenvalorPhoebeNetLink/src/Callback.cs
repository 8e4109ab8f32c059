/*
 * Holds the per-request multicast delegates and invokes them with the request guid and m_sTag.
 * Callers add their handlers before the request runs. HttpProtocal.Transport calls the send and
 * receive delegates during the transfer and then either the error delegate or the response
 * delegate. Send and receive delegates can only be added; error and response delegates can also be
 * removed.
 */
using System;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.NetLink
{
    public delegate void NetCallBackDelegate_Response(Guid guid, ResponseData responseData, string sTag);
    public delegate void NetCallBackDelegate_Error(Guid guid, ErrorCode errorCode, RequestData requestData, string sTag);
    public delegate void NetCallBackDelegate_Trans(Guid guid, long doneBytes, long totalBytes, string sTag);

    /// <summary>
    /// The delegates one request reports to: send and receive progress, then one error or one response.
    /// m_sTag is handed to every delegate as its last argument.
    /// </summary>
    public class Callback
    {
        public string m_sTag;

        private NetCallBackDelegate_Trans m_sendDelegate;
        private NetCallBackDelegate_Trans m_revDelegate;
        private NetCallBackDelegate_Error m_errorDelegate;
        private NetCallBackDelegate_Response m_responseDelegate;

        public void AddSendDelegate(NetCallBackDelegate_Trans sendDelegate)
        {
            // += combines delegates, so adding the same handler twice makes it run twice on each
            // report.
            m_sendDelegate += sendDelegate;
        }

        public void AddRevDelegate(NetCallBackDelegate_Trans revDelegate)
        {
            m_revDelegate += revDelegate;
        }

        public void AddErrorDelegate(NetCallBackDelegate_Error errorDelegate)
        {
            m_errorDelegate += errorDelegate;
        }

        public void AddResponseDelegate(NetCallBackDelegate_Response responseDelegate)
        {
            m_responseDelegate += responseDelegate;
        }

        public void RemoveErrorDelegate(NetCallBackDelegate_Error errorDelegate)
        {
            // -= removes the last-added matching instance; removing a handler that was never added
            // leaves the list unchanged.
            m_errorDelegate -= errorDelegate;
        }

        public void RemoveResponseDelegate(NetCallBackDelegate_Response responseDelegate)
        {
            m_responseDelegate -= responseDelegate;
        }

        public void ExecuteSendDelegate(Guid guid, long doneBytes, long totalBytes)
        {
            // The field is read into a local once, so a handler removed on another thread between
            // the check and the call can't leave a null to invoke.
            NetCallBackDelegate_Trans d = m_sendDelegate;
            if (d != null)
            {
                d(guid, doneBytes, totalBytes, m_sTag);
            }
        }

        public void ExecuteRevDelegate(Guid guid, long doneBytes, long totalBytes)
        {
            NetCallBackDelegate_Trans d = m_revDelegate;
            if (d != null)
            {
                d(guid, doneBytes, totalBytes, m_sTag);
            }
        }

        public void ExecuteErrorDelegate(Guid guid, ErrorCode errorCode, RequestData requestData)
        {
            NetCallBackDelegate_Error d = m_errorDelegate;
            if (d != null)
            {
                d(guid, errorCode, requestData, m_sTag);
            }
        }

        public void ExecuteResponseDelegate(Guid guid, ResponseData responseData)
        {
            NetCallBackDelegate_Response d = m_responseDelegate;
            if (d != null)
            {
                d(guid, responseData, m_sTag);
            }
        }
    }
}
