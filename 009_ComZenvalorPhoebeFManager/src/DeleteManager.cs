/*
 * Takes one photo out of the three shared lists in FManagerDatas (shown photos, basket, edit
 * strip) and only then calls its CleanUp. A list whose static field is null is skipped, and a null
 * photo does nothing.
 */
using System;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Removes a photo from every in-memory list: the shown photos, the basket and the edit
    /// strip.
    /// </summary>
    public static class DeleteManager
    {
        public static void Delete(Photo photo)
        {
            if (photo == null)
            {
                return;
            }
            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            if (shown != null)
            {
                foreach (RightShowPhoto item in shown.DataSource.ToArrayCopy())
                {
                    // The shown list matches by reference or by file path ignoring case, so
                    // another Photo object for the same file is removed too; the edit strip below
                    // matches by reference only.
                    if (item.PhotoProperty == photo
                        || string.Equals(item.PhotoProperty.FilePath, photo.FilePath, StringComparison.OrdinalIgnoreCase))
                    {
                        shown.RemovePhoto(item);
                    }
                }
            }
            PhotosBasketCollection basket = FManagerDatas.s_PhotosBasketDataSource;
            if (basket != null)
            {
                basket.RemovePhotoAsOther(photo);
            }
            EditBrowsePhotoDataSource edit = FManagerDatas.s_EditBrowsePhotoDataSource;
            if (edit != null)
            {
                foreach (EditPhoto item in edit.EditDataSource.ToArrayCopy())
                {
                    if (item.PhotoProperty == photo)
                    {
                        edit.EditDataSource.Remove(item);
                    }
                }
            }
            photo.CleanUp();
        }
    }
}
