/*
 * Two outcomes of a transfer job: finished, or to be retried.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public enum TranJobStatus
    {
        Completed, // 传输完成
        Retry   // 传输重试
    }
}
