/*
 * Holds the photos of the album shown on the right, as RightShowPhoto items in an observable
 * collection that the UI binds to. Every add, insert, remove and clear is handed to
 * OwnerThread.Run together with the dispatcher of the thread that built the list, and each change
 * sets Count from the collection afterwards. Lookups by net photo ID or by file path walk a
 * snapshot made by ToArrayCopy. Removing everything also calls CleanUp on each photo and can
 * delete its cached thumbnail file.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// The photos shown on the right ("Photos" resource). AlbumType and ID say which album is
    /// shown: a folder guid, a chose-album guid, a net album id or a print project id.
    /// </summary>
    public class PhotoList : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once and never replaced, so bindings to DataSource or Data always see the same
        /// collection.
        /// </summary>
        private ObservableCollection<RightShowPhoto> m_DataSource = new ObservableCollection<RightShowPhoto>();
        private AlbumType m_AlbumType = AlbumType.NONE;
        /// <summary>
        /// The ID is a string because it can be a guid or a number, depending on AlbumType.
        /// </summary>
        private string m_sID = "0";
        private int m_iCount = 0;
        /// <summary>
        /// The dispatcher of the thread that constructs the list. Each change to the collection
        /// goes through OwnerThread.Run with it.
        /// </summary>
        private Dispatcher m_Dispatcher;

        public event PropertyChangedEventHandler PropertyChanged;

        public PhotoList()
        {
            m_Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public ObservableCollection<RightShowPhoto> DataSource
        {
            get { return m_DataSource; }
        }

        /// <summary>
        /// Returns the same collection as DataSource under a second name.
        /// </summary>
        public ObservableCollection<RightShowPhoto> Data
        {
            get { return m_DataSource; }
        }

        public AlbumType AlbumType
        {
            get { return m_AlbumType; }
            set
            {
                m_AlbumType = value;
                OnPropertyChanged("AlbumType");
            }
        }

        public string ID
        {
            get { return m_sID; }
            set
            {
                m_sID = value;
                OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Photos of the shown album; follows the list and may be reset by callers.
        /// </summary>
        public int Count
        {
            get { return m_iCount; }
            set
            {
                m_iCount = value;
                OnPropertyChanged("Count");
            }
        }

        public void AddPhoto(RightShowPhoto photo)
        {
            if (photo == null)
            {
                return;
            }
            OwnerThread.Run(m_Dispatcher, delegate
            {
                m_DataSource.Add(photo);
                // Count is set inside the delegate, after the change, so it matches the collection
                // at that moment.
                Count = m_DataSource.Count;
            });
        }

        public void InsertPhoto(RightShowPhoto photo, int index)
        {
            if (photo == null)
            {
                return;
            }
            OwnerThread.Run(m_Dispatcher, delegate
            {
                // The index is checked inside the delegate, against the count at the time the
                // change runs. An index outside 0..Count appends: with 5 items, index 9 becomes 5.
                // Index 5 itself is valid and also appends.
                if (index < 0 || index > m_DataSource.Count)
                {
                    index = m_DataSource.Count;
                }
                m_DataSource.Insert(index, photo);
                Count = m_DataSource.Count;
            });
        }

        /// <summary>
        /// Empties the list; with args.m_IsDeletedThumb the cached thumbnails are deleted too.
        /// </summary>
        public void RemoveAll(CleanPhotosShowArgs args)
        {
            OwnerThread.Run(m_Dispatcher, delegate
            {
                foreach (RightShowPhoto photo in m_DataSource)
                {
                    // CleanUp drops the thumbnail and sets m_bNeedCreate false, so a late
                    // PhotoImage read from a removed item does not queue a decode.
                    photo.PhotoProperty.CleanUp();
                    // With no args, or with the flag off, the thumbnail cache files are kept.
                    if (args != null && args.m_IsDeletedThumb)
                    {
                        DeleteThumbnail(photo.PhotoProperty.FilePath);
                    }
                }
                m_DataSource.Clear();
                Count = 0;
            });
        }

        public void DeletePhotoByPhotoID(string photoID)
        {
            RightShowPhoto photo = GetPhotoByPhotoID(photoID);
            RemovePhoto(photo);
        }

        public void DeletePhotoByFullPath(string fullPath)
        {
            RightShowPhoto photo = GetPhotoByFilePath(fullPath);
            RemovePhoto(photo);
        }

        public void RemovePhoto(RightShowPhoto photo)
        {
            if (photo == null)
            {
                return;
            }
            OwnerThread.Run(m_Dispatcher, delegate
            {
                m_DataSource.Remove(photo);
                Count = m_DataSource.Count;
            });
        }

        public RightShowPhoto GetPhotoByPhotoID(string photoID)
        {
            // An ID that converts to 0 returns null. Local photos carry ID 0, so they are never
            // matched here.
            long id = PhoebeGlobalUtil.StringToLong(photoID);
            if (id == 0)
            {
                return null;
            }
            // The search walks a snapshot and returns the first item whose Photo has that ID.
            foreach (RightShowPhoto photo in m_DataSource.ToArrayCopy())
            {
                if (photo.PhotoProperty.PhotoIDProperty == id)
                {
                    return photo;
                }
            }
            return null;
        }

        public RightShowPhoto GetPhotoByFilePath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            foreach (RightShowPhoto photo in m_DataSource.ToArrayCopy())
            {
                // File paths are compared ignoring case. The first match in list order wins.
                if (string.Equals(photo.PhotoProperty.FilePath, filePath, StringComparison.OrdinalIgnoreCase))
                {
                    return photo;
                }
            }
            return null;
        }

        public void ModifyPhotoFilePathByPhotoID(string photoID, string newPath)
        {
            RightShowPhoto photo = GetPhotoByPhotoID(photoID);
            if (photo != null)
            {
                // Setting FilePath reads the new file's name, size and date. ResetImage then drops
                // the old thumbnail and raises PhotoImage so it is built from the new file.
                photo.PhotoProperty.FilePath = newPath;
                photo.PhotoProperty.ResetImage();
            }
        }

        private static void DeleteThumbnail(string filePath)
        {
            try
            {
                // The return value is used as a path to the cache file. An empty value means there
                // is nothing to delete.
                string thumb = PhoebeGlobalThumbNailManager.IsThumbnailCacheFileExists(filePath);
                if (!string.IsNullOrEmpty(thumb) && File.Exists(thumb))
                {
                    File.Delete(thumb);
                }
            }
            catch (Exception)
            {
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

    internal static class CollectionCopy
    {
        /// <summary>
        /// A snapshot to walk while other threads may change the collection.
        /// </summary>
        public static T[] ToArrayCopy<T>(this Collection<T> collection)
        {
            // Locks the collection's SyncRoot while copying. Later changes to the collection do
            // not affect the returned array, though its items are the same objects.
            lock (((System.Collections.ICollection)collection).SyncRoot)
            {
                T[] items = new T[collection.Count];
                collection.CopyTo(items, 0);
                return items;
            }
        }
    }
}
