/*
 * Shows the sync-failed task list, fetched in pages from the sync process over a named pipe, and
 * keeps it in step with failure-count changes. Loaded fills the first page when the list is empty
 * and subscribes to TransferCountChangedEvent; Unloaded removes that subscription. ScrollChanged
 * records which page the viewport has reached in PageIndex. OnFailedCountChanged re-reads a window
 * of rows around that page and merges it into the collection by removing, inserting, updating or
 * replacing rows by position. The retry commands send the task id, or "-1", over the same pipe on
 * background tasks.
 */
namespace MemoSpace.ViewModels.Transmission
{
    using MemoSpace.Comparers;
    using MemoSpace.Events;
    using Newtonsoft.Json;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Regions;
    using Recreation.CommonLibrary;
    using Recreation.CommonLibrary.Infrastructure;
    using Recreation.EntitiesLibrary.Transmit;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public class UCSynchronizationFailedViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Row count for the first load, and the page width used to turn a row position into
        /// PageIndex.
        /// </summary>
        private const int PAGE_SIZE = 20;

        /// <summary>
        /// Pixel height assumed for one list row; ScrollChanged divides viewport sizes and offsets
        /// by it to count rows.
        /// </summary>
        private const double LINE_HEIGHT = 78;

        /// <summary>
        /// Extra rows fetched on each side of the current page when refreshing, so rows near the
        /// page edges are also brought up to date.
        /// </summary>
        private const int PAGE_OFFSET = 5;

        private IRegionManager regionManager;

        private IEventAggregator eventAggregator;

        /// <summary>
        /// Written by ScrollChanged and read by OnFailedCountChanged; it stays 0 until the list has
        /// been scrolled.
        /// </summary>
        protected int PageIndex { get; set; }

        private ObservableCollection<TranSynEntify> syncFailedCollection;

        public ObservableCollection<TranSynEntify> SyncFailedCollection
        {
            get
            {
                return this.syncFailedCollection;
            }

            set
            {
                this.syncFailedCollection = value;
                this.RaisePropertyChanged(nameof(SyncFailedCollection));
            }
        }

        public DelegateCommand LoadedCommand { get; private set; }

        public DelegateCommand UnloadedCommand { get; private set; }

        public DelegateCommand<object> RetrySyncFileCommand { get; private set; }

        public DelegateCommand<object> ScrollChangedCommand { get; private set; }

        public UCSynchronizationFailedViewModel(
            IRegionManager _regionManager,
            IEventAggregator _eventAggregator)
        {
            this.regionManager = _regionManager;
            this.eventAggregator = _eventAggregator;
            this.SyncFailedCollection = new ObservableCollection<TranSynEntify>();

            this.LoadedCommand = new DelegateCommand(this.Loaded);
            this.UnloadedCommand = new DelegateCommand(this.Unloaded);
            this.RetrySyncFileCommand = new DelegateCommand<object>(this.RetrySyncFile);
            this.ScrollChangedCommand = new DelegateCommand<object>(this.ScrollChanged);
            // This subscription is made once here and is not removed by Unloaded, unlike the
            // count-change subscription.
            this.eventAggregator.GetEvent<AllRetryForSyncFailedEvent>().Subscribe(this.AllRetry);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void Loaded()
        {
            // Only an empty list is filled, so loading the view again keeps the rows already
            // merged by count-change refreshes.
            if (this.SyncFailedCollection.Count == 0)
            {
                SyncTaskCondition condition = new SyncTaskCondition()
                {
                    BeginIndex = 0,
                    PageSize = PAGE_SIZE,
                    SortType = SyncTaskSortType.TaskIdDesc,
                    TaskType = SyncTaskType.SyncFailedTask,
                };

                var datas = this.GetDatas(condition);
                if (datas != null && datas.Count > 0)
                {
                    this.SyncFailedCollection.AddRange(datas);
                }
            }

            // PublisherThread runs the handler on whatever thread publishes, which is why the
            // collection edits in the merge go through the dispatcher. Unloaded removes this
            // subscription, so each Loaded adds it back.
            this.eventAggregator.GetEvent<TransferCountChangedEvent>().Subscribe(this.OnFailedCountChanged, ThreadOption.PublisherThread);
        }

        private void Unloaded()
        {
            this.eventAggregator.GetEvent<TransferCountChangedEvent>().Unsubscribe(this.OnFailedCountChanged);
        }

        private void RetrySyncFile(object obj)
        {
            if (obj == null || !(obj is TranSynEntify model))
            {
                return;
            }

            // Runs on a background task so the pipe round trip does not block the UI thread; the
            // reply is discarded.
            _ = Task.Factory.StartNew(() =>
            {
                IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 8u, model.Id.ToString());
            });
        }

        private void AllRetry()
        {
            _ = Task.Factory.StartNew(() =>
            {
                // Same pipe command code as a single retry, with "-1" sent where a task id would
                // go.
                IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 8u, "-1");
            });
        }

        private void ScrollChanged(object obj)
        {
            if (obj == null || !(obj is ScrollChangedEventArgs))
            {
                return;
            }

            ScrollChangedEventArgs e = obj as ScrollChangedEventArgs;
            // At the top with all content visible there is nothing to page, so PageIndex is left
            // as it is.
            if (e.VerticalOffset == 0 && e.ViewportHeight == e.ExtentHeight)
            {
                return;
            }

            // Counts the rows that fill the viewport, rounding a partial row up, plus the rows
            // scrolled past. Example: viewport 400, offset 1600 gives 5 + 1 + 20 = 26, so
            // pageIndex = 26 / 20 = 1.
            var firstIndex = (int)(e.ViewportHeight / LINE_HEIGHT);
            var remainder = e.ViewportHeight % LINE_HEIGHT == 0 ? 0 : 1;
            var startIndex = (firstIndex + remainder) + (int)(e.VerticalOffset / LINE_HEIGHT);
            var pageIndex = startIndex / PAGE_SIZE;
            this.PageIndex = pageIndex;
        }

        private void OnFailedCountChanged(TransferCountModel model)
        {
            if (model == null)
            {
                return;
            }

            // A zero count empties the list without asking the pipe; Clear must run on the UI
            // thread.
            if (model.SyncFailedCount == 0)
            {
                if (this.SyncFailedCollection.Count > 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.SyncFailedCollection.Clear();
                    });
                }

                return;
            }

            // The window starts PAGE_OFFSET rows before the page and spans 30 rows. PageIndex 1:
            // 20 > 5, so it reads rows 15 to 44. PageIndex 0: 0 > 5 is false, so it starts at 0.
            var pageIndex = this.PageIndex * PAGE_SIZE > PAGE_OFFSET ? (this.PageIndex * PAGE_SIZE - PAGE_OFFSET) : 0;
            var pageSize = PAGE_SIZE + PAGE_OFFSET * 2;
            SyncTaskCondition condition = new SyncTaskCondition()
            {
                BeginIndex = pageIndex,
                PageSize = pageSize,
                SortType = SyncTaskSortType.TaskIdDesc,
                TaskType = SyncTaskType.SyncFailedTask,
            };

            var datas = this.GetDatas(condition);
            this.UpdateCurrentPage(datas, pageIndex, pageSize);
        }

        private void UpdateCurrentPage(List<TranSynEntify> datas, int beginIndex, int pageSize)
        {
            if (datas == null || beginIndex < 0 || pageSize < 0)
            {
                return;
            }

            // Rows in this window that no longer appear in the fresh data, as judged by
            // TranSynEntifyComparer, are removed first. Later rows shift up, so the positional
            // merge below lines up with the fetched order.
            var items = this.GetRangeDatas(this.SyncFailedCollection, beginIndex, pageSize)
                                       .Except(datas, new TranSynEntifyComparer())
                                       .ToList();

            this.RemoveDatas(items);

            // Each fetched row belongs at beginIndex + i. It is inserted past the end of the list,
            // updated in place when the ids match, and otherwise replaced.
            for (int i = 0; i < datas.Count; i++)
            {
                var index = beginIndex + i;
                // ElementAtOrDefault returns null past the end of the collection, which sends the
                // row to InsertData.
                var item = this.SyncFailedCollection.ElementAtOrDefault(index);
                if (item == null)
                {
                    //列表数据不存在，直接插入
                    this.InsertData(index, datas[i]);
                }
                else
                {
                    //如果当前位置的数据与之前一致，则之需要数据更新即可，否则需要直接替换数据
                    if (datas[i].Id == item.Id)
                    {
                        this.UpdateData(datas[i], item);
                    }
                    else
                    {
                        this.ReplaceData(beginIndex + i, datas[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the condition and sends it as pipe command 18, then returns the Info list of
        /// the deserialized HDCSynEntify reply. The result is never null: it is empty for a null
        /// condition, an empty reply, a missing or empty Info, or any exception, which is logged.
        /// </summary>
        private List<TranSynEntify> GetDatas(SyncTaskCondition condition)
        {
            List<TranSynEntify> datas = new List<TranSynEntify>();
            if (condition == null)
            {
                return datas;
            }

            try
            {
                var ret = IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 18u, JsonConvert.SerializeObject(condition));
                if (string.IsNullOrEmpty(ret))
                {
                    return datas;
                }

                HDCSynEntify hdcSynEntify = JsonConvert.DeserializeObject<HDCSynEntify>(ret);
                if (hdcSynEntify == null || hdcSynEntify.Info == null || hdcSynEntify.Info.Count == 0)
                {
                    return datas;
                }

                datas.AddRange(hdcSynEntify.Info);
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("transfer list get sync failed datas exception:", ex);
            }

            return datas;
        }

        /// <summary>
        /// Copies up to count rows starting at beginIndex and stops at the first null, which is
        /// either the end of the list or a null entry. Returns an empty list for a null source or
        /// negative arguments.
        /// </summary>
        private List<TranSynEntify> GetRangeDatas(IList<TranSynEntify> source, int beginIndex, int count)
        {
            List<TranSynEntify> datas = new List<TranSynEntify>();

            if (source != null && beginIndex >= 0 && count >= 0)
            {
                for (int i = beginIndex; i < beginIndex + count; i++)
                {
                    var item = source.ElementAtOrDefault(i);
                    if (item == null)
                    {
                        break;
                    }

                    datas.Add(item);
                }
            }

            return datas;
        }

        private void InsertData(int index, TranSynEntify data)
        {
            if (index < 0 || data == null)
            {
                return;
            }

            // Dispatcher.Invoke is synchronous, so each insert has finished before the merge loop
            // reads the collection at the next index.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.SyncFailedCollection.Insert(index, data);
            });
        }

        private void ReplaceData(int index, TranSynEntify data)
        {
            if (index < 0 || data == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                this.SyncFailedCollection[index] = data;
            });
        }

        /// <summary>
        /// Only Err and Status are copied; the existing row object and its other fields stay in the
        /// collection.
        /// </summary>
        private void UpdateData(TranSynEntify newData, TranSynEntify oldData)
        {
            if (newData == null || oldData == null)
            {
                return;
            }

            oldData.Err = newData.Err;
            oldData.Status = newData.Status;
        }

        /// <summary>
        /// The rows come from the collection itself, so Remove finds each one by default equality
        /// and removes its first occurrence.
        /// </summary>
        private void RemoveDatas(List<TranSynEntify> datas)
        {
            if (datas == null || datas.Count == 0)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                datas.ForEach(ele =>
                {
                    this.SyncFailedCollection.Remove(ele);
                });
            });
        }
    }
}
