/*
 * Models print projects as plain classes that XmlSerializer writes: a project holds one cart per
 * print size, each cart holds products, and each product is one photo with a copy count and page
 * and image sizes. PrintProjectOperationManager is the single owner. It loads all projects from
 * PrintProjects.xml in the app-data folder, mirrors each project as a PrintProject item in the
 * left-pane list, and after each public change saves the whole store again through a temporary
 * file. Totals are recomputed from the carts with the unit prices that GetPrintParam finds for
 * each size, using the Kodak or the Fuji price according to the project's paper type. All store
 * access goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// One printable size with its prices, from PrintParam.xml's product node.
    /// </summary>
    public class PhotoPrintParamItem
    {
        /// <summary>
        /// Compared with the int value of a PhotoSize in GetPrintParam, as a second way for an item
        /// to match a size.
        /// </summary>
        public int Type;
        public PhotoSize PrintParamPhotoSize = PhotoSize.Type_None;
        public string Desc = string.Empty;
        /// <summary>
        /// UpdateTotals uses PriceFuji unless the project's paperType is Kodak, in which case it
        /// uses PriceKodak.
        /// </summary>
        public double PriceFuji;
        public double PriceKodak;
        /// <summary>
        /// AddPrintPhoto truncates these to int to get a new product's page size.
        /// </summary>
        public double PixelWidth;
        public double PixelHeight;
        public double SizePercent;
        public double CropPercent;
        public double CmWidth;
        public double CmHeight;
    }

    /// <summary>
    /// The picture on a print page: the photo, its URLs once uploaded, its page size and its own pixels.
    /// </summary>
    public class PrintProductImage
    {
        /// <summary>
        /// The net photo ID, or 0 for a local file. Together with the file path it decides whether
        /// a photo is already in a cart.
        /// </summary>
        public long photoid;
        public string OFURL = string.Empty;
        public string MFURL = string.Empty;
        public string SFURL = string.Empty;
        public string CSFURL = string.Empty;
        public int Width;
        public int Height;
        /// <summary>
        /// The image's own pixel size, copied from Photo.m_iOriWidth and m_iOriHeight. These are 0
        /// when the thumbnail cache did not report a size.
        /// </summary>
        public int Pixwidth;
        public int Pixheight;
    }

    /// <summary>
    /// The page of a print product: its size in pixels and the picture on it.
    /// </summary>
    public class PrintProductPageInfo
    {
        public int Width;
        public int Height;
        public PrintProductImage image = new PrintProductImage();
    }

    public class PrintProductPages
    {
        public PrintProductPageInfo pageinfo = new PrintProductPageInfo();
    }

    public class PrintProductInfo
    {
        public PrintProductPages pages = new PrintProductPages();
    }

    /// <summary>
    /// One photo to print at one size, count copies.
    /// </summary>
    public class PrintPhotoProduct
    {
        public PrintProductInfo info = new PrintProductInfo();
        public string oriFilaPath = string.Empty;
        /// <summary>
        /// The int value of an AlbumType. NetAlbum makes UpdateTotals set sContainNetPhoto to "1".
        /// </summary>
        public int oriAlbumType;
        public string preview = string.Empty;
        /// <summary>
        /// The int value of the PhotoSize, matching the size of the cart that holds the product.
        /// </summary>
        public int size;
        /// <summary>
        /// Starts at 1. Adding the same photo at the same size again raises this count instead of
        /// adding a second product.
        /// </summary>
        public int count = 1;
    }

    /// <summary>
    /// The products of one print size.
    /// </summary>
    public class PrintPhotoCart
    {
        /// <summary>
        /// The int value of a PhotoSize. GetCart keeps at most one cart per size, because it
        /// returns an existing cart before it creates one.
        /// </summary>
        public int size;
        public List<PrintPhotoProduct> m_printphotoproducts = new List<PrintPhotoProduct>();
    }

    /// <summary>
    /// A print project as stored and as sent to the print service (serialised with XmlSerializer).
    /// ExcuteState is the int of PrintProjectExecuteStates as a string; isAnonyCommuniwithPELVITIX
    /// is "0" when the project is ordered anonymously, "1" for a logged-in account.
    /// </summary>
    public class PrintProjectXML
    {
        public string guid = string.Empty;
        public string Name = string.Empty;
        public string URL = string.Empty;
        public string OrderNumber = string.Empty;
        public string ExcuteState = ((int)PrintProjectExecuteStates.NoExcute).ToString();
        public string NetUserName = string.Empty;
        public string pphoto = string.Empty;
        public string isAnonyCommuniwithPELVITIX = "0";
        /// <summary>
        /// "1" when some product comes from a net album. UpdateTotals sets it, and ClearItem resets
        /// it to "0".
        /// </summary>
        public string sContainNetPhoto = "0";
        /// <summary>
        /// The int value of a PaperType. Any value other than Kodak is priced at the Fuji price.
        /// </summary>
        public int paperType = (int)PaperType.Type_Fuji;
        public double TotalPrice;
        public int TotalPrintCount;
        public int TotalProductCount;
        /// <summary>
        /// An array rather than a list. GetCart grows it by copying into a list and back. It starts
        /// empty so that loops over it need no null check.
        /// </summary>
        public PrintPhotoCart[] Carts = new PrintPhotoCart[0];

        /// <summary>
        /// Makes this project a deep copy of the other.
        /// </summary>
        public void Copy(PrintProjectXML other)
        {
            // Copying a project onto itself is skipped, which keeps UpdateAllinfo correct when it
            // is given a project that is already stored.
            if (other == null || other == this)
            {
                return;
            }
            // Writing the other project to XML and reading it back makes a new object graph, so
            // this project shares no carts or products with the other one.
            XmlSerializer serializer = new XmlSerializer(typeof(PrintProjectXML));
            PrintProjectXML copy;
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, other);
                using (StringReader reader = new StringReader(writer.ToString()))
                {
                    copy = (PrintProjectXML)serializer.Deserialize(reader);
                }
            }
            // Every field is taken over one by one because the object itself must stay the same
            // instance: the store's list and its callers keep this reference.
            guid = copy.guid;
            Name = copy.Name;
            URL = copy.URL;
            OrderNumber = copy.OrderNumber;
            ExcuteState = copy.ExcuteState;
            NetUserName = copy.NetUserName;
            pphoto = copy.pphoto;
            isAnonyCommuniwithPELVITIX = copy.isAnonyCommuniwithPELVITIX;
            sContainNetPhoto = copy.sContainNetPhoto;
            paperType = copy.paperType;
            TotalPrice = copy.TotalPrice;
            TotalPrintCount = copy.TotalPrintCount;
            TotalProductCount = copy.TotalProductCount;
            // A null array is replaced with an empty one so that loops over Carts stay safe.
            Carts = copy.Carts == null ? new PrintPhotoCart[0] : copy.Carts;
        }

        /// <summary>
        /// Removes every product and clears the totals.
        /// </summary>
        public void ClearItem()
        {
            // The carts themselves are dropped, not just emptied, so later additions create new
            // carts.
            Carts = new PrintPhotoCart[0];
            TotalPrice = 0;
            TotalPrintCount = 0;
            TotalProductCount = 0;
            sContainNetPhoto = "0";
        }

        internal PrintPhotoCart GetCart(int size, bool bCreate)
        {
            // Sizes are looked up by int. The first cart with that size is returned.
            foreach (PrintPhotoCart cart in Carts)
            {
                if (cart.size == size)
                {
                    return cart;
                }
            }
            // With bCreate false, a size that has no cart gives null.
            if (!bCreate)
            {
                return null;
            }
            PrintPhotoCart newCart = new PrintPhotoCart();
            newCart.size = size;
            // The array is rebuilt with the new cart at its end, so carts stay in the order their
            // sizes were first used.
            List<PrintPhotoCart> carts = new List<PrintPhotoCart>(Carts);
            carts.Add(newCart);
            Carts = carts.ToArray();
            return newCart;
        }

        /// <summary>
        /// Recounts products and copies, and the price from the print sizes' prices of the paper.
        /// </summary>
        public void UpdateTotals()
        {
            int products = 0;
            int copies = 0;
            double price = 0;
            bool bNetPhoto = false;
            foreach (PrintPhotoCart cart in Carts)
            {
                double unitPrice = 0;
                // A size that has no parameter item counts its copies at a unit price of 0.
                PhotoPrintParamItem param = PrintProjectOperationManager.GetPrintParam((PhotoSize)cart.size);
                if (param != null)
                {
                    // Example: with a unit price of 0.5 and products of 2 and 3 copies, this loop
                    // adds 2 products and 5 copies and a price of 2.5.
                    unitPrice = paperType == (int)PaperType.Type_Kodak ? param.PriceKodak : param.PriceFuji;
                }
                foreach (PrintPhotoProduct product in cart.m_printphotoproducts)
                {
                    products++;
                    copies += product.count;
                    price += unitPrice * product.count;
                    if (product.oriAlbumType == (int)AlbumType.NetAlbum)
                    {
                        bNetPhoto = true;
                    }
                }
            }
            TotalProductCount = products;
            TotalPrintCount = copies;
            // The sum is rounded to two decimals only once, after adding every cart, not per
            // product.
            TotalPrice = Math.Round(price, 2);
            // Products that come from net albums set this flag to "1" when the totals are
            // recounted.
            sContainNetPhoto = bNetPhoto ? "1" : "0";
        }
    }

    /// <summary>
    /// A print project in the left-pane list.
    /// </summary>
    public class PrintProject : INotifyPropertyChanged
    {
        private string m_sPrintProjectId = string.Empty;
        private string m_sName = string.Empty;
        private PrintProjectExecuteStates m_State = PrintProjectExecuteStates.NoExcute;
        private bool m_bIsSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public string PrintProjectId
        {
            get { return m_sPrintProjectId; }
            set { m_sPrintProjectId = value; OnPropertyChanged("PrintProjectId"); }
        }

        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; OnPropertyChanged("Name"); }
        }

        public PrintProjectExecuteStates State
        {
            get { return m_State; }
            set { m_State = value; OnPropertyChanged("State"); }
        }

        public bool IsSelected
        {
            get { return m_bIsSelected; }
            set { m_bIsSelected = value; OnPropertyChanged("IsSelected"); }
        }
    }

    /// <summary>
    /// The print projects of the left pane.
    /// </summary>
    public class PrintProjectDataSource : INotifyPropertyChanged
    {
        private ObservableCollection<PrintProject> m_ProjectsData = new ObservableCollection<PrintProject>();
        private bool m_bIsShowInfo;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<PrintProject> ProjectsData
        {
            get { return m_ProjectsData; }
        }

        public bool IsShowInfo
        {
            get { return m_bIsShowInfo; }
            set
            {
                m_bIsShowInfo = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsShowInfo"));
                }
            }
        }

        /// <summary>
        /// IDs are compared as exact, case-sensitive strings. The first matching item is returned,
        /// or null when none matches.
        /// </summary>
        internal PrintProject Find(string projectID)
        {
            foreach (PrintProject project in m_ProjectsData)
            {
                if (project.PrintProjectId == projectID)
                {
                    return project;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The file of the print projects, &lt;AppData&gt;\PrintProjects.xml.
    /// </summary>
    public class PrintProjectStore
    {
        public string Cookies = string.Empty;
        public List<PrintProjectXML> Projects = new List<PrintProjectXML>();
    }

    /// <summary>
    /// The store of print projects: created, given photos, renamed, moved through their order
    /// states; every change is saved to &lt;AppData&gt;\PrintProjects.xml at once.
    /// </summary>
    public class PrintProjectOperationManager
    {
        /// <summary>
        /// The store file name, joined to the path returned by GetExtractDirPath for the app-data
        /// folder.
        /// </summary>
        public const string sPrintProjectFileName = "PrintProjects.xml";
        private static PrintProjectOperationManager s_UniqueInstance = null;
        private static object s_InstanceLock = new object();
        /// <summary>
        /// Guards m_Store and the list updates. Monitor locks can be re-entered, so public methods
        /// may call GetProjectByID and Save while already holding this lock.
        /// </summary>
        private object m_Lock = new object();
        private PrintProjectStore m_Store = new PrintProjectStore();
        private string m_sFilePath;
        private PrintProjectDataSource m_DataSource = new PrintProjectDataSource();

        internal PrintProjectOperationManager()
        {
            // The constructor loads at once. m_DataSource is set by its field initializer before
            // this runs, so Load has a list to fill.
            m_sFilePath = PhoebeGlobalUtil.GetExtractDirPath(PhoebeGlobalUtil.GetAppDataPath()) + sPrintProjectFileName;
            Load();
        }

        /// <summary>
        /// The left pane's list; a list put here is filled from the project file.
        /// </summary>
        public PrintProjectDataSource printprojectDS
        {
            get { return m_DataSource; }
            set
            {
                // Assigning a new list makes Load read the file again and fill that list.
                m_DataSource = value;
                Load();
            }
        }

        public static PrintProjectOperationManager UniqueInstance
        {
            get
            {
                // The instance is created on first use, under a lock, so only one manager, and one
                // loaded store, ever exists.
                lock (s_InstanceLock)
                {
                    if (s_UniqueInstance == null)
                    {
                        s_UniqueInstance = new PrintProjectOperationManager();
                    }
                    return s_UniqueInstance;
                }
            }
        }

        internal static PhotoPrintParamItem GetPrintParam(PhotoSize size)
        {
            // Returns null while the parameter list is unset, and prices then count as 0.
            List<PhotoPrintParamItem> list = FManagerDatas.sg_PhotoPrintParamItemList;
            if (list == null)
            {
                return null;
            }
            foreach (PhotoPrintParamItem item in list)
            {
                // An item matches either by its PhotoSize or by its Type number. The first match
                // in list order wins.
                if (item.PrintParamPhotoSize == size || item.Type == (int)size)
                {
                    return item;
                }
            }
            return null;
        }

        private void Load()
        {
            lock (m_Lock)
            {
                // When the file is missing, m_Store keeps its current contents. At construction
                // that is an empty store.
                if (File.Exists(m_sFilePath))
                {
                    try
                    {
                        using (FileStream stream = File.OpenRead(m_sFilePath))
                        {
                            m_Store = (PrintProjectStore)new XmlSerializer(typeof(PrintProjectStore)).Deserialize(stream);
                        }
                    }
                    catch (Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("[PrintProjectOperationManager] " + m_sFilePath + ": " + ex.Message, true);
                        // A file that cannot be read is logged and replaced by an empty store. The
                        // next Save then overwrites the file.
                        m_Store = new PrintProjectStore();
                    }
                }
                // The left-pane list is rebuilt from the store, so it mirrors the store's projects
                // in their stored order.
                printprojectDS.ProjectsData.Clear();
                foreach (PrintProjectXML project in m_Store.Projects)
                {
                    printprojectDS.ProjectsData.Add(CreateListItem(project));
                }
            }
        }

        private static PrintProject CreateListItem(PrintProjectXML project)
        {
            PrintProject item = new PrintProject();
            item.PrintProjectId = project.guid;
            item.Name = project.Name;
            // The state is stored as an int string and cast back to the enum here.
            item.State = (PrintProjectExecuteStates)PhoebeGlobalUtil.StringToInt(project.ExcuteState);
            return item;
        }

        private void Save()
        {
            lock (m_Lock)
            {
                try
                {
                    // The store is written to a side file first, so a failure while serialising
                    // leaves the old file in place. The old file is deleted before the move
                    // because File.Move does not replace an existing file.
                    string tempPath = m_sFilePath + ".tmp";
                    using (FileStream stream = File.Create(tempPath))
                    {
                        new XmlSerializer(typeof(PrintProjectStore)).Serialize(stream, m_Store);
                    }
                    if (File.Exists(m_sFilePath))
                    {
                        File.Delete(m_sFilePath);
                    }
                    File.Move(tempPath, m_sFilePath);
                }
                catch (Exception ex)
                {
                    // A save failure is only logged. The change stays in memory and is written
                    // with the next successful save.
                    PhoebeGlobalTrace.WriteMsgLog("[PrintProjectOperationManager] save: " + ex.Message, true);
                }
            }
        }

        public PrintProjectXML GetProjectByID(string projectID)
        {
            lock (m_Lock)
            {
                foreach (PrintProjectXML project in m_Store.Projects)
                {
                    // Returns the stored object itself, not a copy, so callers that change it
                    // change the store.
                    if (project.guid == projectID)
                    {
                        return project;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Stores the project: a new guid adds it to the list, a known one is overwritten.
        /// </summary>
        public void UpdateAllinfo(PrintProjectXML data)
        {
            // Data without a guid is ignored, because the guid is the only key of a project.
            if (data == null || string.IsNullOrEmpty(data.guid))
            {
                return;
            }
            lock (m_Lock)
            {
                PrintProjectXML project = GetProjectByID(data.guid);
                if (project == null)
                {
                    project = new PrintProjectXML();
                    m_Store.Projects.Add(project);
                }
                // A new project is first added empty and then filled by Copy. Copy does nothing
                // when data is already that stored object, but the list item is still refreshed
                // and saved below.
                project.Copy(data);
                PrintProject item = printprojectDS.Find(project.guid);
                if (item == null)
                {
                    printprojectDS.ProjectsData.Add(CreateListItem(project));
                }
                else
                {
                    item.Name = project.Name;
                    item.State = (PrintProjectExecuteStates)PhoebeGlobalUtil.StringToInt(project.ExcuteState);
                }
                // The whole store is saved after every update.
                Save();
            }
        }

        public void DeletePrintProject(string projectID)
        {
            lock (m_Lock)
            {
                PrintProjectXML project = GetProjectByID(projectID);
                if (project != null)
                {
                    // The project is removed from both the store and the left-pane list, and
                    // either may already be absent. The store is saved even when nothing was
                    // found.
                    m_Store.Projects.Remove(project);
                }
                PrintProject item = printprojectDS.Find(projectID);
                if (item != null)
                {
                    printprojectDS.ProjectsData.Remove(item);
                }
                Save();
            }
        }

        /// <summary>
        /// Takes every product of the photo out of the project and recounts its totals.
        /// </summary>
        public void DeletePhotoinPrintProject(string photoPath, PrintProjectXML data)
        {
            lock (m_Lock)
            {
                if (data == null)
                {
                    return;
                }
                // Products are matched by path alone, ignoring case, so the same file is removed
                // from every size. Carts left empty stay in the project.
                foreach (PrintPhotoCart cart in data.Carts)
                {
                    cart.m_printphotoproducts.RemoveAll(delegate(PrintPhotoProduct product)
                    {
                        return string.Equals(product.oriFilaPath, photoPath, StringComparison.OrdinalIgnoreCase);
                    });
                }
                data.UpdateTotals();
                // Save writes m_Store, so the change reaches the file only when data is an object
                // held in the store, such as the one GetProjectByID returns.
                Save();
            }
        }

        /// <summary>
        /// Adds the photos at the size. A photo already there at that size gets one copy more.
        /// A project not there yet is created for the user.
        /// </summary>
        public void AddPhotototPhotoProject(string projectID, List<RightShowPhoto> photos, PhotoSize size, string userName)
        {
            if (photos == null)
            {
                return;
            }
            lock (m_Lock)
            {
                foreach (RightShowPhoto photo in photos)
                {
                    if (photo == null || photo.PhotoProperty == null)
                    {
                        continue;
                    }
                    Photo p = photo.PhotoProperty;
                    // AddPrintPhoto does not save. This method recounts the totals and saves once
                    // after all the photos have been added.
                    AddPrintPhoto(projectID, p.FilePath, p.PhotoIDProperty, p.AlbumTypeProperty, p.m_iOriWidth, p.m_iOriHeight, size, userName);
                }
                PrintProjectXML project = GetProjectByID(projectID);
                if (project != null)
                {
                    project.UpdateTotals();
                }
                Save();
            }
        }

        internal void AddPrintPhoto(string projectID, string filePath, long photoID, AlbumType albumType, int pixWidth, int pixHeight, PhotoSize size, string userName)
        {
            lock (m_Lock)
            {
                PrintProjectXML project = GetProjectByID(projectID);
                if (project == null)
                {
                    // An unknown ID creates a project under that guid for userName, with default
                    // fields. It is added to both the store and the left-pane list.
                    project = new PrintProjectXML();
                    project.guid = projectID;
                    project.NetUserName = userName;
                    m_Store.Projects.Add(project);
                    printprojectDS.ProjectsData.Add(CreateListItem(project));
                }
                PrintPhotoCart cart = project.GetCart((int)size, true);
                foreach (PrintPhotoProduct product in cart.m_printphotoproducts)
                {
                    // A product is the same when both the file path, ignoring case, and the net
                    // photo ID match. Local photos all have ID 0, so for them only the path
                    // decides.
                    if (string.Equals(product.oriFilaPath, filePath, StringComparison.OrdinalIgnoreCase)
                        && product.info.pages.pageinfo.image.photoid == photoID)
                    {
                        product.count++;
                        project.UpdateTotals();
                        return;
                    }
                }
                PrintPhotoProduct newProduct = new PrintPhotoProduct();
                newProduct.oriFilaPath = filePath;
                newProduct.oriAlbumType = (int)albumType;
                newProduct.size = (int)size;
                PhotoPrintParamItem param = GetPrintParam(size);
                // Without a parameter item for the size, the page width and height stay 0.
                if (param != null)
                {
                    newProduct.info.pages.pageinfo.Width = (int)param.PixelWidth;
                    newProduct.info.pages.pageinfo.Height = (int)param.PixelHeight;
                }
                PrintProductImage image = newProduct.info.pages.pageinfo.image;
                image.photoid = photoID;
                image.Pixwidth = pixWidth;
                image.Pixheight = pixHeight;
                // The image is sized to fill the whole page.
                image.Width = newProduct.info.pages.pageinfo.Width;
                image.Height = newProduct.info.pages.pageinfo.Height;
                cart.m_printphotoproducts.Add(newProduct);
                project.UpdateTotals();
            }
        }

        /// <summary>
        /// Runs one change on a stored project, copies its name and state to the list item and
        /// saves. An unknown ID changes nothing and saves nothing.
        /// </summary>
        private void UpdateField(string projectID, Action<PrintProjectXML> change)
        {
            lock (m_Lock)
            {
                PrintProjectXML project = GetProjectByID(projectID);
                if (project == null)
                {
                    return;
                }
                change(project);
                PrintProject item = printprojectDS.Find(projectID);
                if (item != null)
                {
                    item.Name = project.Name;
                    item.State = (PrintProjectExecuteStates)PhoebeGlobalUtil.StringToInt(project.ExcuteState);
                }
                Save();
            }
        }

        public void UpdatePrintProjectName(string projectID, string name)
        {
            UpdateField(projectID, delegate(PrintProjectXML p) { p.Name = name; });
        }

        public void UpdatePrintProjectOrderNumber(string projectID, string orderNumber)
        {
            UpdateField(projectID, delegate(PrintProjectXML p) { p.OrderNumber = orderNumber; });
        }

        public void UpdatePrintProjectURL(string projectID, string URL)
        {
            UpdateField(projectID, delegate(PrintProjectXML p) { p.URL = URL; });
        }

        public void UpdatePrintProjectPphoto(string projectID, string pphoto)
        {
            UpdateField(projectID, delegate(PrintProjectXML p) { p.pphoto = pphoto; });
        }

        public void UpdatePrintProjectIsAnonywithPELVITIX(string projectID, string isAnony)
        {
            UpdateField(projectID, delegate(PrintProjectXML p) { p.isAnonyCommuniwithPELVITIX = isAnony; });
        }

        /// <summary>
        /// Updates and persists the project's execution state.
        /// </summary>
        public void UpdatePrintProjectExcuteState(string projectID, PrintProjectExecuteStates state)
        {
            // The state is stored as the string of its int value, the form that CreateListItem and
            // GetUpdateState read back.
            UpdateField(projectID, delegate(PrintProjectXML p) { p.ExcuteState = ((int)state).ToString(); });
        }

        public PrintProjectExecuteStates GetUpdateState(string projectID)
        {
            // An unknown project reports NoExcute.
            PrintProjectXML project = GetProjectByID(projectID);
            if (project == null)
            {
                return PrintProjectExecuteStates.NoExcute;
            }
            return (PrintProjectExecuteStates)PhoebeGlobalUtil.StringToInt(project.ExcuteState);
        }

        public PaperType GetPhotoPaperType(string projectID)
        {
            PrintProjectXML project = GetProjectByID(projectID);
            // An unknown project reports Fuji paper, the same default as a new PrintProjectXML.
            return project == null ? PaperType.Type_Fuji : (PaperType)project.paperType;
        }

        public string GetPurchaseorDetailURL(string projectID)
        {
            PrintProjectXML project = GetProjectByID(projectID);
            return project == null ? string.Empty : project.URL;
        }

        public string GetCookies()
        {
            lock (m_Lock)
            {
                return m_Store.Cookies;
            }
        }

        public void SetCookies(string cookies)
        {
            lock (m_Lock)
            {
                // Cookies are kept in the same file as the projects. Null becomes an empty string,
                // and the store is saved at once.
                m_Store.Cookies = cookies == null ? string.Empty : cookies;
                Save();
            }
        }
    }
}
