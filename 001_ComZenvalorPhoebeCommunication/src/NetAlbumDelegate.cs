/*
 * Callback types: one takes an album ID, the other returns a bool.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public delegate void NetAlbumDelegate(long albumID);

    public delegate bool AccountUserLogoutDelegate();
}
