/*
 * Callback type that receives an int index and returns nothing.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public delegate void NetAlbumIndexDelegate(int index);
}
