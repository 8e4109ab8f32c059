/*
 * Defines operation codes and error codes for exchanges with PELVITIX. Each member has an explicit
 * value, so reordering members leaves the numbers unchanged.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public enum CommuwithPELVITIXOpType
    {
        SENDXMLINFO = 0,            //发送xml信息
        UPLOADPREVIEWPIC = 1,       //上传预览图
        GETPURCHASESTATE = 2,       //获取购买状态
        GETPROJSTATE = 3,           //获取project状态
    }

    public enum CommuwithPELVITIXErrorType
    {
        XMLinfoTooLarge = 0,      //发送给编辑器的xml信息太大了
        SendXMLinfoError = 1,     //通知服务器打印任务保存成功失败
        SendPreviewError = 2,     //赠送预览图失败

        GetCookiesError = 3,      //获取cookies失败
        OpenIEError = 4,          //打开IE失败
    }
}
