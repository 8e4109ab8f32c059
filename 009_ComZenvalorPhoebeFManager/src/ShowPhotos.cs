using System.ComponentModel;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// A photo as an item of the right-hand grid. synState is the int of SyncStatesEnum: files
    /// found in folders come with 0, dropped files with 2.
    /// </summary>
    public class RightShowPhoto : INotifyPropertyChanged
    {
        private Photo m_Photo;
        private int m_iSynState = 0;

        public event PropertyChangedEventHandler PropertyChanged;

        public RightShowPhoto(string path, int synState, AlbumType albumType, long photoID)
        {
            m_Photo = new Photo(path, albumType, photoID);
            m_iSynState = synState;
        }

        public RightShowPhoto(string path, int synState, AlbumType albumType)
            : this(path, synState, albumType, 0)
        {
        }

        public RightShowPhoto(string path, AlbumType albumType)
            : this(path, 0, albumType, 0)
        {
        }

        public Photo PhotoProperty
        {
            get { return m_Photo; }
        }

        public int SynStateProperty
        {
            get { return m_iSynState; }
            set
            {
                m_iSynState = value;
                OnPropertyChanged("SynStateProperty");
            }
        }

        /// <summary>
        /// Whether the basket holds this photo.
        /// </summary>
        public bool HasInBasket
        {
            get
            {
                PhotosBasketCollection basket = FManagerDatas.s_PhotosBasketDataSource;
                return basket != null && basket.ContainPhoto(m_Photo) == true;
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// A photo as an item of the basket.
    /// </summary>
    public class BasketPhoto
    {
        private Photo m_Photo;

        public BasketPhoto(Photo photo)
        {
            m_Photo = photo;
        }

        public BasketPhoto(string path, AlbumType albumType)
        {
            m_Photo = new Photo(path, albumType);
        }

        public Photo PhotoProperty
        {
            get { return m_Photo; }
        }
    }

    /// <summary>
    /// A photo as an item of the editor's browse strip.
    /// </summary>
    public class EditPhoto
    {
        private Photo m_Photo;

        public EditPhoto(Photo photo)
        {
            m_Photo = photo;
        }

        public Photo PhotoProperty
        {
            get { return m_Photo; }
        }
    }

    /// <summary>
    /// A file of a local folder with its sync state.
    /// </summary>
    public class PhotoInfoNode
    {
        public string Path = string.Empty;
        public SyncStatesEnum SyncState = SyncStatesEnum.NotSync;

        public PhotoInfoNode(string path, SyncStatesEnum syncState)
        {
            Path = path;
            SyncState = syncState;
        }
    }
}
