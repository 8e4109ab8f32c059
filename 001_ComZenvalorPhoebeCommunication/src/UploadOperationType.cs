/*
 * Chooses whether an upload sends the watermarked image or the print image.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public enum UploadOperationType
    {
        NormalUpload,   // 上传水印图
        PrintUpload // 上传印刷图
    }
}
