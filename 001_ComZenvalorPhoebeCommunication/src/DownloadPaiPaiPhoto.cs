/*
 * Declares success and error callback pairs for three requests: photo group index, photo index and
 * photo download. Success callbacks get a list or response args, and error callbacks get an
 * ErrorCode or error args.
 */
using System.Collections.Generic;

using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public delegate void GetPhotoGroupIndex_Response(List<FManager.PhotoGroupData> pList);
    public delegate void GetPhotoGroupIndex_Error(PhoebeGlobal.ErrorCode errCode);

    public delegate void GetPhotoIndex_Response(List<FManager.PaiPaiPhotoData> pList);
    public delegate void GetPhotoIndex_Error(PhoebeGlobal.ErrorCode errCode);

    public delegate void DownloadPaiPaiPhoto_Response(DownloadPaiPaiPhotoResponseArgs arg);
    public delegate void DownloadPaiPaiPhoto_Error(DownloadPaiPaiPhotoErrorArgs arg);
}
