using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// The photo basket ("PhotosBasketList" resource): the photos picked for printing or other
    /// batch work, with its layout and print state.
    /// </summary>
    public class PhotosBasketCollection : INotifyPropertyChanged
    {
        private ObservableCollection<BasketPhoto> m_PhotosData = new ObservableCollection<BasketPhoto>();
        private PhotosBasketStates m_ExpandState = PhotosBasketStates.Collapsed;
        private PhotosBasketPrintStates m_PrintState = PhotosBasketPrintStates.NONE;
        private PhotoSize m_PrintPhotoSize = PhotoSize.Type_SixInch;
        private Dispatcher m_Dispatcher;

        /// <summary>
        /// The layout to go back to when printing ends.
        /// </summary>
        public PhotosBasketStates m_NormalBasketState = PhotosBasketStates.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        public PhotosBasketCollection()
        {
            m_Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public ObservableCollection<BasketPhoto> PhotosData
        {
            get { return m_PhotosData; }
        }

        public PhotosBasketStates ExpandState
        {
            get { return m_ExpandState; }
            set
            {
                m_ExpandState = value;
                OnPropertyChanged("ExpandState");
            }
        }

        public PhotosBasketPrintStates PrintState
        {
            get { return m_PrintState; }
            set
            {
                m_PrintState = value;
                OnPropertyChanged("PrintState");
            }
        }

        public PhotoSize PrintPhotoSize
        {
            get { return m_PrintPhotoSize; }
            set
            {
                m_PrintPhotoSize = value;
                OnPropertyChanged("PrintPhotoSize");
            }
        }

        /// <summary>
        /// Adds a photo unless the basket already holds it.
        /// </summary>
        public void AddPhotoToBasket(BasketPhoto photo)
        {
            if (photo == null || photo.PhotoProperty == null)
            {
                return;
            }
            OwnerThread.Run(m_Dispatcher, delegate
            {
                if (FindBasketPhoto(photo.PhotoProperty) == null)
                {
                    m_PhotosData.Add(photo);
                }
            });
        }

        public void RemovePhoto(BasketPhoto photo)
        {
            if (photo == null)
            {
                return;
            }
            OwnerThread.Run(m_Dispatcher, delegate
            {
                m_PhotosData.Remove(photo);
            });
        }

        /// <summary>
        /// Removes the basket item of the same file as photo, which may be another Photo object.
        /// </summary>
        public void RemovePhotoAsOther(Photo photo)
        {
            RemovePhoto(FindBasketPhoto(photo));
        }

        public void CleanPhotos()
        {
            OwnerThread.Run(m_Dispatcher, delegate
            {
                m_PhotosData.Clear();
            });
        }

        /// <summary>
        /// null when there is no photo to ask about, else whether the basket holds it.
        /// </summary>
        public bool? ContainPhoto(Photo photo)
        {
            if (photo == null)
            {
                return null;
            }
            return FindBasketPhoto(photo) != null;
        }

        /// <summary>
        /// The basket's photos to add to a print project.
        /// </summary>
        public ArrayList GetPrintAddPhotos()
        {
            return new ArrayList(m_PhotosData.ToArrayCopy());
        }

        /// <summary>
        /// The item holding the same file (or the same net photo) as photo.
        /// </summary>
        public BasketPhoto FindBasketPhoto(Photo photo)
        {
            if (photo == null)
            {
                return null;
            }
            foreach (BasketPhoto item in m_PhotosData.ToArrayCopy())
            {
                Photo other = item.PhotoProperty;
                if (other == photo)
                {
                    return item;
                }
                if (photo.PhotoIDProperty > 0 && other.PhotoIDProperty == photo.PhotoIDProperty)
                {
                    return item;
                }
                if (photo.PhotoIDProperty <= 0 && other.PhotoIDProperty <= 0
                    && string.Equals(other.FilePath, photo.FilePath, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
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
