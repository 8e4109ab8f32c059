/*
 * Sends one request over the HTTP link: it wraps the request's callback so the link's send,
 * receive, error and response events reach it, then hands the guid, the request and these
 * callbacks to the HTTP protocol object.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.ThreadsManager
{
    public class NetController
    {
        static public bool NetControl(Guid guid, RequestData requestData)
        {
            Callback clCallback = new Callback();

            NetControlCallback clNetControlCallback = new NetControlCallback(requestData.CallbackFunc);
            clCallback.AddSendDelegate(clNetControlCallback.TransCallback);
            clCallback.AddRevDelegate(clNetControlCallback.RcvCallback);
            clCallback.AddErrorDelegate(clNetControlCallback.ErrCallback);
            clCallback.AddResponseDelegate(clNetControlCallback.ResponseCallback);

            ProtocalType protocalType = ProtocalType.PROTOCAL_HTTP;
            // When HTTP isn't available it returns false, and the request is not handed to any
            // protocol.
            if (NetLinkManager.AvaliableProtocal(protocalType))
            {
                Protocal clProtocal = NetLinkManager.GetProtocalIf(protocalType);
                clProtocal.Transport(guid, requestData, clCallback);
                return true;
            }
            return false;
        }
    }
}
