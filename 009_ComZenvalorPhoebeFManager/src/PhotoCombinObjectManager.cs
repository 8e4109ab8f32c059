using System;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Finds the list items that wrap a photo (in the shown list and in the basket) and reads a
    /// net photo's catalogue attributes.
    /// </summary>
    public partial class PhotoCombinObjectManager
    {
        private static readonly PhotoCombinObjectManager s_UniqueInstance = new PhotoCombinObjectManager();

        public static PhotoCombinObjectManager UniqueInstance
        {
            get { return s_UniqueInstance; }
        }

        /// <summary>
        /// The shown item of the photo: the same object, or else the same file.
        /// </summary>
        public RightShowPhoto GetRightPhoto(Photo photo)
        {
            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            if (photo == null || shown == null)
            {
                return null;
            }
            foreach (RightShowPhoto item in shown.DataSource.ToArrayCopy())
            {
                if (item.PhotoProperty == photo)
                {
                    return item;
                }
            }
            return shown.GetPhotoByFilePath(photo.FilePath);
        }

        public BasketPhoto GetBasketPhoto(Photo photo)
        {
            PhotosBasketCollection basket = FManagerDatas.s_PhotosBasketDataSource;
            return basket == null ? null : basket.FindBasketPhoto(photo);
        }

        /// <summary>
        /// A net-album photo attribute of the photo; empty for a local photo or one not known.
        /// </summary>
        public string GetAttributeValue(Photo photo, string attribute)
        {
            if (photo == null || photo.PhotoIDProperty <= 0)
            {
                return string.Empty;
            }
            string value = null;
            GetNetPhotoAttribute(photo.PhotoIDProperty, attribute, ref value);
            return value == null ? string.Empty : value;
        }

        /// <summary>
        /// Reads an attribute of a photo of the net-album catalogue.
        /// </summary>
        partial void GetNetPhotoAttribute(long photoID, string attribute, ref string value);
    }
}
