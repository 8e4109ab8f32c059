/*
 * Imports dropped files and folders into one of two shared photo collections on a background
 * thread. A constructor stores the target collection in a static field. StartFileSearchThread or
 * StartFileSearchinPrintThread then starts a below-normal-priority background thread that walks
 * the dropped paths and recurses into folders. For each path that passes the image-format check,
 * it queues a dispatcher callback that builds the photo object and appends it unless the path is
 * already present. Because the fields are static, the constructor for a collection must run before
 * its start method, and the latest non-null constructor argument is the one used.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class DragFromOutside
    {
        /// <summary>
        /// Shared by every instance and by both worker paths. Only the RightShowPhoto constructor
        /// assigns it, and items are added to it only inside dispatcher callbacks.
        /// </summary>
        static ObservableCollection<RightShowPhoto> m_collection;
        static ObservableCollection<CropPhoto> m_Printcollection;
        /// <summary>
        /// A null argument is ignored, so whatever collection was stored earlier stays in use.
        /// </summary>
        public DragFromOutside(ObservableCollection<RightShowPhoto> collection)
        {
            if (collection != null)
            {
                m_collection = collection;
            } 
        }
        public DragFromOutside(ObservableCollection<CropPhoto> collection)
        {
            if (collection != null)
            {
                m_Printcollection = collection;
            }
        }

        /// <summary>
        /// Returns at once. Results reach the print collection later, as the dispatcher runs each
        /// queued callback. Being a background thread, it does not keep the process alive on exit.
        /// </summary>
        public static void StartFileSearchinPrintThread(NEDragFileFromOutsideParam param)
        {
            Thread expTask = new Thread(FindCropPhotosThread);
            expTask.IsBackground = true;
            expTask.Priority = ThreadPriority.BelowNormal; 
            expTask.Start(param);
        }
        public static void StartFileSearchThread(NEDragFileFromOutsideParam param)
        {
            Thread expTask = new Thread(FindPhotosThread);
            expTask.IsBackground = true;
            expTask.Priority = ThreadPriority.BelowNormal; 
            expTask.Start(param);
        }

        /// <summary>
        /// Reads the print-target list view name once and reuses it for every file found, including
        /// files inside dropped folders.
        /// </summary>
        static void FindCropPhotosThread(object o)
        {
            NEDragFileFromOutsideParam m = (NEDragFileFromOutsideParam)o;
            string[] files = m.Filespath;
            int interfacetype = m.InterfaceType;
            string listviewname = m.Listviewname;
            // Each dropped path takes one of four routes. A path that FileInfo rejects is skipped.
            // An image is queued to the dispatcher. An existing directory is searched recursively.
            // Anything else is dropped silently.
            foreach (var item in files)
            {
                // The dispatcher delegate captures this local, so each callback works on its own
                // path.
                string file = item;
                FileInfo f;
                try
                {
                    f = new FileInfo(file);
                }
                catch (Exception)
                {
                    continue;
                }
                if (FCommonUtil.CheckImportImageFormatValid(f))
                {  
                    // With no WPF Application running, image files are skipped without any error.
                    if (Application.Current != null)
                        {
                            // The photo is built and the collection changed inside the callback,
                            // on the UI thread. The duplicate check runs there too, so it sees
                            // items added by earlier callbacks.
                            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(delegate
                            {
                                BasketPhoto p = new BasketPhoto(file, AlbumType.Local);
                                // The print size is derived from the list view name. For example,
                                // PART_Ten_photosItemsControl gives Type_TenInch.
                                CropPhoto d = new CropPhoto(p.PhotoProperty, GetPhotoSizebyListName(listviewname),"");
                                if (!IsPhotoInCollection(file))
                                {
                                    m_Printcollection.Add(d);
                                }
                             }
                            ));
                        }
                        

                }// 不是图片
                else
                {
                    // 检查是否是一个目录,进行目录的处理
                    if (Directory.Exists(file))
                    {
                        // The folder walk continues on this same worker thread.
                        FindCropPhotos(file, listviewname);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors FindCropPhotosThread but fills m_collection with RightShowPhoto items. Top-level
        /// dropped files pass 2, while files found inside folders pass 0.
        /// </summary>
        static void FindPhotosThread(object o)
        {
            NEDragFileFromOutsideParam m = (NEDragFileFromOutsideParam)o;
            string[] files = m.Filespath;
            int interfacetype = m.InterfaceType;
            foreach (var item in files)
            {
                string file = item;
                FileInfo f;
                try
                {
                    f = new FileInfo(file);
                }
                catch (Exception)
                {
                    continue;
                }
                if (FCommonUtil.CheckImportImageFormatValid(f))
                {
                    if (Application.Current != null)
                        {
                            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(delegate
                            {
                                RightShowPhoto d = new RightShowPhoto(file, 2, AlbumType.Local);
                                if (!IsPhotoInCollection(file))
                                {
                                    m_collection.Add(d);
                                }
                            }
                            ));
                        }
                        

                }// 不是图片
                else
                {
                    // 检查是否是一个目录,进行目录的处理
                    if (Directory.Exists(file))
                    {
                        FindPhotos(file);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first: every subdirectory is searched before the current folder's own files are
        /// queued. Each recursive call has its own catch, so a failing subfolder is skipped while
        /// its siblings and the parent's files are still processed. A failure listing this folder
        /// skips the whole folder.
        /// </summary>
        static void FindCropPhotos(string path, string listname)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    string[] diretory = null;
                    string[] files = null;
                    // Fills the two out arrays that are used below as subdirectories and files.
                    PhoebeGlobal.FileFind.GetFiles(path, out files, out diretory);
                    foreach (var item in diretory)
                    {
                        FindCropPhotos(item, listname);
                    }
                    foreach (var item in files)
                    {
                        string file = item;
                        FileInfo f;
                        try
                        {
                            f = new FileInfo(file);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        if (FCommonUtil.CheckImportImageFormatValid(f))
                        {
                            if (Application.Current != null)
                            {
                                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    // Folder contents build a Photo directly, whereas top-level
                                    // drops go through BasketPhoto.PhotoProperty.
                                    Photo d = new Photo(file, AlbumType.Local);
                                    CropPhoto pp = new CropPhoto(d, GetPhotoSizebyListName(listname), "");
                                    if (!IsPhotoInCollection(file))
                                    {
                                        m_Printcollection.Add(pp);
                                    }
                                }
                                ));
                            }
                           
                        }
                    }

                }

            }
            catch (Exception)
            {
            }
        }

            /// <summary>
            /// Same recursive walk as FindCropPhotos, but it adds RightShowPhoto items with 0 to
            /// m_collection.
            /// </summary>
            static void FindPhotos(string path)
            {
            try
            {
                if (Directory.Exists(path))
                {
                    string[] diretory = null;
                    string[] files = null;
                    PhoebeGlobal.FileFind.GetFiles(path, out files, out diretory);
                    foreach (var item in diretory)
                    {
                        FindPhotos(item);
                    }
                    foreach (var item in files)
                    {
                        string file = item;
                        FileInfo f;
                        try
                        {
                            f = new FileInfo(file);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        if (FCommonUtil.CheckImportImageFormatValid(f))
                        {
                            if (Application.Current != null)
                            {
                                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    RightShowPhoto d = new RightShowPhoto(file, 0, AlbumType.Local);
                                    if (!IsPhotoInCollection(file))
                                    {
                                        m_collection.Add(d);
                                    }
                                }
                                ));
                            }
                           
                        }
                    }

                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads both collections, whichever one is being filled. It first matches m_collection
        /// entries by FilePath using culture-sensitive string.CompareTo, then calls Equals with the
        /// path on each print entry. Each call is a linear scan, so importing n files costs on the
        /// order of n squared comparisons.
        /// </summary>
        static private bool IsPhotoInCollection(string filePath)
        {
            foreach (var item in m_collection)
            {
                if (item.PhotoProperty.FilePath.CompareTo(filePath) == 0)
                {
                    return true;
                }
            }
            foreach (var item in m_Printcollection)
            {
                if (item.Equals(filePath))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unknown list names fall back to the 6-inch size.
        /// </summary>
        static private PhoebeGlobal.PhotoSize GetPhotoSizebyListName(string name)
        {
            PhoebeGlobal.PhotoSize pSize = PhotoSize.Type_SixInch;
            // Names match exactly and case-sensitively. For example,
            // "PART_quanjin_Six_photosItemsControl" gives Type_FullSixInch.
            switch (name)
            {
                case "PART_Six_photosItemsControl":
                    pSize = PhoebeGlobal.PhotoSize.Type_SixInch;
                    break;
                case "PART_quanjin_Six_photosItemsControl":
                    pSize = PhoebeGlobal.PhotoSize.Type_FullSixInch;
                    break;
                case "PART_Seven_photosItemsControl":
                    pSize = PhoebeGlobal.PhotoSize.Type_SevenInch;
                    break;
                case "PART_Eight_photosItemsControl":
                    pSize = PhoebeGlobal.PhotoSize.Type_EightInch;
                    break;
                case "PART_Ten_photosItemsControl":
                    pSize = PhoebeGlobal.PhotoSize.Type_TenInch;
                    break;
                default:
                    break;
            }
            return pSize;
        }

    }
    
}
