/*
 * NetAlbumDataInfo carries the display fields of one online album and raises PropertyChanged on
 * every set, so a bound view follows each change. NetAlbumDataCollection keeps those rows in order
 * in an ObservableCollection, along with the load state, an index-completed flag and the account
 * name. It captures the dispatcher of the constructing thread and hands every add, move, remove
 * and clear to OwnerThread.Run with that dispatcher. Lookups and the Get...List readers walk the
 * collection directly on the caller's thread. NetAlbumSpaceShowDataSource is one static instance
 * holding the space and quota figures, and GetMonthFreeSpace narrows the monthly quota to an int.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// One online album of the left pane.
    /// </summary>
    public class NetAlbumDataInfo : INotifyPropertyChanged
    {
        private long m_lNetAlbumID;
        private string m_sNetAlbumName = string.Empty;
        private string m_sNetAlbumDesc = string.Empty;
        private long m_lPhotosCount;
        private int m_iSynState;
        private int m_iAuthrity;
        private long m_lCreateTime;
        private long m_lLastUploadTime;
        /// <summary>
        /// Starts true, so a row counts as unbound until something sets it, as FillDataInfo does
        /// from the album's two sync attributes.
        /// </summary>
        private bool m_bIsNotSyn = true;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after every setter, even when the new value equals the old one, so listeners may
        /// see repeated notifications.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public long NetAlbumIDProperty
        {
            get { return m_lNetAlbumID; }
            set { m_lNetAlbumID = value; OnPropertyChanged("NetAlbumIDProperty"); }
        }

        public string NetAlbumNameProperty
        {
            get { return m_sNetAlbumName; }
            set { m_sNetAlbumName = value; OnPropertyChanged("NetAlbumNameProperty"); }
        }

        public string NetAlbumDescProperty
        {
            get { return m_sNetAlbumDesc; }
            set { m_sNetAlbumDesc = value; OnPropertyChanged("NetAlbumDescProperty"); }
        }

        public long PhotosCountProperty
        {
            get { return m_lPhotosCount; }
            set { m_lPhotosCount = value; OnPropertyChanged("PhotosCountProperty"); }
        }

        public int SynStateProperty
        {
            get { return m_iSynState; }
            set { m_iSynState = value; OnPropertyChanged("SynStateProperty"); }
        }

        public int AuthrityProperty
        {
            get { return m_iAuthrity; }
            set { m_iAuthrity = value; OnPropertyChanged("AuthrityProperty"); }
        }

        public long CreateTime
        {
            get { return m_lCreateTime; }
            set { m_lCreateTime = value; OnPropertyChanged("CreateTime"); }
        }

        public long LastUploadTime
        {
            get { return m_lLastUploadTime; }
            set { m_lLastUploadTime = value; OnPropertyChanged("LastUploadTime"); }
        }

        public bool IsNotSyn
        {
            get { return m_bIsNotSyn; }
            set { m_bIsNotSyn = value; OnPropertyChanged("IsNotSyn"); }
        }
    }

    /// <summary>
    /// The online albums of the left pane (DataContext of the net-album section) and their load state.
    /// The rows are added, moved and dropped on the thread that made the list.
    /// </summary>
    public class NetAlbumDataCollection : INotifyPropertyChanged
    {
        private ObservableCollection<NetAlbumDataInfo> m_DataSource = new ObservableCollection<NetAlbumDataInfo>();
        private LoadNetAlbumStateEnum m_LoadState = LoadNetAlbumStateEnum.LoadNetAlbum_Init;
        private bool m_bIsIndexCompleted = false;
        private string m_sMyAccountName = string.Empty;
        /// <summary>
        /// Captured once in the constructor, so the collection must be created on the thread whose
        /// dispatcher is to own the rows; every later row change is routed to it.
        /// </summary>
        private Dispatcher m_Dispatcher;

        public NetAlbumDataCollection()
        {
            m_Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public ObservableCollection<NetAlbumDataInfo> DataSource
        {
            get { return m_DataSource; }
        }

        public LoadNetAlbumStateEnum LoadNetAlbumState
        {
            get { return m_LoadState; }
        }

        /// <summary>
        /// The state has no setter; this method is the only way to change it, and it notifies under
        /// the LoadNetAlbumState property name.
        /// </summary>
        public void SetLoadNetAlbumState(LoadNetAlbumStateEnum state)
        {
            m_LoadState = state;
            OnPropertyChanged("LoadNetAlbumState");
        }

        public bool IsIndexCompleted
        {
            get { return m_bIsIndexCompleted; }
            set { m_bIsIndexCompleted = value; OnPropertyChanged("IsIndexCompleted"); }
        }

        public string MyAccountName
        {
            get { return m_sMyAccountName; }
            set { m_sMyAccountName = value; OnPropertyChanged("MyAccountName"); }
        }

        public NetAlbumDataInfo FindNetAlbumDataInfo(long albumID)
        {
            int index;
            return FindNetAlbumDataInfo(albumID, out index);
        }

        /// <summary>
        /// Linear scan that returns the first row with a matching ID. For example, with IDs [5, 9],
        /// albumID 9 gives index 1; an ID that is not listed gives index -1 and null.
        /// </summary>
        public NetAlbumDataInfo FindNetAlbumDataInfo(long albumID, out int index)
        {
            for (int i = 0; i < m_DataSource.Count; i++)
            {
                if (m_DataSource[i].NetAlbumIDProperty == albumID)
                {
                    index = i;
                    return m_DataSource[i];
                }
            }
            index = -1;
            return null;
        }

        public void MoveAlbum(int fromIndex, int toIndex)
        {
            OwnerThread.Run(m_Dispatcher, delegate
            {
                // Both indexes are checked against the count when the delegate runs, not when
                // MoveAlbum is called, so an out-of-range move is dropped silently: with 3 rows,
                // Move(0, 3) does nothing.
                if (fromIndex < 0 || fromIndex >= m_DataSource.Count || toIndex < 0 || toIndex >= m_DataSource.Count)
                {
                    return;
                }
                m_DataSource.Move(fromIndex, toIndex);
            });
        }

        public void DeleteNetAlbumDataInfo(long albumID)
        {
            OwnerThread.Run(m_Dispatcher, delegate
            {
                // The lookup happens inside the delegate, so the index matches the collection at
                // removal time; an unknown ID is a no-op.
                int index;
                if (FindNetAlbumDataInfo(albumID, out index) != null)
                {
                    m_DataSource.RemoveAt(index);
                }
            });
        }

        /// <summary>
        /// Lists the row at position (at the end for -1), or moves it there when it is listed.
        /// </summary>
        public void PutNetAlbumDataInfo(NetAlbumDataInfo info, int position)
        {
            OwnerThread.Run(m_Dispatcher, delegate
            {
                // NetAlbumDataInfo does not override Equals, so IndexOf matches by reference; a
                // new object with the same album ID counts as not listed and would be inserted as
                // a second row.
                int index = m_DataSource.IndexOf(info);
                if (index < 0)
                {
                    // Any position outside 0..Count appends: with 4 rows, position 7 or -1 inserts
                    // at index 4, and position 2 inserts before the current third row.
                    m_DataSource.Insert(position < 0 || position > m_DataSource.Count ? m_DataSource.Count : position, info);
                }
                else if (position >= 0 && position < m_DataSource.Count && position != index)
                {
                    // A listed row moves only for an in-range position that differs from where it
                    // is; -1 or an out-of-range position leaves it in place.
                    m_DataSource.Move(index, position);
                }
            });
        }

        public void ClearNetAlbumDataInfo()
        {
            OwnerThread.Run(m_Dispatcher, delegate
            {
                m_DataSource.Clear();
            });
        }

        /// <summary>
        /// The four Get...List readers walk DataSource in the same row order, so entry i of each
        /// list belongs to the same album as long as no row change runs in between.
        /// </summary>
        public List<string> GetAlbumNameList()
        {
            List<string> list = new List<string>();
            foreach (NetAlbumDataInfo info in m_DataSource)
            {
                list.Add(info.NetAlbumNameProperty);
            }
            return list;
        }

        public List<long> GetAlbumCountList()
        {
            List<long> list = new List<long>();
            foreach (NetAlbumDataInfo info in m_DataSource)
            {
                list.Add(info.PhotosCountProperty);
            }
            return list;
        }

        public List<long> GetAlbumTimeList()
        {
            List<long> list = new List<long>();
            foreach (NetAlbumDataInfo info in m_DataSource)
            {
                list.Add(info.CreateTime);
            }
            return list;
        }

        public List<long> GetAlbumLastUploadTimeList()
        {
            List<long> list = new List<long>();
            foreach (NetAlbumDataInfo info in m_DataSource)
            {
                list.Add(info.LastUploadTime);
            }
            return list;
        }
    }

    /// <summary>
    /// The user's online space and this month's upload quota, as the server last reported them.
    /// </summary>
    public class NetAlbumSpaceShowDataSource : INotifyPropertyChanged
    {
        /// <summary>
        /// Built in the static initializer, so UniqueInstance returns this same object every time
        /// and bindings to it never need to be replaced.
        /// </summary>
        private static NetAlbumSpaceShowDataSource s_UniqueInstance = new NetAlbumSpaceShowDataSource();
        private bool m_bIsReady;
        private double m_dFullSpace;
        private double m_dFreeSpace;
        private double m_dMonthFreeSpace;
        private bool m_bIsNewUser;
        private bool m_bIsExceedUser;

        public event PropertyChangedEventHandler PropertyChanged;

        public static NetAlbumSpaceShowDataSource UniqueInstance
        {
            get { return s_UniqueInstance; }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public bool IsReady
        {
            get { return m_bIsReady; }
            set { m_bIsReady = value; OnPropertyChanged("IsReady"); }
        }

        public double FullSpace
        {
            get { return m_dFullSpace; }
            set { m_dFullSpace = value; OnPropertyChanged("FullSpace"); }
        }

        public double FreeSpace
        {
            get { return m_dFreeSpace; }
            set { m_dFreeSpace = value; OnPropertyChanged("FreeSpace"); }
        }

        public double MonthFreeSpace
        {
            get { return m_dMonthFreeSpace; }
            set { m_dMonthFreeSpace = value; OnPropertyChanged("MonthFreeSpace"); }
        }

        public bool IsNewUser
        {
            get { return m_bIsNewUser; }
            set { m_bIsNewUser = value; OnPropertyChanged("IsNewUser"); }
        }

        public bool IsExceedUser
        {
            get { return m_bIsExceedUser; }
            set { m_bIsExceedUser = value; OnPropertyChanged("IsExceedUser"); }
        }

        /// <summary>
        /// This month's remaining quota as an int; 0 or less blocks uploads.
        /// </summary>
        public int GetMonthFreeSpace()
        {
            // Clamps before the cast. For example, 3e9 returns int.MaxValue, 12.7 truncates to 12,
            // and -0.5 truncates to 0, which counts as blocked.
            if (m_dMonthFreeSpace >= int.MaxValue)
            {
                return int.MaxValue;
            }
            return (int)m_dMonthFreeSpace;
        }
    }
}
