/*
 * Holds the photo lists behind two views. One is the editor's browse strip, whose index picks the
 * photo being edited. The other is the big-photo viewer, with its shown index and lookups by net
 * photo id or by file path. Both classes raise PropertyChanged so bindings refresh. Neither index
 * setter checks its range, so readers must cope with out-of-range values.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// The photo editor's browse strip: its photos and the one being edited.
    /// </summary>
    public class EditBrowsePhotoDataSource : INotifyPropertyChanged
    {
        private ObservableCollection<EditPhoto> m_EditDataSource = new ObservableCollection<EditPhoto>();
        /// <summary>
        /// -1 means no photo is selected, and CurrentPhoto then yields null.
        /// </summary>
        private int m_iIndex = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<EditPhoto> EditDataSource
        {
            get { return m_EditDataSource; }
        }

        /// <summary>
        /// Index of the current photo; CurrentPhoto follows it.
        /// </summary>
        public int Index
        {
            get { return m_iIndex; }
            set
            {
                // Any value is stored, and both notifications are raised even when the index is
                // unchanged. Changing the collection alone raises nothing for CurrentPhoto.
                m_iIndex = value;
                OnPropertyChanged("Index");
                OnPropertyChanged("CurrentPhoto");
            }
        }

        public EditPhoto CurrentPhoto
        {
            get
            {
                // An out-of-range index gives null instead of throwing. For example, Index 3 with
                // three photos, or the starting -1, both return null.
                if (m_iIndex < 0 || m_iIndex >= m_EditDataSource.Count)
                {
                    return null;
                }
                return m_EditDataSource[m_iIndex];
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Taking the delegate into a local first means a handler removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// The big-photo viewer's photos ("DisplayPhotoDatas" resource) and the shown index.
    /// </summary>
    public class DisplayPhotoCollection : INotifyPropertyChanged
    {
        private ObservableCollection<Photo> m_PhotoCollection = new ObservableCollection<Photo>();
        /// <summary>
        /// Starts at 0 even while the collection is empty, unlike the editor source's -1.
        /// </summary>
        private int m_iCurrentIndex = 0;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<Photo> PhotoCollection
        {
            get { return m_PhotoCollection; }
        }

        public int CurrentIndex
        {
            get { return m_iCurrentIndex; }
            set
            {
                m_iCurrentIndex = value;
                OnPropertyChanged("CurrentIndex");
            }
        }

        /// <summary>
        /// The photo with that net photo id, or null.
        /// </summary>
        public Photo FindPhoto(long photoID)
        {
            // Returns the first photo whose id matches, so with duplicate ids the later photos are
            // never found.
            foreach (Photo photo in m_PhotoCollection.ToArrayCopy())
            {
                if (photo.PhotoIDProperty == photoID)
                {
                    return photo;
                }
            }
            return null;
        }

        /// <summary>
        /// Index of the photo (same object, or same file), -1 when absent.
        /// </summary>
        public int FindPhoto(Photo photo)
        {
            if (photo == null)
            {
                return -1;
            }
            // IndexOf tries Equals first. The loop below is the fallback for another Photo object
            // of the same file, comparing paths ordinally and ignoring case.
            int index = m_PhotoCollection.IndexOf(photo);
            if (index >= 0)
            {
                return index;
            }
            for (int i = 0; i < m_PhotoCollection.Count; i++)
            {
                if (string.Equals(m_PhotoCollection[i].FilePath, photo.FilePath, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public void ModifyPhotoFullPathByPhotoID(long photoID, string newPath)
        {
            // An unknown id does nothing. Otherwise the path changes, and then ResetImage is
            // called on the same photo.
            Photo photo = FindPhoto(photoID);
            if (photo != null)
            {
                photo.FilePath = newPath;
                photo.ResetImage();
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
}
