/*
 * Names how a shown photo was reached: next, previous, dragged or normal.
 */
namespace Com.Zenvalor.Phoebe.CommonDialog
{
    public enum ClickToDisplayPhotoEnum
    {
        NextPhoto,
        PrePhoto,
        DragPhoto,
        Normal
    }
}
