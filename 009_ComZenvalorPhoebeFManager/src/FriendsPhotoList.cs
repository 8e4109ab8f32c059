using System.Collections.ObjectModel;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// A photo of a friend's album in the right pane: the cached file and the photo's ID.
    /// </summary>
    public class FriendsPhoto
    {
        private string m_sFilePath;
        private long m_lPhotoID;

        public FriendsPhoto(string filePath, AlbumType albumType, long photoID)
        {
            m_sFilePath = filePath;
            m_lPhotoID = photoID;
        }

        public string FilePath
        {
            get { return m_sFilePath; }
        }

        public long PhotoIDProperty
        {
            get { return m_lPhotoID; }
        }
    }

    /// <summary>
    /// The photos of the friend's album shown on the right; ID is the album, UserName the friend.
    /// Callers change it on the UI thread.
    /// </summary>
    public class FriendsPhotoList
    {
        private ObservableCollection<FriendsPhoto> m_DataSource = new ObservableCollection<FriendsPhoto>();
        public string ID = string.Empty;
        public string UserName = string.Empty;
        public AlbumType AlbumType = AlbumType.FriendAndShareAlbum;

        public ObservableCollection<FriendsPhoto> DataSource
        {
            get { return m_DataSource; }
        }

        /// <summary>
        /// Adds the photo, or puts it in place of the shown photo with the same ID.
        /// </summary>
        public void AddPhoto(FriendsPhoto photo)
        {
            for (int i = 0; i < m_DataSource.Count; i++)
            {
                if (m_DataSource[i].PhotoIDProperty == photo.PhotoIDProperty)
                {
                    m_DataSource[i] = photo;
                    return;
                }
            }
            m_DataSource.Add(photo);
        }

        public void RemoveAll()
        {
            m_DataSource.Clear();
        }
    }
}
