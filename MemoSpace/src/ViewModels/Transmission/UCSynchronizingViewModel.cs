/*
 * Keeps the transfer page's list of unfinished sync tasks in step with the separate sync program,
 * which it queries over the named pipe MemoSpaceSyncPipe. Loaded fills the first 20 rows, sends
 * the start request if no task is syncing, and starts a one-second timer. ScrollChanged only
 * records in PageIndex which 20-row page the view has reached. Each tick fetches task counts and,
 * while tasks remain, a 40-row window around that page. UpdateCurrentPage then removes, inserts,
 * updates and moves rows so bound items keep their identity. Rates are smoothed per task, and
 * every tick publishes the counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using ElementComparers = MemoSpace.Comparers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary;
using Recreation.EntitiesLibrary.Transmit;
using Transfer = MemoSpace.Events;
using Helper = MemoSpace.Helpers;

namespace MemoSpace.ViewModels.Transmission
{
    public class UCSynchronizingViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Rows per page. The first load fetches this many, and ScrollChanged divides row counts by
        /// it to get PageIndex.
        /// </summary>
        private const int PAGE_SIZE = 20;
        /// <summary>
        /// Row height in pixels that ScrollChanged assumes when turning viewport height and scroll
        /// offset into row counts.
        /// </summary>
        private const double LINE_HEIGHT = 78;
        /// <summary>
        /// Rows fetched on each side of the current page. A tick therefore asks for PAGE_SIZE + 2 *
        /// PAGE_OFFSET = 40 rows, starting 10 rows before the page.
        /// </summary>
        private const int PAGE_OFFSET = 10;
        private const double TIMER_INTERVAL = 1000;
        /// <summary>
        /// Divisor applied to a syncing task's previous rate on a tick with no progress, so the
        /// shown rate decays instead of dropping straight to zero.
        /// </summary>
        private const long DECREMENT_FACTOR = 3;

        /// <summary>
        /// Maps a task Id to its last RATE_LIST_MAX rate samples, which UpdateData averages. A
        /// task's entry is dropped when its row is removed. The whole map is cleared when no
        /// unfinished tasks remain or a sync is started. It is used on the timer thread and, inside
        /// dispatcher calls, on the UI thread.
        /// </summary>
        private Dictionary<long, Queue<long>> rateList = new Dictionary<long, Queue<long>>();

        private IRegionManager regionManager;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why tick-time
        /// changes to TransferCollection go through Application.Current.Dispatcher.
        /// </summary>
        private System.Timers.Timer PageTimer; //分页定时器

        private ObservableCollection<TranSynEntify> transferCollection;
        /// <summary>
        /// 任务列表数据
        /// </summary>
        public ObservableCollection<TranSynEntify> TransferCollection
        {
            get
            {
                return transferCollection;
            }
            set
            {
                transferCollection = value;
                RaisePropertyChanged("TransferCollection");
            }
        }
        /// <summary>
        /// 列表页索引
        /// </summary>
        protected int PageIndex { get; set; }
        /// <summary>
        /// 页面加载命令
        /// </summary>
        public DelegateCommand LoadedCommand { get; private set; }
        /// <summary>
        /// 页面卸载命令
        /// </summary>
        public DelegateCommand UnloadedCommand { get; private set; }
        /// <summary>
        /// 滚动改变命令
        /// </summary>
        public DelegateCommand<object> ScrollChangedCommand { get; private set; }
        /// <summary>
        /// 优先同步命令
        /// </summary>
        public DelegateCommand<object> PrioritizeSyncCommand { get; private set; }
        public UCSynchronizingViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator)
        {
            regionManager = _regionManager;
            eventAggregator = _eventAggregator;
            TransferCollection = new ObservableCollection<TranSynEntify>();
            PageTimer = new System.Timers.Timer();
            PageTimer.Elapsed += PageTimer_Elapsed;
            PageTimer.Interval = TIMER_INTERVAL;
            LoadedCommand = new DelegateCommand(Loaded);
            UnloadedCommand = new DelegateCommand(Unloaded);
            PrioritizeSyncCommand = new DelegateCommand<object>(PrioritizeSync);
            ScrollChangedCommand = new DelegateCommand<object>(ScrollChanged);
        }
        /// <summary>
        /// 是否可以导航到其他页
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance when the page is navigated to again,
            // so the rows and the running timer carry over.
            return true;
        }
        /// <summary>
        /// 导航到该页时运行
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }
        /// <summary>
        /// 离开该页时运行
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }
        /// <summary>
        /// 页面加载时触发
        /// </summary>
        private void Loaded()
        {
            // Only an empty list with no running timer is filled here; otherwise the timer's
            // updates keep the rows current.
            if (TransferCollection.Count == 0 && !PageTimer.Enabled)
            {
                SyncTaskCondition condition = new SyncTaskCondition
                {
                    BeginIndex = 0,
                    PageSize = PAGE_SIZE,
                    SortType = SyncTaskSortType.维度则,
                    TaskType = SyncTaskType.未完成
                };
                List<TranSynEntify> datas = GetDatas(condition);
                if (datas != null && datas.Count > 0)
                {
                    TransferCollection.AddRange(datas);
                    // If no fetched task has status 同步中, StartSyncTask sends the start request and
                    // switches the tray icon to the syncing one.
                    if (!datas.Exists(ele => ele.Status == SyncStatus.同步中))
                    {
                        StartSyncTask();
                    }
                }
            }
            // TransferCountHelper's StopTimer is called before this page's timer starts. From then
            // on, each tick publishes TransferCountChangedEvent itself.
            Helper.TransferCountHelper.Instance.StopTimer();
            StartTimer();
        }
        /// <summary>
        /// 页面卸载时触发
        /// </summary>
        private void Unloaded()
        {
        }
        /// <summary>
        /// 优先同步
        /// </summary>
        /// <param name="obj"></param>
        private void PrioritizeSync(object obj)
        {
            // Anything that isn't a TranSynEntify is ignored. The pipe message with code 11 and
            // the task Id is sent on the thread pool, and its reply is not read.
            if (obj == null || !(obj is TranSynEntify model)) return;
            Task.Factory.StartNew(() =>
            {
                IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI,
                    11u, model.Id.ToString());
            });
        }
        /// <summary>
        /// 当列表滚动改变
        /// </summary>
        /// <param name="obj"></param>
        private void ScrollChanged(object obj)
        {
            if (obj == null || !(obj is ScrollChangedEventArgs))
                return;
            ScrollChangedEventArgs args = obj as ScrollChangedEventArgs;
            // At the top with everything visible, PageIndex is left unchanged.
            if (args.VerticalOffset == 0 && args.ViewportHeight == args.ExtentHeight)
                return;
            int vagueCount = (int)(args.ViewportHeight / LINE_HEIGHT);
            int offsetCount = args.ViewportHeight % LINE_HEIGHT == 0 ? 0 : 1;
            // The row of the last visible line, divided by PAGE_SIZE. Example: ViewportHeight 500
            // gives 6 whole rows plus 1 partial, and VerticalOffset 1600 gives 20 rows above; (6 +
            // 1 + 20) / 20 = 1, so PageIndex becomes 1.
            int newIndex = (vagueCount + offsetCount + (int)(args.VerticalOffset / LINE_HEIGHT)) / PAGE_SIZE;
            PageIndex = newIndex;
        }
        /// <summary>
        /// 定时分页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void PageTimer_Elapsed(object sender, ElapsedEventArgs args)
        {
            // Exchange sets the flag and returns its old value. A tick that finds 1 returns at
            // once, so a slow pipe call never has two ticks running together.
            if (Interlocked.Exchange(ref timerWorkingFlag, 1) != 0)
            {
                return;
            }
            try
            {
                // Both counts are fetched on every tick, even with an empty list, because they are
                // published below either way.
                int syncingCount = GetTaskCount(SyncTaskType.未完成);
                int failedCount = GetTaskCount(SyncTaskType.已失败);
                if (syncingCount > 0)
                {
                    // The window starts 10 rows before the current page, but never below 0.
                    // Example: PageIndex 1 gives 20 - 10 = 10, so rows 10–49 are fetched;
                    // PageIndex 0 gives rows 0–39.
                    int beginIndex = (PageIndex * PAGE_SIZE) > PAGE_OFFSET ? (PageIndex * PAGE_SIZE - PAGE_OFFSET) : 0;
                    int pageSize = PAGE_SIZE + 2 * PAGE_OFFSET;
                    SyncTaskCondition condition = new SyncTaskCondition
                    {
                        BeginIndex = beginIndex,
                        PageSize = pageSize,
                        SortType = SyncTaskSortType.维度则,
                        TaskType = SyncTaskType.未完成
                    };
                    List<TranSynEntify> datas = GetDatas(condition);
                    UpdateCurrentPage(datas, beginIndex, pageSize);
                }
                else
                {
                    // With no unfinished tasks left, rows are cleared asynchronously on the UI
                    // thread and all rate history is dropped.
                    if (TransferCollection.Count > 0)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            TransferCollection.Clear();
                        }));
                    }
                    rateList.Clear();
                }
                Transfer.TransferCountModel model = new Transfer.TransferCountModel
                {
                    SyncingCount = syncingCount,
                    SyncFailedCount = failedCount
                };
                eventAggregator.GetEvent<Transfer.TransferCountChangedEvent>().Publish(model);
            }
            finally
            {
                // Reset in finally so an exception during a tick doesn't leave every later tick
                // skipping.
                Interlocked.Exchange(ref timerWorkingFlag, 0);
            }
        }
        /// <summary>
        /// 更新当前页列表
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="beginIndex"></param>
        /// <param name="pageSize"></param>
        private void UpdateCurrentPage(List<TranSynEntify> datas, int beginIndex, int pageSize)
        {
            // An empty fetch result is still processed, and it then removes every row in the
            // window.
            if (datas == null || beginIndex < 0 || pageSize < 0) return;
            //计算已经不存在的数据
            List<TranSynEntify> removeDatas = GetRangeDatas(TransferCollection, beginIndex, pageSize)
                .Except(datas, new ElementComparers.TranSynEntifyComparer()).ToList();
            // Rows in the window's slice of the current list that the fresh result no longer
            // contains are removed first. The target positions below therefore count from the list
            // without them.
            RemoveDatas(removeDatas);
            //计算需要更新的数据
            List<TranSynEntify> updateDatas = TransferCollection.Intersect(datas, new ElementComparers.TranSynEntifyComparer()).ToList();
            for (int i = 0; i < datas.Count; i++)
            {
                //计算新增数据和需交换位置的数据
                int index = beginIndex + i;
                // Intersect yields items of its first sequence, so a match here is the object
                // already bound in the list. UpdateData then mutates that object instead of
                // replacing it.
                TranSynEntify updateData = updateDatas.FirstOrDefault(ele => ele.Id == datas[i].Id);
                if (updateData == null)
                {
                    // A task not yet shown is inserted at its position in the window.
                    InsertData(index, datas[i]);
                }
                else
                {
                    UpdateData(datas[i], updateData); //更新任务状态 
                    int oldIndex = TransferCollection.IndexOf(updateData);
                    // Moves only a row that sits elsewhere, and only to a position inside the
                    // list; Invoke blocks the timer thread until it is done. Example: an existing
                    // row at 15 whose fresh position is 12 moves to 12, shifting rows 12–14 down.
                    if (oldIndex != index && index < TransferCollection.Count)
                    {
                        //交换
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                TransferCollection.Move(oldIndex, index);
                            }));
                    }
                }
            }
        }
        /// <summary>
        /// 获取对应页数据
        /// </summary>
        /// <returns></returns>
        private List<TranSynEntify> GetDatas(SyncTaskCondition condition)
        {
            List<TranSynEntify> result = new List<TranSynEntify>();
            // Returns an empty list, never null, on a null condition, an empty reply, a reply
            // without Info, or an error.
            if (condition == null) return result;
            try
            {
                // Code 18 is sent with the condition as JSON. The reply is expected to deserialize
                // into HDCSynEntify, with the rows in Info.
                string resultJson = IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 
                    18u, JsonConvert.SerializeObject(condition));
                if (string.IsNullOrEmpty(resultJson))
                    return result;
                HDCSynEntify hdc = JsonConvert.DeserializeObject<HDCSynEntify>(resultJson);
                if (hdc == null || hdc.Info == null || hdc.Info.Count == 0)
                    return result;
                result.AddRange(hdc.Info);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("transfer list get syncingdatas exception:", ex);
            }
            return result;
        }
        /// <summary>
        /// 获取数据条数
        /// </summary>
        /// <param name="taskType"></param>
        /// <returns></returns>
        private int GetTaskCount(SyncTaskType taskType)
        {
            int taskCount = 0;
            try
            {
                // Code 16 is sent with the task type's numeric value as text. The reply is JSON,
                // read for its count field.
                string resultJson = IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 
                    16u, ((uint)taskType).ToString());
                if (!string.IsNullOrEmpty(resultJson))
                {
                    JToken jtoken = JToken.Parse(resultJson);
                    // A missing or non-integer count yields 0, as does an empty reply or any
                    // exception.
                    if (jtoken.SelectToken("count") == null || !int.TryParse(jtoken.SelectToken("count").ToString(), out taskCount))
                    {
                        taskCount = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("transfer list get taskcount exception:", ex);
            }
            return taskCount;
        }
        /// <summary>
        /// 开启定时器
        /// </summary>
        private void StartTimer()
        {
            if (!PageTimer.Enabled)
            {
                PageTimer.Start();
            }
        }
        /// <summary>
        /// 停止定时器
        /// </summary>
        private void StopTimer()
        {
            if (PageTimer.Enabled)
            {
                PageTimer.Stop();
            }
        }
        /// <summary>
        /// 开始同步
        /// </summary>
        private void StartSyncTask()
        {
            // Code 5 with -1 is sent fire-and-forget on the thread pool; its reply is ignored.
            Task.Factory.StartNew(() =>
            {
                IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI,
                    5u, "-1");
            });
            rateList.Clear();
            Icon icon = new Icon(App.GetResourceStream(new Uri("Resources/ic_logo_sync_24x24.ico", UriKind.Relative)).Stream);
            Helpers.TrayHelper.Current.ChangeTrayIcon(Helpers.TrayHelper.IconState.Sync);
        }
        /// <summary>
        /// 获取指定范围数据
        /// </summary>
        /// <param name="source"></param>
        /// <param name="beginIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private List<TranSynEntify> GetRangeDatas(IList<TranSynEntify> source, int beginIndex, int count)
        {
            List<TranSynEntify> datas = new List<TranSynEntify>();
            if (source != null && beginIndex >= 0 && count >= 0)
            {
                // Collects up to count rows from beginIndex, stopping at the first index past the
                // end or at any null entry. Example: with 25 rows, begin 10 and count 40 return
                // rows 10–24.
                for (int i = beginIndex; i < beginIndex + count; i++)
                {
                    TranSynEntify model = source.ElementAtOrDefault(i);
                    if (model == null)
                        break;
                    datas.Add(model);
                }
            }
            return datas;
        }
        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        private void InsertData(int index, TranSynEntify data)
        {
            if (index < 0 || data == null) return;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A new row with progress but no rate yet starts with its transferred size as its
                // rate value, so its CaculateRate isn't 0.
                if (data.CaculateRate == 0 && data.Transferredsize > 0)
                {
                    data.CaculateRate = data.Transferredsize;
                }
                TransferCollection.Insert(index, data);
            }));
        }
        /// <summary>
        /// 替换数据
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        private void ReplaceData(int index, TranSynEntify data)
        {
            if (index < 0 || data == null) return;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                TransferCollection[index] = data;
            }));
        }
        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="newData"></param>
        /// <param name="oldData"></param>
        private void UpdateData(TranSynEntify newData, TranSynEntify oldData)
        {
            if (newData == null || oldData == null) return;
            // A sample is the growth in Transferredsize since the previous tick; a shrinking value
            // counts as 0.
            long rate = newData.Transferredsize > oldData.Transferredsize ? (newData.Transferredsize - oldData.Transferredsize) : 0;
            if (newData.Transferredsize < newData.Size) //未传输完成
            {
                if (rate == 0 && oldData.CaculateRate > 0) //没有进度且有速率
                {
                    if (newData.Status == SyncStatus.同步中)
                    {
                        // With no progress while still 同步中, the sample is a third of the previous
                        // rate; other statuses repeat it unchanged. Example: a previous rate of
                        // 900 gives 300.
                        rate = oldData.CaculateRate / DECREMENT_FACTOR;
                    }
                    else
                    {
                        rate = oldData.CaculateRate;
                    }
                }
            }
            else //传输完成
            {
                // When finished with no new progress, the previous rate is repeated as the sample.
                if (rate == 0 && oldData.CaculateRate > 0) //没有进度且有速率
                {
                    rate = oldData.CaculateRate;
                }
            }
            if (!rateList.ContainsKey(oldData.Id))
            {
                rateList[oldData.Id] = new Queue<long>(RATE_LIST_MAX);
            }
            Queue<long> rateQueue = rateList[oldData.Id];
            // The queue keeps at most RATE_LIST_MAX samples, dropping the oldest first.
            if (rateQueue.Count >= RATE_LIST_MAX)
            {
                rateQueue.Dequeue();
            }
            rateQueue.Enqueue(rate);
            if (rateQueue.Count > 0)
            {
                // The shown rate is the integer mean of the kept samples. Example: samples 1000,
                // 1000 and 400 give 2400 / 3 = 800.
                rate = rateQueue.Sum() / rateQueue.Count;
            }
            // The existing bound object takes the new rate, size and status. IsShowRate stays true
            // only while the transfer is unfinished.
            oldData.CaculateRate = rate;
            oldData.Transferredsize = newData.Transferredsize;
            oldData.Status = newData.Status;
            oldData.IsShowRate = oldData.Transferredsize < oldData.Size;
        }
        /// <summary>
        /// 移除元素
        /// </summary>
        /// <param name="datas"></param>
        private void RemoveDatas(List<TranSynEntify> datas)
        {
            if (datas == null || datas.Count == 0) return;
            // Removal runs on the UI thread, and each removed task also loses its rate history.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                datas.ForEach(ele =>
                {
                    TransferCollection.Remove(ele);
                    rateList.Remove(ele.Id);
                });
            }));
        }
        /// <summary>
        /// 0 while no tick is running and 1 during one; changed only through Interlocked.Exchange.
        /// </summary>
        private int timerWorkingFlag;
        private const int RATE_LIST_MAX = 10;
    }
}
