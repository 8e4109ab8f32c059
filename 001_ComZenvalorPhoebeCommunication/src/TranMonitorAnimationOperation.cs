/*
 * Two operation kinds for the transfer monitor animation.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public enum TranMonitorAnimationOperation
    {
        MinOperation,
        CompletedOperation
    }
}
