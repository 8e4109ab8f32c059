/*
 * Keeps a photo print job as one list per print size, each backed by a PrintPhotoDataSource whose
 * collection changes and photo Count changes all end in RecalcTotals. RecalcTotals rebuilds
 * m_Project's carts from the lists through FillProject, then fills the shared m_PrintInfo price
 * lines and the totals text. A job starts through one of the StartEditby methods, which set
 * m_Project and show the view; while m_Project is null the totals stay blank and the save and
 * print buttons do nothing. The lists, not the carts, hold the job, so carts are rebuilt before
 * counts are read, saved or printed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhotoEdit;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// The print job view over the main window: one print list per size (007's PrintListView),
    /// the copies and the price, and the print set-up. The job is kept as a print project of
    /// PrintProjectOperationManager; printing hands it to 001's PrintTask through TaskManager.
    /// </summary>
    public partial class PhotoPrintControl : PhotoControlBase
    {
        #region 字段
        public delegate void ChangBasketPrintStateDelegate(PhotosBasketPrintStates state);
        public delegate void SetPrintProjectFocusDelegate(string sId);

        /// <summary>
        /// The basket's print state: Printing while this view is shown, PREVIEW while the user
        /// picks more photos, NONE when the job is left.
        /// </summary>
        public event ChangBasketPrintStateDelegate ChangBasketPrintState;
        /// <summary>
        /// Selects the saved project in the left pane.
        /// </summary>
        public event SetPrintProjectFocusDelegate SetPrintProjectFocus;

        /// <summary>
        /// Title bar actions set by the owner; each button click calls its delegate only when one
        /// is set.
        /// </summary>
        public AnimationWindow.TitleButtonDelegate m_CloseButtonDelegate = null;
        public AnimationWindow.TitleButtonDelegate m_MaxButtonDelegate = null;
        public AnimationWindow.TitleButtonDelegate m_MinButtonDelegate = null;

        // one list and one data source per size, index = (int)PhotoSize
        private PrintListView[] m_ListViews;
        private PrintPhotoDataSource[] m_DataSources;

        /// <summary>
        /// Null means no job is open; every entry point that needs a project checks it first.
        /// </summary>
        private PrintProjectXML m_Project = null;
        /// <summary>
        /// Shared with PrintSetUpWindow: RecalcTotals clears and refills its price lines, so the
        /// dialog shows the current prices, including after a paper change made inside it.
        /// </summary>
        private PrintInfoDataSource m_PrintInfo = new PrintInfoDataSource();
        /// <summary>
        /// The list parameter given to the set-up dialog: 0 for a new project, and 0 or 1 by paper
        /// type when a saved project is opened.
        /// </summary>
        private PrintListParam m_PrintListParam = new PrintListParam(0);
        #endregion

        #region 构造函数
        public PhotoPrintControl()
            : base(null)
        {
            InitializeComponent();

            // The order here fixes the size index: 0 is PART_Six, 1 PART_quanjin_Six, 2
            // PART_Seven, 3 PART_Eight, 4 PART_Ten, and ShowPrintView assumes the tabs follow the
            // same order.
            m_ListViews = new PrintListView[]
            {
                PART_Six_photosItemsControl,
                PART_quanjin_Six_photosItemsControl,
                PART_Seven_photosItemsControl,
                PART_Eight_photosItemsControl,
                PART_Ten_photosItemsControl
            };
            m_DataSources = new PrintPhotoDataSource[m_ListViews.Length];
            for (int i = 0; i < m_ListViews.Length; i++)
            {
                // Made last for its size, so CropPhoto.AddPhotoToTabItemsource and the lists' drops
                // reach these.
                PrintPhotoDataSource source = new PrintPhotoDataSource();
                source.PrintSize = (PhotoSize)i;
                // Hooks every photo added later to CropPhoto_PropertyChanged and reprices on each
                // add or removal.
                source.CropPhotosData.CollectionChanged += new NotifyCollectionChangedEventHandler(CropPhotosData_CollectionChanged);
                m_DataSources[i] = source;

                PrintListView list = m_ListViews[i];
                list.Datas = source;
                list.ItemsSource = source.CropPhotosData;
                list.DeletePhotos = DeletePhotos;
                list.SetInch = SetInch;
                list.RemoveAlltabListViewData = RemoveAlltabListViewData;
                // Both count changes and other list operations simply reprice, since RecalcTotals
                // rebuilds everything from the lists.
                list.CountChanged = RecalcTotals;
                list.IsBeenOpera = RecalcTotals;
            }
        }
        #endregion

        #region 开始打印
        /// <summary>
        /// A new project of the photos, at 6 inch.
        /// </summary>
        public void StartEditbyNewProject(ArrayList photos)
        {
            // Clearing raises the lists' change events, so any reprice here still runs against the
            // previous m_Project (or shows blank totals when it is null).
            ClearLists();
            m_Project = new PrintProjectXML();
            m_Project.guid = Guid.NewGuid().ToString();
            m_Project.Name = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            m_Project.NetUserName = AccountInfo.m_sFullusername;
            // A new project restarts the list parameter at 0 whatever the previous job used.
            m_PrintListParam = new PrintListParam(0);
            PART_ProjectNameTextBox.Text = m_Project.Name;
            AddPhotos(photos, PhotoSize.Type_SixInch);
            ShowPrintView(PhotoSize.Type_SixInch);
        }

        /// <summary>
        /// Back from picking more photos: they join the list of the size chosen before.
        /// </summary>
        public void StartEditbyAddPhotos(ArrayList photos, PhotoSize size)
        {
            if (m_Project == null)
            {
                // With no job open, added photos start a fresh project, which always opens at 6
                // inch and ignores the size passed in.
                StartEditbyNewProject(photos);
                return;
            }
            AddPhotos(photos, size);
            ShowPrintView(size);
        }

        /// <summary>
        /// Opens a saved project: each product back into the list of its size with its copies.
        /// </summary>
        public void StartEditbyEditProject(PrintProjectXML projectXML)
        {
            ClearLists();
            m_Project = new PrintProjectXML();
            m_Project.Copy(projectXML);
            // The list parameter becomes 1 for the one paper type tested here and 0 for any other.
            m_PrintListParam = new PrintListParam(m_Project.paperType == (int)PaperType.Type_Kodak ? 1 : 0);
            PART_ProjectNameTextBox.Text = m_Project.Name;

            PhotoSize first = PhotoSize.Type_None;
            // Each Add below raises a reprice that replaces m_Project.Carts with carts built from
            // the lists, but foreach keeps walking the array it read at the start, so every saved
            // cart is still visited.
            foreach (PrintPhotoCart cart in m_Project.Carts)
            {
                // Carts with a size outside the five lists are skipped, so their products are
                // dropped from the rebuilt project.
                if (cart.size < 0 || cart.size >= m_DataSources.Length)
                {
                    continue;
                }
                foreach (PrintPhotoProduct product in cart.m_printphotoproducts)
                {
                    Photo photo = new Photo(product.oriFilaPath, (AlbumType)product.oriAlbumType, product.info.pages.pageinfo.image.photoid);
                    CropPhoto crop = new CropPhoto(photo, (PhotoSize)cart.size, string.Empty);
                    // Count is set before the Add, so the change handler is not yet attached and
                    // only the Add's own reprice runs.
                    crop.Count = product.count;
                    m_DataSources[cart.size].CropPhotosData.Add(crop);
                    if (first == PhotoSize.Type_None)
                    {
                        first = (PhotoSize)cart.size;
                    }
                }
            }
            // The first size that got a photo is shown; a project with no usable products opens at
            // 6 inch.
            ShowPrintView(first == PhotoSize.Type_None ? PhotoSize.Type_SixInch : first);
        }

        /// <summary>
        /// True when a list other than that size holds photos.
        /// </summary>
        public bool HasPhotosExceptThisSize(PhotoSize size)
        {
            // Example: with photos only in list 0 and size Type_SixInch (index 0), the loop skips
            // index 0 and finds nothing else, so the result is false.
            for (int i = 0; i < m_DataSources.Length; i++)
            {
                if (i != (int)size && m_DataSources[i].CropPhotosData.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Drops the job and puts the basket back to normal (the main window calls it on removal).
        /// </summary>
        public void ClearALLPrintInfo()
        {
            ClearLists();
            m_Project = null;
            if (ChangBasketPrintState != null)
            {
                ChangBasketPrintState(PhotosBasketPrintStates.NONE);
            }
        }

        private void ShowPrintView(PhotoSize size)
        {
            int index = (int)size;
            // A size with no matching tab leaves the current tab selected but the view is still
            // shown.
            if (index >= 0 && index < PART_SizeTabControl.Items.Count)
            {
                PART_SizeTabControl.SelectedIndex = index;
            }
            // The view is shown before the reprice, and the basket is told Printing on each call,
            // including after adding photos.
            this.Visibility = Visibility.Visible;
            RecalcTotals();
            if (ChangBasketPrintState != null)
            {
                ChangBasketPrintState(PhotosBasketPrintStates.Printing);
            }
            this.Focus();
        }

        private void ClearLists()
        {
            foreach (PrintPhotoDataSource source in m_DataSources)
            {
                source.CropPhotosData.Clear();
            }
        }

        /// <summary>
        /// Adds the photos (list, basket or net photos) to the list of the size; one already there
        /// gets one more copy.
        /// </summary>
        private void AddPhotos(ArrayList photos, PhotoSize size)
        {
            int index = (int)size;
            if (photos == null || index < 0 || index >= m_DataSources.Length)
            {
                return;
            }
            PrintPhotoDataSource source = m_DataSources[index];
            foreach (object item in photos)
            {
                Photo photo = null;
                // Basket and right-pane items carry their Photo in PhotoProperty; anything else
                // must be a Photo itself or it is skipped.
                if (item is BasketPhoto)
                {
                    photo = (item as BasketPhoto).PhotoProperty;
                }
                else if (item is RightShowPhoto)
                {
                    photo = (item as RightShowPhoto).PhotoProperty;
                }
                else
                {
                    photo = item as Photo;
                }
                if (photo == null)
                {
                    continue;
                }

                // Duplicates are found by CropPhoto.Equals against the photo's file path, only
                // within the list of this size.
                CropPhoto existing = null;
                foreach (CropPhoto crop in source.CropPhotosData)
                {
                    if (crop.Equals(photo.FilePath))
                    {
                        existing = crop;
                        break;
                    }
                }
                if (existing != null)
                {
                    // Raising Count fires PropertyChanged, which reprices through
                    // CropPhoto_PropertyChanged.
                    existing.Count = existing.Count + 1;
                }
                else
                {
                    source.CropPhotosData.Add(new CropPhoto(photo, size, string.Empty));
                }
            }
        }
        #endregion

        #region 份数与价格
        private void CropPhotosData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CropPhoto crop in e.NewItems)
                {
                    // New photos are subscribed so a change to their Count reprices the job.
                    crop.PropertyChanged += new PropertyChangedEventHandler(CropPhoto_PropertyChanged);
                }
            }
            if (e.OldItems != null)
            {
                foreach (CropPhoto crop in e.OldItems)
                {
                    // The handler is removed from photos leaving a list; a new delegate instance
                    // with the same target and method is equal, so the removal matches the earlier
                    // subscription.
                    crop.PropertyChanged -= new PropertyChangedEventHandler(CropPhoto_PropertyChanged);
                }
            }
            RecalcTotals();
        }

        private void CropPhoto_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Count")
            {
                RecalcTotals();
            }
        }

        /// <summary>
        /// Puts the lists into the project's carts and reprices it: the totals below the lists and
        /// the lines the print set-up shows.
        /// </summary>
        private void RecalcTotals()
        {
            // With no project the totals are cleared instead of computed.
            if (m_Project == null)
            {
                PART_CountTextBlock.Text = string.Empty;
                PART_TotalPriceTextBlock.Text = string.Empty;
                return;
            }
            // The carts are rebuilt first, so the prices below always follow the lists as they are
            // now.
            FillProject();

            m_PrintInfo.RulyPricesCollection.Clear();
            foreach (PrintPhotoCart cart in m_Project.Carts)
            {
                // Copies per cart are the sum of its product counts, which FillProject has already
                // raised to at least 1 each.
                int copies = 0;
                foreach (PrintPhotoProduct product in cart.m_printphotoproducts)
                {
                    copies += product.count;
                }
                double unitPrice = GetUnitPrice((PhotoSize)cart.size, (PaperType)m_Project.paperType);
                RulyPrice line = new RulyPrice();
                line.Size = (PhotoSize)cart.size;
                line.Ruly = GetSizeDesc((PhotoSize)cart.size);
                line.PaperPrice = unitPrice.ToString("0.00");
                line.Count = copies.ToString();
                // Example: counts 2 and 3 give 5 copies; at a unit price of 1.5 the line total is
                // 7.50, and a size with no print parameter prices at 0.00.
                line.TotalPricePerRuly = Math.Round(unitPrice * copies, 2).ToString("0.00");
                line.YuanPerZhangDisplay = PhoebeGlobalUtil.GetStringByID("SID_Print_YuanPerSheet");
                line.ZhangDisplay = PhoebeGlobalUtil.GetStringByID("SID_Print_Photo");
                line.YuanDisplay = PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan");
                m_PrintInfo.RulyPricesCollection.Add(line);
            }
            // The grand total comes from m_Project after FillProject's UpdateTotals, not from the
            // sum of the lines built here.
            m_PrintInfo.TotalPrice = m_Project.TotalPrice.ToString("0.00");
            m_PrintInfo.PhotoPaper = PhoebeGlobalUtil.GetStringByID(m_Project.paperType == (int)PaperType.Type_Kodak ? "SID_Print_UnitPrice_Kodak" : "SID_Print_UnitPrice_Fuji");

            // The count shown is the project's total print count, that is the copies, not the
            // number of distinct photos.
            PART_CountTextBlock.Text = m_Project.TotalPrintCount.ToString() + " " + PhoebeGlobalUtil.GetStringByID("SID_Print_Photo");
            PART_TotalPriceTextBlock.Text = m_PrintInfo.TotalPrice + " " + PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan");
        }

        /// <summary>
        /// The lists as the project's carts (one per size that has photos), then its totals.
        /// </summary>
        private void FillProject()
        {
            List<PrintPhotoCart> carts = new List<PrintPhotoCart>();
            // Only non-empty lists become carts, so a size whose last photo is removed drops out
            // of the project and its price lines.
            for (int i = 0; i < m_DataSources.Length; i++)
            {
                if (m_DataSources[i].CropPhotosData.Count == 0)
                {
                    continue;
                }
                PrintPhotoCart cart = new PrintPhotoCart();
                cart.size = i;
                PhotoPrintParamItem param = GetPrintParam((PhotoSize)i);
                foreach (CropPhoto crop in m_DataSources[i].CropPhotosData)
                {
                    PrintPhotoProduct product = new PrintPhotoProduct();
                    product.oriFilaPath = crop.OriPhotoPath;
                    product.oriAlbumType = (int)crop.OriAlbumType;
                    product.size = i;
                    // A Count of 0 or less is stored as 1 copy, so every product prints at least
                    // once.
                    product.count = Math.Max(1, crop.Count);
                    if (param != null)
                    {
                        // The page takes the pixel size from the size's print parameter; without
                        // one the page size is left as the product made it.
                        product.info.pages.pageinfo.Width = (int)param.PixelWidth;
                        product.info.pages.pageinfo.Height = (int)param.PixelHeight;
                    }
                    PrintProductImage image = product.info.pages.pageinfo.image;
                    image.photoid = crop.oriPhotoNetId;
                    image.Pixwidth = (int)crop.OriSize.Width;
                    image.Pixheight = (int)crop.OriSize.Height;
                    // The image fills the whole page, while Pixwidth and Pixheight keep the
                    // original photo's pixel size.
                    image.Width = product.info.pages.pageinfo.Width;
                    image.Height = product.info.pages.pageinfo.Height;
                    cart.m_printphotoproducts.Add(product);
                }
                carts.Add(cart);
            }
            m_Project.Carts = carts.ToArray();
            m_Project.UpdateTotals();
        }

        private static PhotoPrintParamItem GetPrintParam(PhotoSize size)
        {
            // The print parameters are a shared list; when it is not loaded every lookup gives
            // null and callers fall back to zero prices or tab headers.
            List<PhotoPrintParamItem> list = FManagerDatas.sg_PhotoPrintParamItemList;
            if (list == null)
            {
                return null;
            }
            foreach (PhotoPrintParamItem item in list)
            {
                if (item.PrintParamPhotoSize == size)
                {
                    return item;
                }
            }
            return null;
        }

        private static double GetUnitPrice(PhotoSize size, PaperType paper)
        {
            PhotoPrintParamItem param = GetPrintParam(size);
            if (param == null)
            {
                return 0;
            }
            // The param holds one price per paper type; the tested paper type takes one and every
            // other value takes the other.
            return paper == PaperType.Type_Kodak ? param.PriceKodak : param.PriceFuji;
        }

        private string GetSizeDesc(PhotoSize size)
        {
            PhotoPrintParamItem param = GetPrintParam(size);
            if (param != null && !string.IsNullOrEmpty(param.Desc))
            {
                return param.Desc;
            }
            // Without a description the size is named by the tab header at the same index, or by
            // the enum name when that item is not a TabItem.
            TabItem tab = PART_SizeTabControl.Items[(int)size] as TabItem;
            return tab == null ? size.ToString() : tab.Header.ToString();
        }
        #endregion

        #region 列表操作
        private void DeletePhotos(List<CropPhoto> photos)
        {
            // Each photo is removed from the first list that holds it; every removal raises a
            // reprice through the collection change handler.
            foreach (CropPhoto photo in photos)
            {
                foreach (PrintPhotoDataSource source in m_DataSources)
                {
                    if (source.CropPhotosData.Remove(photo))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A photo moved to another size: the lists are the project, so it is repriced.
        /// </summary>
        private void RemoveAlltabListViewData(CropPhoto photo)
        {
            // The photo argument is not used: the move has already changed the lists, so repricing
            // is all that is left.
            RecalcTotals();
        }

        /// <summary>
        /// The list menu's "modify size": the selected photos of the shown list go to the sizes
        /// and counts picked in ModifyInchWindow.
        /// </summary>
        private void SetInch(object obj)
        {
            PrintListView current = PART_SizeTabControl.SelectedContent as PrintListView;
            if (current == null || current.SelectedItems.Count == 0)
            {
                return;
            }
            // The selection is copied before the dialog because the callbacks run later and change
            // the lists the selection belongs to.
            List<CropPhoto> selected = new List<CropPhoto>();
            foreach (CropPhoto photo in current.SelectedItems)
            {
                selected.Add(photo);
            }

            ModifyInchWindow window = new ModifyInchWindow(current, current);
            window.Owner = Application.Current.MainWindow;
            window.AddSelectedPhoto = delegate(PhotoSize size, int count)
            {
                int index = (int)size;
                if (index < 0 || index >= m_DataSources.Length)
                {
                    return;
                }
                foreach (CropPhoto photo in selected)
                {
                    CropPhoto target = null;
                    foreach (CropPhoto crop in m_DataSources[index].CropPhotosData)
                    {
                        // A photo is matched in the target list by its original path, so moving it
                        // to a size where it already exists updates that entry instead of adding a
                        // second.
                        if (crop.Equals(photo.OriPhotoPath))
                        {
                            target = crop;
                            break;
                        }
                    }
                    if (target == null)
                    {
                        target = new CropPhoto(photo, size);
                        m_DataSources[index].CropPhotosData.Add(target);
                    }
                    // The picked count replaces the count rather than adding to it, and 0 becomes
                    // 1.
                    target.Count = Math.Max(1, count);
                }
            };
            window.DeleteSelectedPhoto = delegate(PhotoSize size)
            {
                int index = (int)size;
                if (index < 0 || index >= m_DataSources.Length)
                {
                    return;
                }
                foreach (CropPhoto photo in selected)
                {
                    // Walking backwards lets RemoveAt drop every match without skipping the
                    // element that moves into a removed slot.
                    for (int i = m_DataSources[index].CropPhotosData.Count - 1; i >= 0; i--)
                    {
                        if (m_DataSources[index].CropPhotosData[i].Equals(photo.OriPhotoPath))
                        {
                            m_DataSources[index].CropPhotosData.RemoveAt(i);
                        }
                    }
                }
            };
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(window);
            window.ShowWindowAnimation();
            try
            {
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
            }
        }

        private void SizeTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from the list views inside the tabs, so only changes of
            // the tab control itself update the basket's print size.
            if (e.Source == PART_SizeTabControl && PART_SizeTabControl.SelectedIndex >= 0)
            {
                FManagerDatas.s_PhotosBasketDataSource.PrintPhotoSize = (PhotoSize)PART_SizeTabControl.SelectedIndex;
            }
        }
        #endregion

        #region 按钮
        /// <summary>
        /// Stores the job as a print project (new or the one edited) and selects it in the left pane.
        /// </summary>
        private void SaveProject()
        {
            if (m_Project == null)
            {
                return;
            }
            // A blank or whitespace name keeps the project's current name.
            string name = PART_ProjectNameTextBox.Text == null ? string.Empty : PART_ProjectNameTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(name))
            {
                m_Project.Name = name;
            }
            // Carts are rebuilt before the manager stores the project, so the saved project
            // matches the lists.
            FillProject();
            PrintProjectOperationManager.UniqueInstance.UpdateAllinfo(m_Project);
            if (SetPrintProjectFocus != null)
            {
                SetPrintProjectFocus(m_Project.guid);
            }
        }

        private void SaveProjectBtn_Click(object sender, RoutedEventArgs e)
        {
            // TotalProductCount is read without FillProject here, relying on RecalcTotals having
            // rebuilt the carts after the last list change.
            if (m_Project == null || m_Project.TotalProductCount == 0)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Print_NoPhoto_ErrorTip"), sender as FrameworkElement);
                return;
            }
            SaveProject();
        }

        /// <summary>
        /// Hides the view while the user puts more photos in the basket; the main window's print
        /// add button brings them back at the size of the shown list.
        /// </summary>
        private void AddPhotoBtn_Click(object sender, RoutedEventArgs e)
        {
            // The shown tab's size is stored on the basket so the photos picked next come back
            // into that list through StartEditbyAddPhotos.
            if (PART_SizeTabControl.SelectedIndex >= 0)
            {
                FManagerDatas.s_PhotosBasketDataSource.PrintPhotoSize = (PhotoSize)PART_SizeTabControl.SelectedIndex;
            }
            this.Visibility = Visibility.Collapsed;
            if (ChangBasketPrintState != null)
            {
                ChangBasketPrintState(PhotosBasketPrintStates.PREVIEW);
            }
        }

        /// <summary>
        /// Print set-up (paper, colour correction, upload destination), then the project is saved
        /// and its print task queued: upload, order and the purchase page (001's PrintTask).
        /// </summary>
        private void PrintBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_Project == null)
            {
                return;
            }
            FillProject();
            if (m_Project.TotalProductCount == 0)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Print_NoPhoto_ErrorTip"), sender as FrameworkElement);
                return;
            }

            // True only when every photo in every list comes from a net album; the empty case
            // cannot reach here because of the check above.
            bool bAllNetPhoto = true;
            foreach (PrintPhotoDataSource source in m_DataSources)
            {
                foreach (CropPhoto crop in source.CropPhotosData)
                {
                    if (crop.OriAlbumType != AlbumType.NetAlbum)
                    {
                        bAllNetPhoto = false;
                    }
                }
            }

            // The dialog gets the shared m_PrintInfo, so the price lines it shows are the ones
            // RecalcTotals keeps current.
            PrintSetUpWindow window = new PrintSetUpWindow(bAllNetPhoto, m_Project.paperType, m_PrintListParam, m_PrintInfo);
            window.Owner = Application.Current.MainWindow;
            // Paper changes made in the dialog reach m_Project at once through OnPaperChanged, and
            // stay there when the dialog is then cancelled.
            window.PaperChanged = OnPaperChanged;
            window.Init();
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(window);
            window.ShowWindowAnimation();
            try
            {
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
            }
            // Cancelling leaves the job open and unsaved.
            if (!window.IsOKButtonProperty)
            {
                return;
            }

            // After OK the paper type is taken from PrintInchParam.papertype, overwriting what
            // OnPaperChanged set.
            m_Project.paperType = (int)PrintInchParam.papertype;
            SaveProject();
            // The task gets the project the manager now holds under this guid, which is the one
            // SaveProject just stored.
            PrintTask task = new PrintTask(window.SetupWinPrintuploadArgs, PrintProjectOperationManager.UniqueInstance.GetProjectByID(m_Project.guid));
            TaskManager.UniqueInstance.EnqueueTask(task);
            // Printing closes the view through RemoveControlEvent; m_Project is not cleared here.
            RaiseEventImpl(PhotoControlBase.RemoveControlEvent);
        }

        /// <summary>
        /// The set-up window's paper choice reprices the job at once.
        /// </summary>
        private void OnPaperChanged(PaperType paperType)
        {
            if (m_Project != null)
            {
                m_Project.paperType = (int)paperType;
                RecalcTotals();
            }
        }

        /// <summary>
        /// Back to the main window; a job with photos is kept as a print project.
        /// </summary>
        private void PrintWinBackBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_Project != null)
            {
                // Carts are rebuilt so an emptied job is not saved; a job with no products closes
                // without being stored.
                FillProject();
                if (m_Project.TotalProductCount > 0)
                {
                    SaveProject();
                }
            }
            RaiseEventImpl(PhotoControlBase.RemoveControlEvent);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each of the three title buttons does nothing when its delegate has not been set.
            if (m_CloseButtonDelegate != null)
            {
                m_CloseButtonDelegate();
            }
        }

        private void MaxBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_MaxButtonDelegate != null)
            {
                m_MaxButtonDelegate();
            }
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_MinButtonDelegate != null)
            {
                m_MinButtonDelegate();
            }
        }
        #endregion
    }
}
