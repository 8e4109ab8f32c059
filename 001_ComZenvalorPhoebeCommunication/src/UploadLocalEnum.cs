/*
 * Classifies upload errors and declares an interface that handles errors in two cases: during a
 * transfer, with an ErrorCode, or at completion, with a ServerAPIStatus.
 */
using System;

namespace Com.Zenvalor.Phoebe.Communication
{
    public enum IsUploadTraningErrorEnum
    {
        NoError,
        Retry,
        FileForamt,
        UploadError
    }

    public interface INetAlbumErrorProcess
    {
        void ProcessTraningError(Guid guid, NetLink.BaseDataRequestToResponse baseDataRequestToResponse, PhoebeGlobal.ErrorCode errorCode);
        void ProcessTranCompletedError(Guid guid, NetLink.BaseDataRequestToResponse baseDataRequestToResponse, ServerAPI.ServerAPIStatus status);
    }
}
