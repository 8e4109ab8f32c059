/*
 * Relays network transfer events to a Callback object and decides which failed requests go back
 * into a thread pool. Progress and response events pass straight through to the Callback's
 * delegates. ErrCallback treats uploads and Download separately from other request types. A file
 * transfer reported with Error_None, when its retry switch is on, is reported, then waits up to 30
 * seconds on a shared event, then is requeued. Other requests get one extra attempt on a business
 * error, tracked by TryAgain. The event, IsTrying and both retry switches are static, so every
 * instance shares them.
 */
using System;
using System.Threading;

using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.ThreadsManager
{
    public class NetControlCallback
    {
        /// <summary>
        /// Reset followed by WaitOne makes the retrying thread pause for up to 30 seconds. Set,
        /// from the cancel or disconnect branch, releases it early.
        /// </summary>
        public static ManualResetEvent m_clThreadSleep = new ManualResetEvent(false);
        /// <summary>
        /// True while a file-transfer retry is waiting. The disconnect branch reports an error only
        /// when this is set.
        /// </summary>
        public static bool IsTrying = false;
        /// <summary>
        /// When a switch is false, Error_None for that direction sends Error_CancelTrying instead
        /// of requeueing.
        /// </summary>
        private static bool m_bUploadTry = true;
        private static bool m_bDownloadTry = true;
        
        
        public static bool UploadTry
        {
            get
            {
                return m_bUploadTry;
            }
            set
            {
                m_bUploadTry = value;
            }
        }
        
        public static bool DownloadTry
        {
            get
            {
                return m_bDownloadTry;
            }
            set
            {
                m_bDownloadTry = value;
            }
        }
        
        private Callback m_callback;

        /// <summary>
        /// Every handler forwards its event through this stored object.
        /// </summary>
        public NetControlCallback(Callback callback)
        {
            m_callback = callback;        
        }
        
        public void TransCallback(Guid guid, long uploadBytes, long totalBytes, string sTag)
        {
            m_callback.ExecuteSendDelegate(guid, uploadBytes, totalBytes);
        }
        
        public void RcvCallback(Guid guid, long downloadBytes, long totalBytes, string sTag)
        {
            m_callback.ExecuteRevDelegate(guid, downloadBytes, totalBytes);
        }

        public void ErrCallback(Guid guid, ErrorCode errorCode, RequestData requestData, string sTag)
        {
            // Covers the single-file upload, all multi-part upload stages in both plain and Base64
            // form, and Download.
            if ((requestData.TransportType == TransType.UploadFile || 
                requestData.TransportType == TransType.InitMultiUpload ||
                requestData.TransportType == TransType.DoMultiUpload ||
                requestData.TransportType == TransType.CompleteMultiUpload ||
                requestData.TransportType == TransType.InitMultiUploadBase64 ||
                requestData.TransportType == TransType.DoMultiUploadBase64 ||
                requestData.TransportType == TransType.CompleteMultiUploadBase64 ||
                requestData.TransportType == TransType.Download))
            {
                if (errorCode == ErrorCode.Error_None)
                {
                    // Upload types check UploadTry, while Download checks DownloadTry. For
                    // example, a Download with DownloadTry false falls to the cancel branch.
                    if (((requestData.TransportType == TransType.UploadFile ||
                        requestData.TransportType == TransType.InitMultiUpload ||
                        requestData.TransportType == TransType.DoMultiUpload ||
                        requestData.TransportType == TransType.CompleteMultiUpload ||
                        requestData.TransportType == TransType.InitMultiUploadBase64 ||
                        requestData.TransportType == TransType.DoMultiUploadBase64 ||
                        requestData.TransportType == TransType.CompleteMultiUploadBase64) && m_bUploadTry) ||
                        (requestData.TransportType == TransType.Download && m_bDownloadTry))
                    {
                        IsTrying = true;
                        m_callback.ExecuteErrorDelegate(guid, errorCode, requestData);
                        // Resetting first ensures that an earlier Set cannot let the wait return
                        // at once. The thread handling the error blocks here for up to 30000 ms.
                        m_clThreadSleep.Reset();
                        m_clThreadSleep.WaitOne(30000, false);
                        if (requestData.TransportType == TransType.Download)
                        {
                            ThreadsManager.m_clDownloadThreadsPool.QueueAdd(requestData, true);
                        }
                        else
                        {
                            ThreadsManager.m_clUploadThreadsPool.QueueAdd(requestData, true);
                        }
                    }
                    else
                    {
                        // Clears the flag and sets the event, so a thread paused in the retry
                        // branch resumes immediately.
                        IsTrying = false;
                        m_clThreadSleep.Set();
                        m_callback.ExecuteErrorDelegate(guid, ErrorCode.Error_CancelTrying, requestData);
                    }
                }
                else if (errorCode == ErrorCode.Error_NetWorkDisconnect)
                {
                    // With no retry pending, a disconnect report for a file transfer is dropped
                    // without notifying the callback.
                    if (IsTrying)
                    {
                        IsTrying = false;
                        m_clThreadSleep.Set();
                        m_callback.ExecuteErrorDelegate(guid, errorCode, requestData);
                    }
                }
                else
                {
                    m_callback.ExecuteErrorDelegate(guid, errorCode, requestData);
                }
            }
            else if(errorCode != ErrorCode.Error_NetWorkDisconnect)
            {
                // TryAgain marks the single extra attempt as used, so a second ECH_BUSSINESS for
                // the same request goes to the error delegate.
                if(errorCode == ErrorCode.ECH_BUSSINESS && !requestData.TryAgain)
                {
                    if (requestData.TransportType == TransType.DownloadThumbnailByFileName
                        || requestData.TransportType == TransType.DownloadThumbnailByObjectName)
                    {
                        // Set before queueing, so the requeued copy cannot be retried again.
                        requestData.TryAgain = true;
                        ThreadsManager.m_clThumbnailDownloadThreadsPool.QueueAdd(requestData, true);
                    }
                    else if (requestData.TransportType == TransType.CommonGet)
                    {
                        requestData.TryAgain = true;
                        ThreadsManager.m_clOtherAPIThreadsPool.QueueAdd(requestData, true);
                    }
                    else if (requestData.TransportType == TransType.Download)
                    {
                        requestData.TryAgain = true;
                        ThreadsManager.m_clDownloadThreadsPool.QueueAdd(requestData, true);
                    }
                    else
                    {
                        // Request types with no retry pool are reported as ordinary errors.
                        m_callback.ExecuteErrorDelegate(guid, errorCode, requestData);
                    }
                }
                else
                {
                    m_callback.ExecuteErrorDelegate(guid, errorCode, requestData);
                }
            }
        }

        public void ResponseCallback(Guid guid, ResponseData responseData, string sTag)
        {
            m_callback.ExecuteResponseDelegate(guid, responseData);
        }
    }
}
