/*
 * Direction of a transfer job: upload or download.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public enum TranType
    {
        Upload, // 上传
        Download // 下载
    }
}
