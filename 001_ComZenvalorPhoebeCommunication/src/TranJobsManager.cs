/*
 * Tracks the transfer queue for one direction. There are two singletons, one for uploads and one
 * for downloads, each with uncompleted, completed and background job lists, counters, an overall
 * progress percentage and a measured transfer speed. Transfer code reports each job's bytes
 * through SetRevDataToCacuSpeed, which updates the partial-progress fraction and starts a
 * one-second DispatcherTimer. Each tick averages the bytes moved over up to six recent ticks into
 * FlowSpeed and restarts the timer while jobs remain. The counters feed TotalProgressPercent,
 * which does not move backwards unless IsAddMonitorJobProperty is set.
 */
using System;
using System.Windows;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Threading;
using System.ComponentModel;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class TranJobsManager : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so the upload and download managers serialize their byte accounting and timer
        /// ticks against each other.
        /// </summary>
        private static readonly object s_lockJobs = new object();
        ObservableCollection<TranJob> m_TranJobs_UnCompleted = new ObservableCollection<TranJob>();
        /// <summary>
        /// Public static lock around edits to the uncompleted list; both instances and outside code
        /// that touches TranJobs_UnCompleted share it.
        /// </summary>
        public static object UnCompletedTranJob = new object();
        ObservableCollection<TranJob> m_TranJobs_Completed = new ObservableCollection<TranJob>();
        ObservableCollection<TranJob> m_TranJobs_Background = new ObservableCollection<TranJob>();

        /// <summary>
        /// Defaults to false; written through TranJobIsCompleted, which marshals the write to the
        /// UI dispatcher.
        /// </summary>
        public static readonly DependencyProperty TranJobIsCompletedProperty = DependencyProperty.Register("TranJobIsCompleted", typeof(bool), typeof(TranJobsManager), new PropertyMetadata(false));
        /// <summary>
        /// Size of the ring buffer of per-tick byte deltas used for the speed average.
        /// </summary>
        const int m_qNum = 6;
        double m_lfFlowSpeed;
        long m_nTotal;
        long m_nCompleted;
        long m_nFailed;

        TranType m_TranType;
        #region singleton

        private static volatile TranJobsManager uniqueInstanceUp = null;
        private static volatile TranJobsManager uniqueInstanceDown = null;
        private static object syncRoot = new Object();

        DateTime m_BeginTime = DateTime.Now;

        /// <summary>
        /// Sum of RevJobs at the previous tick; the difference from the current sum is the number
        /// of bytes moved during one interval.
        /// </summary>
        long m_lfRcvDataSum = 0;
        /// <summary>
        /// Partial progress of the job reported most recently, as a fraction of the whole batch; it
        /// is added on top of the finished fraction.
        /// </summary>
        double m_TranPersent = 0;
        /// <summary>
        /// Highest overall fraction shown so far; TotalProgressPercent uses it to keep the bar from
        /// going backwards.
        /// </summary>
        double m_MaxCurrentProgress = 0.0;

        /// <summary>
        /// 正在传输中的任务（上传/下载）
        /// </summary>
        Dictionary<Guid, long> RevJobs = new Dictionary<Guid, long>();
        /// <summary>
        /// Latest total length reported for each job GUID; RevJobs holds the bytes received so far
        /// for the same keys.
        /// </summary>
        Dictionary<Guid, long> TotalJobs = new Dictionary<Guid, long>();
        long[] m_qRcvDataSum;
        /// <summary>
        /// Next slot to overwrite in m_qRcvDataSum; it wraps modulo m_qNum.
        /// </summary>
        int m_qOffset;
        DispatcherTimer m_tTime = new DispatcherTimer();
        double m_dIntervalTime = 1.0;// 单位默认秒(s)

        /// <summary>
        /// Private; instances come only from UniqueInstanceUp and UniqueInstanceDown. All ring
        /// slots start at -1, meaning empty, so early averages divide by the number of ticks seen
        /// rather than by six. The timer is configured here but not started.
        /// </summary>
        TranJobsManager(TranType type)
        {
            m_lfFlowSpeed = 0;
            m_nTotal = 0;
            m_nCompleted = 0;
            m_nFailed = 0;


            m_qRcvDataSum = new long[m_qNum];
            for (int i = 0; i < m_qNum; ++i)
            {
                m_qRcvDataSum[i] = -1;
            }

            m_tTime.Tick += new EventHandler(m_tTime_Tick);
            m_tTime.Interval = TimeSpan.FromSeconds(m_dIntervalTime);

            TranTypeProperty = type;
        }

        public static TranJobsManager UniqueInstanceUp
        {
            get
            {
                // Double-checked creation: the volatile field and syncRoot give a single upload
                // instance even when several threads request it first; the download getter uses
                // the same syncRoot.
                if (uniqueInstanceUp == null)
                {
                    lock (syncRoot)
                    {
                        if (uniqueInstanceUp == null)
                        {
                            uniqueInstanceUp = new TranJobsManager(TranType.Upload);
                        }
                    }
                }
                return uniqueInstanceUp;

            }
        }

        public static TranJobsManager UniqueInstanceDown
        {
            get
            {
                if (uniqueInstanceDown == null)
                {
                    lock (syncRoot)
                    {
                        if (uniqueInstanceDown == null)
                        {
                            uniqueInstanceDown = new TranJobsManager(TranType.Download);
                        }
                    }
                }
                return uniqueInstanceDown;

            }
        }
        #endregion

        public TranType TranTypeProperty
        {
            get
            {
                return m_TranType;
            }
            set
            {
                m_TranType = value;
            }
        }

        public ObservableCollection<TranJob> TranJobs_UnCompleted
        {
            get
            {
                return m_TranJobs_UnCompleted;
            }
        }

        public ObservableCollection<TranJob> TranJobs_Completed
        {
            get
            {
                return m_TranJobs_Completed;
            }
        }

        public ObservableCollection<TranJob> TranJobs_Background
        {
            get
            {
                return m_TranJobs_Background;
            }
        }
        
        public long NumberTotal
        {
            get
            {
                return m_nTotal;
            }
            set
            {
                m_nTotal = value;
                NotifyPropertyChanged("NumberTotal");
                NotifyPropertyChanged("TotalProgressPercent");
                // When the total reaches zero, the direction's accumulated amount in Analysis is
                // posted as a user message and then cleared; a zero amount posts nothing.
                if (value == 0)
                {
                    if (m_TranType == TranType.Download)
                    {
                        if (Analysis.UniqueInstance.DownloadAmount != 0)
                        {
                            Analysis.UniqueInstance.PostUserMessage(PostMessageType.Download, Analysis.UniqueInstance.DownloadAmount.ToString());
                            Analysis.UniqueInstance.DownloadAmount = 0;
                        }
                    }
                    else
                    {
                        if (Analysis.UniqueInstance.UploadAmount != 0)
                        {                          
                            Analysis.UniqueInstance.PostUserMessage(PostMessageType.UserUpload, Analysis.UniqueInstance.UploadAmount.ToString());
                            Analysis.UniqueInstance.UploadAmount = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 已经成功完成的任务数
        /// </summary>
        public long NumberCompleted
        {
            get
            {
                // The getter clamps to 0..NumberTotal without changing the stored value; for
                // example, a stored 7 with a total of 5 reads as 5.
                if (m_nCompleted < 0)
                {
                    return 0;
                }
                if (m_nCompleted > m_nTotal)
                {
                    return m_nTotal;
                }
                return m_nCompleted;
            }
            set
            {
                m_nCompleted = value;
                NotifyPropertyChanged("NumberCompleted");
                NotifyPropertyChanged("TotalProgressPercent");
            }
        }

        /// <summary>
        /// 传输出错，需要在传输窗口重试的个数
        /// </summary>
        public long NumberFailed
        {
            get
            {
                // A negative value reads as 0 without being stored, but a value above the total is
                // clamped and written back into m_nFailed.
                if (m_nFailed < 0)
                {
                    return 0;
                }
                if (m_nFailed > m_nTotal)
                {
                    m_nFailed = m_nTotal;
                }
                return m_nFailed;
            }
            set
            {
                m_nFailed = value;
                NotifyPropertyChanged("NumberFailed");
                NotifyPropertyChanged("TotalProgressPercent");
            }
        }

        public double TranPersentProperty
        {
            get
            {
                return m_TranPersent;
            }
            set
            {
                m_TranPersent = value;
                NotifyPropertyChanged("TranPersentProperty");
                NotifyPropertyChanged("TotalProgressPercent");
            }
        }

        public bool IsAddMonitorJobProperty = false;

        /// <summary>
        /// 总进度
        /// </summary>
        public double TotalProgressPercent
        {
            // The setter discards the value; the percentage is always derived in the getter.
            set
            {

            }
            get
            {
                if (m_nTotal == 0)
                {
                    return 0;
                }
                // Example: total 4, one completed, none failed and a partial fraction of 0.125
                // give 0.375, returned as 37.5.
                double lfValue = 1.0 * (m_nCompleted + m_nFailed) / m_nTotal + TranPersentProperty;
                // While IsAddMonitorJobProperty is true, the current value becomes the new
                // maximum, so the bar may fall, for instance when added jobs raise the total.
                // Otherwise, a value lower than the stored maximum is replaced by that maximum.
                if (IsAddMonitorJobProperty)
                {
                    m_MaxCurrentProgress = lfValue;
                }
                else
                {
                    if (m_MaxCurrentProgress > lfValue)
                    {
                        lfValue = m_MaxCurrentProgress;
                    }
                    else
                    {
                        m_MaxCurrentProgress = lfValue;
                    }
                }
                // Completed plus failed plus partial can exceed 1, so the result is capped at 100.
                if (lfValue > 1.0)
                {
                    return 100.0;
                }
                else
                {
                    return lfValue * 100.0;
                }
            }
        }
        public double MaxCurrentProgress
        {
            set
            {
                m_MaxCurrentProgress = value;
            }
            get
            {
                return m_MaxCurrentProgress;
            }
        }
        public void RemoveJob(TranJob job)
        {
            lock (UnCompletedTranJob)
            {
                m_TranJobs_UnCompleted.Remove(job);
            }
            // The total is decremented but never below zero; the NumberTotal setter raises its
            // notifications and may post the Analysis amount.
            NumberTotal = m_nTotal > 0 ? m_nTotal - 1 : 0;
        }

        public void RemoveBackgroundJob(TranJob job)
        {
            m_TranJobs_Background.Remove(job);
        }

        public void RemoveFailedJob(TranJob job)
        {
            lock (UnCompletedTranJob)
            {
                m_TranJobs_UnCompleted.Remove(job);
            }
            // The failed count drops together with the total; NumberFailed reads as 0 if the count
            // goes negative.
            NumberFailed -= 1;
            NumberTotal = m_nTotal > 0 ? m_nTotal - 1 : 0;
        }

        public string FlowSpeedString
        {
            get
            {
                // Scales by powers of 1024. For example, 1536 bytes per second gives 1.50 KB/S,
                // and 500.7 gives 500 B/S because the fraction is truncated.
                if (m_lfFlowSpeed < 1024d)
                {
                    return ((int)m_lfFlowSpeed).ToString() + " B/S";
                }
                else if (m_lfFlowSpeed < 1024d * 1024d)
                {
                    double kb = m_lfFlowSpeed / 1024d;
                    return kb.ToString("#.00") + " KB/S";
                }
                else if (m_lfFlowSpeed < 1024d * 1024d * 1024d)
                {
                    double mb = m_lfFlowSpeed / 1024d / 1024d;
                    return mb.ToString("#.00") + " MB/S";
                }
                else
                {
                    double gb = m_lfFlowSpeed / 1024d / 1024d / 1024d;
                    return gb.ToString("#.00") + " GB/S";
                }
            }
        }

        public double FlowSpeed
        {
            get
            {
                return m_lfFlowSpeed;
            }
            set
            {
                m_lfFlowSpeed = value;
                // Only FlowSpeedString is notified; FlowSpeed itself raises no change.
                NotifyPropertyChanged("FlowSpeedString");
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 操作传输列表
        public TranJob GetTranJobByGuid(Guid tranJobGuid, out bool IsBackGround)
        {
            // Searches the uncompleted and then the completed list; a match in the background list
            // replaces that result and sets IsBackGround to true. When no list holds the GUID it
            // returns null with false.
            IsBackGround = false;
            TranJob item = GetTranJobByGuid(tranJobGuid);
            if (item != null)
            {
                IsBackGround = false;
            }
            for (int i = TranJobs_Background.Count - 1; i >= 0; --i)
            {
                if (TranJobs_Background[i].GuidProperty == tranJobGuid)
                {
                    IsBackGround = true;
                    item = TranJobs_Background[i];
                    break;
                }
            }
            return item;
        }

        public TranJob GetTranJobByGuid(Guid tranJobGuid)
        {
            // Scans each list from its end; an uncompleted job wins over a completed one with the
            // same GUID.
            for (int count = TranJobs_UnCompleted.Count - 1; count >= 0; --count)
            {
                if (TranJobs_UnCompleted[count].GuidProperty == tranJobGuid)
                {
                    return TranJobs_UnCompleted[count];
                }
            }
            for (int i = TranJobs_Completed.Count - 1; i >= 0; --i)
            {
                if (TranJobs_Completed[i].GuidProperty == tranJobGuid)
                {
                    return TranJobs_Completed[i];
                }
            }
            return null;
        }

        public TranJob GetTranJobByGuidInUnCompleted(Guid guid)
        {
            for (int count = TranJobs_UnCompleted.Count - 1; count >= 0; --count)
            {
                if (TranJobs_UnCompleted[count].GuidProperty == guid)
                {
                    return TranJobs_UnCompleted[count];
                }
            }
           
            return null;
        }

        public TranJob GetTranJobByGuid(Guid tranJobGuid, out int index)
        {
            index = -1;
            // Forward scan of the uncompleted list only; index is the position found, or -1 when
            // there is no match.
            for (int i = 0; i <= TranJobs_UnCompleted.Count - 1; ++i)
            {
                if (i <= TranJobs_UnCompleted.Count - 1
                    && TranJobs_UnCompleted[i].GuidProperty == tranJobGuid)
                {
                    index = i;
                    return TranJobs_UnCompleted[i];
                }
            }
            return null;
        }

        public void SetRevDataToCacuSpeed(Guid clGuid, long revData, long totalLength, int index)
        {
            // Takes a job's bytes received and total length and records both under its GUID. It
            // then updates the partial fraction, moves the job to the top of the list and starts
            // the speed timer if it is idle. All of this runs under s_lockJobs, the same lock the
            // timer tick takes.
            lock (s_lockJobs)
            {
                TotalJobs[clGuid] = totalLength;
                RevJobs[clGuid] = revData;
                if (RevJobs[clGuid] != TotalJobs[clGuid])// 刚开始Total为1是未知的
                {
                    if (RevJobs[clGuid] > 0)
                    {
                        // Partial fraction of the whole batch: 500 of 1000 bytes with four jobs
                        // gives 500 / (1000 × 4) = 0.125. The update is skipped when received
                        // equals total or when nothing has arrived yet.
                        TranPersentProperty = RevJobs[clGuid] / ((double)TotalJobs[clGuid] * m_nTotal);
                    }
                }
                lock (UnCompletedTranJob)
                {
                    // A job that reports progress at position 3 or later is moved to index 0; jobs
                    // already in the first three slots stay where they are.
                    if (index > 2 && index < TranJobs_UnCompleted.Count)
                    {
                        TranJobs_UnCompleted.Move(index, 0);
                    }
                }
                if (!m_tTime.IsEnabled)
                {
                    m_tTime.IsEnabled = true;
                    this.BeginSpeedTime();
                }
            }
        }

        private void InsertRcvDataToQueue(long newRcvData)
        {
            // A negative delta is stored as 0, so it cannot lower the average.
            m_qRcvDataSum[m_qOffset] = (newRcvData < 0 ? 0 : newRcvData);
            m_qOffset = (++m_qOffset) % m_qNum;
        }

        private void GetRcvDataFromQueue(out long rcvData, out int num)
        {
            num = 0;
            rcvData = 0;
            for (int i = 0; i < m_qNum; ++i)
            {
                // Slots still at -1 have never been written and are left out of both the sum and
                // the count.
                if (m_qRcvDataSum[i] != -1)
                {
                    num++;
                    rcvData += m_qRcvDataSum[i];
                }
            }
        }

        private void m_tTime_Tick(object myObject, EventArgs myEventArgs)
        {
            lock (s_lockJobs)
            {
                // Each tick stops the timer, measures the bytes added across all jobs since the
                // last tick and averages the buffered deltas. Example: buffered deltas of 2048 and
                // 4096 with a 1 s interval give 6144 / 2 = 3072 B/S. The timer restarts only while
                // unfinished jobs remain; otherwise it stays stopped until the next
                // SetRevDataToCacuSpeed call.
                this.EndSpeedTime();
                long rcvDataSum = 0;
                long rcvDataContinued = 0;
                long rcvData;
                int num;
                foreach (Guid key in RevJobs.Keys)
                {
                    rcvDataSum += RevJobs[key];
                }
                rcvDataContinued = rcvDataSum - m_lfRcvDataSum;
                m_lfRcvDataSum = rcvDataSum;
                //插入数据
                InsertRcvDataToQueue(rcvDataContinued);
                //获取数据
                GetRcvDataFromQueue(out rcvData, out num);
                //计算速度
                FlowSpeed = (num == 0 ? 0 : rcvData / (m_dIntervalTime * num));
                if (NumberTotal > NumberCompleted + NumberFailed)
                {
                    this.BeginSpeedTime();
                }
            }
        }

        /// <summary>
        /// 开始计时
        /// </summary>
        public void BeginSpeedTime()
        {
            // Exceptions from starting the timer are swallowed, as they are when stopping it in
            // EndSpeedTime.
            try
            {
                m_tTime.Start();
            }
            catch (Exception)
            {
            	
            }
        }

        /// <summary>
        /// 结束计时
        /// </summary>
        public void EndSpeedTime()
        {
            try
            {
                m_tTime.Stop();
            }
            catch(Exception)
            {

            }
        }

        public void ProcessTranJobCompleted()
        {
            // Resets the per-job byte maps and progress accumulators. The fields are written
            // directly, so no change notifications are raised, and the counters and lists are not
            // touched.
            RevJobs.Clear();
            TotalJobs.Clear();
            m_lfRcvDataSum = 0;
            m_MaxCurrentProgress = 0;
            m_TranPersent = 0;
        }

        public void DeleteSuccessTranJobXMLElement()
        {
            // Deletes the recover-data record of each completed job by its GUID string; the
            // completed list itself is left unchanged.
            for (int i = TranJobs_Completed.Count - 1; i >= 0; --i)
            {
                Com.Zenvalor.Phoebe.FManager.FileManager.UniqueInstance.
                    m_RecoverTranJobDataManager.DeleteTranJob(TranJobs_Completed[i].GuidProperty.ToString());
            }
        }

        public void MoveTranJob(TranJob job, bool isMoveToCompleted)
        {
            // Moves a job between the uncompleted and completed lists; only the removal from the
            // uncompleted list happens under UnCompletedTranJob, and no counter changes here.
            if (isMoveToCompleted)
            {
                lock (UnCompletedTranJob)
                {
                    m_TranJobs_UnCompleted.Remove(job);
                }
                m_TranJobs_Completed.Add(job);
            }
            else
            {
                m_TranJobs_UnCompleted.Add(job);
                m_TranJobs_Completed.Remove(job);
            }
            
        }

        public bool IsAllPrintJob()
        {
            // A download manager always answers false. For uploads, an empty uncompleted list
            // returns true; otherwise every job must have IsPrintProperty equal to 1.
            if (m_TranType == TranType.Download)
            {
                return false;
            }
            else
            {
                for (int i = m_TranJobs_UnCompleted.Count - 1; i >= 0; --i)
                {
                    if (m_TranJobs_UnCompleted[i].IsPrintProperty != 1)
                    {
                        return false;
                    }
                }
                return true;
            }  
        }
        #endregion

        public bool TranJobIsCompleted
        {
            get
            {
                return (bool)GetValue(TranJobIsCompletedProperty);
            }
            set
            {
                // The write is dispatched to the application dispatcher through
                // PhoebeGlobalUtil.Invoke_s; without a current Application nothing is set. The
                // getter calls GetValue directly, which a DependencyObject allows only on its
                // owning thread.
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                    {
                        SetValue(TranJobIsCompletedProperty, value);
                    });
                }
            }
        }
    }
}
