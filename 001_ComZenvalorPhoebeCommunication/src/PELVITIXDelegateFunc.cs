/*
 * Declares the two callback shapes for communication results. The error form passes the guid, an
 * ErrorCode and the original RequestData. The response form passes the guid and ResponseData. Both
 * carry a tag.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class PELVITIXDelegateFunc
    {
        public PELVITIXDelegateFunc()
        { 
        }
        public delegate void PELVITIXCommuCallBackDelegate_Error(Guid GID, ErrorCode errCode, RequestData requestData, PELVITIXCommunicationCallbackTag tag);
        public delegate void PELVITIXCommuCallBackDelegate_Response(Guid GID, ResponseData responseData, PELVITIXCommunicationCallbackTag tag);
    }
}
