/*
 * Backs a personal recycle bin list view that pages its file list from a file service, and lets
 * the user delete, restore or clear those files. Three BackgroundWorkers share the Files
 * collection. The query worker fetches a page and merges it into Files by index. The delete and
 * restore workers send selected ids in batches, then report once so that the UI thread can remove
 * those rows and re-query from the remembered scroll position. Loaded and Unloaded must be paired,
 * because they subscribe and unsubscribe the aggregator events that trigger clear, delete, restore
 * and reload. IsBusy keeps these operations from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MemoSpace.Comparers;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CustomControlLibrary.Control;
using Recreation.EntitiesLibrary.Files;
using Recreation.IService;
using MemoSpace.Events;
using MemoSpace.Model;

namespace MemoSpace.ViewModels.Files
{
    public class UCPersonalRecycleBinViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Serves as both the query page length and the batch size for delete requests. For
        /// example, 450 selected ids are deleted as batches of 200, 200 and 50.
        /// </summary>
        protected const int PAGE_SIZE     = 200;
        /// <summary>
        /// Batch size for restore requests. For example, 3200 ids are restored as batches of 1500,
        /// 1500 and 200.
        /// </summary>
        protected const int MAX_RESTORE_COUNT = 1500;

        /// <summary>
        /// The only progress value the delete and restore workers report, sent once when all their
        /// batches are done. The progress handlers treat it as the finished signal.
        /// </summary>
        protected const int PERCENT       = 100;
        /// <summary>
        /// Milliseconds to wait before each restore progress poll.
        /// </summary>
        protected const int INTERVAL      = 500;
        protected IEventAggregator eventAggregator;

        /// <summary>
        /// 回收站为空
        /// </summary>
        private bool isRecycleBinEmpty = true;
        /// <summary>
        /// Set by OnFilesCollectionChanged whenever Files changes, and raises a change notification
        /// only when the value actually flips.
        /// </summary>
        public bool IsRecycleBinEmpty
        {
            get { return isRecycleBinEmpty; }
            set
            {
                if (isRecycleBinEmpty != value)
                {
                    isRecycleBinEmpty = value;
                    RaisePropertyChanged("IsRecycleBinEmpty");
                }
            }
        }

        private ObservableCollection<RecycleBinModel> files;
        /// <summary>
        /// Replacing the collection through this setter does not move the CollectionChanged
        /// handler, which the constructor attaches to the initial collection.
        /// </summary>
        public ObservableCollection<RecycleBinModel> Files
        {
            get { return files; }
            set
            {
                files = value;
                RaisePropertyChanged("Files");
            }
        }

        /// <summary>
        /// 被选中的文件
        /// </summary>
        protected List<RecycleBinModel> SelectedFiles { get; set; }

        private bool isBusy;
        /// <summary>
        /// 是否处于操作中
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            // The setter notifies only on a real change. Clear, Delete and Restore check this
            // flag, so at most one of those operations starts at a time.
            protected set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        private string busyDescp;
        /// <summary>
        /// 操作描述
        /// </summary>
        public string BusyDescp
        {
            get { return busyDescp; }
            protected set
            {
                busyDescp = value;
                RaisePropertyChanged("BusyDescp");
            }
        }

        /// <summary>
        /// The query worker loads one page at a time. The delete and restore workers run batched
        /// service calls off the UI thread and block on each task's Wait.
        /// </summary>
        protected BackgroundWorker queryWorker;
        protected BackgroundWorker deleteWorker;
        protected BackgroundWorker restoreWorker;

        /// <summary>
        /// 用于记录滚动条位置
        /// </summary>
        protected int beginIndex;
        
        public DelegateCommand LoadedCommand { get; protected set; }
        public DelegateCommand UnloadedCommand { get; protected set; }
        public DelegateCommand<object> ScrollChangedCommand { get; protected set; }
        public DelegateCommand<object> SelectionChangedCommand { get; protected set; }

        protected Recreation.IService.IFileService fileService;

        /// <summary>
        /// The delete and restore workers share Worker_RunWorkerCompleted, which only handles the
        /// error case. Their normal completion is driven by the single progress report at PERCENT.
        /// </summary>
        public UCPersonalRecycleBinViewModel(IEventAggregator _eventAggregator,IFileService _fileService)
        {
            eventAggregator = _eventAggregator;
            fileService    = _fileService;
            Files          = new ObservableCollection<RecycleBinModel>();
            Files.CollectionChanged += OnFilesCollectionChanged;
            SelectedFiles  = new List<RecycleBinModel>();

            LoadedCommand          = new DelegateCommand(Loaded);
            UnloadedCommand        = new DelegateCommand(Unloaded);
            ScrollChangedCommand   = new DelegateCommand<object>(ScrollChanged);
            SelectionChangedCommand = new DelegateCommand<object>(SelectionChanged);

            queryWorker            = new BackgroundWorker();
            queryWorker.DoWork    += QueryWorker_DoWork;
            queryWorker.RunWorkerCompleted += QueryWorker_RunWorkerCompleted;

            deleteWorker           = new BackgroundWorker();
            deleteWorker.DoWork   += DeleteWorker_DoWork;
            deleteWorker.ProgressChanged += DeleteWorker_ProgressChanged;
            deleteWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            deleteWorker.WorkerReportsProgress = true;

            restoreWorker          = new BackgroundWorker();
            restoreWorker.DoWork  += RestoreWorker_DoWork;
            restoreWorker.ProgressChanged += RestoreWorker_ProgressChanged;
            restoreWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            restoreWorker.WorkerReportsProgress = true;
        }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        /// <summary>
        /// Subscribes on every load, and Unloaded removes the same four handlers. Then starts a
        /// query at the remembered beginIndex unless an operation or query is already running.
        /// IsLoading is cleared in QueryWorker_RunWorkerCompleted.
        /// </summary>
        protected virtual void Loaded()
        {
            eventAggregator.GetEvent<RecycleBinClearEvent>().Subscribe(Clear);
            eventAggregator.GetEvent<RecycleBinDeleteEvent>().Subscribe(Delete);
            eventAggregator.GetEvent<RecycleBinRestoreEvent>().Subscribe(Restore);
            eventAggregator.GetEvent<ToggleDeviceChangedEvent>().Subscribe(RsetData);

            if (!IsBusy && !queryWorker.IsBusy)
            {
                IsLoading = true;
                queryWorker.RunWorkerAsync(beginIndex);
            }
        }

        /// <summary>
        /// Mirrors Loaded so that a view which is not shown does not react to clear, delete,
        /// restore or device-change events.
        /// </summary>
        protected virtual void Unloaded()
        {
            eventAggregator.GetEvent<RecycleBinClearEvent>().Unsubscribe(Clear);
            eventAggregator.GetEvent<RecycleBinDeleteEvent>().Unsubscribe(Delete);
            eventAggregator.GetEvent<RecycleBinRestoreEvent>().Unsubscribe(Restore);
            eventAggregator.GetEvent<ToggleDeviceChangedEvent>().Unsubscribe(RsetData);
        }
        
        /// <summary>
        /// Takes the raw ScrollChangedEventArgs from the view. Any other argument is ignored.
        /// </summary>
        protected void ScrollChanged(object obj)
        {
            if (obj == null || !(obj is ScrollChangedEventArgs))
            {
                return;
            }
            ScrollChangedEventArgs args = obj as ScrollChangedEventArgs;
            // Keeps one viewport of margin above the current offset, floored at zero. For example,
            // offset 350 with viewport 20 gives 330, and offset 10 with viewport 20 gives 0.
            beginIndex                  = args.VerticalOffset - args.ViewportHeight > 0 ? (int)(args.VerticalOffset - args.ViewportHeight) : 0;

            if (!IsBottomToScrollViewer(args.VerticalOffset, args.ViewportHeight, args.ExtentHeight))
            {
                return;
            }
            // The next page starts at Files.Count, so it is appended after the rows already
            // loaded.
            if (!IsBusy && !queryWorker.IsBusy)
            {
                queryWorker.RunWorkerAsync(Files.Count);
            }
        }
        /// <summary>
        /// Rebuilds SelectedFiles from the DataGrid's current selection on every change, then
        /// publishes whether anything is selected.
        /// </summary>
        protected void SelectionChanged(object obj)
        {
            if (obj == null || !(obj is SelectionChangedEventArgs))
            {
                return;
            }
            SelectionChangedEventArgs args = obj as SelectionChangedEventArgs;
            DataGrid dataGrid              = args.Source as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            SelectedFiles.Clear();
            if (dataGrid.SelectedItems != null && dataGrid.SelectedItems.Count > 0)
            {
                SelectedFiles.AddRange(dataGrid.SelectedItems.Cast<RecycleBinModel>());
                eventAggregator.GetEvent<RecycleBinSelectedFilesEvent>().Publish(true);
            }
            else
            {
                eventAggregator.GetEvent<RecycleBinSelectedFilesEvent>().Publish(false);
            } 
        }

        /// <summary>
        /// Runs on a device toggle. It clears the list and loads the first page directly with await
        /// instead of through queryWorker, and it leaves beginIndex unchanged.
        /// </summary>
        protected virtual async void RsetData(HdcDeviceInfo info)
        {
            Files.Clear();
            List<RecycleBinModel> data = await GetDatas(DiskSpaceType.SPACE_0_TYPE, 0, PAGE_SIZE);
            if (data != null && data.Count > 0)
            {
                Files.AddRange(data);
            }
        }

        /// <summary>
        /// Asks for confirmation and proceeds only on OK. The ids sent are the Rids of the rows
        /// currently loaded in Files.
        /// </summary>
        protected virtual async void Clear()
        {
            if (Files == null || Files.Count == 0 || IsBusy)
            {
                return;
            }
            WpfMessageBox dialog = new WpfMessageBox(Application.Current.Resources["RecycleBinClearTip"].ToString(), WpfMessageBoxButtonType.OKCancel)
            {
                OKContent = Application.Current.Resources["RecycleBin_Clear"]?.ToString(),
                OKContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red),
                CancelContent = Application.Current.Resources["Cancel"]?.ToString(),
                CancelContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue)
            };
            dialog.ShowDialog();
            if (dialog.WpfMessageBoxResult != WpfMessageBoxResult.OK)
            {
                return;
            }
            try
            {
                BusyDescp         = Application.Current.FindResource("RecycleBin_IsClearing").ToString();
                IsBusy            = true;
                long[] allFileIds = Files.Select(ele => { return ele.Rid; }).ToArray();
         
                // A result of zero counts as success. Any other value shows a failure message and
                // returns before the count event is published. The finally block still resets
                // IsBusy.
                int result        = await fileService.RecycleActionAsync(RecycleActionType.CLEAR_ACTION, allFileIds, DiskSpaceType.SPACE_0_TYPE);
                if (result != 0)
                {
                    Message       = Application.Current.Resources["RecycleBin_ClearFailed"].ToString();
                    IsOpen        = true;
                    
                    return;
                }
                else
                {
                    Files.Clear();
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("clear personal recyclebin exception:", ex);
            }
            finally
            {
                IsBusy        = false;
            }
            // Runs after success or after a logged exception, but not after a non-zero result.
            eventAggregator.GetEvent<RecycleBinCountEvent>().Publish(true);
        }

        /// <summary>
        /// Works only on the current selection. Unlike Clear, only a Cancel result aborts; any
        /// other dialog result goes on to delete.
        /// </summary>
        protected virtual void Delete()
        {
            if (SelectedFiles == null || SelectedFiles.Count == 0 || IsBusy)
            {
                return;
            }
            WpfMessageBox dialog = new WpfMessageBox(Application.Current.Resources["RecycleBinDeleteTip"].ToString(), WpfMessageBoxButtonType.OKCancel)
            {
                OKContent = Application.Current.Resources["Delete"]?.ToString(),
                OKContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red),
                CancelContent = Application.Current.Resources["Cancel"]?.ToString(),
                CancelContentForeground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue)
            };
            dialog.ShowDialog();
            if (dialog.WpfMessageBoxResult == WpfMessageBoxResult.Cancel)
            {
                return;
            }
            BusyDescp         = Application.Current.FindResource("RecycleBin_IsDeleting").ToString();
            IsBusy            = true;
            long[] fileIds    = SelectedFiles.Select(data => { return data.Rid; }).ToArray();
            // IsBusy stays true until DeleteWorker_ProgressChanged or, on an exception,
            // Worker_RunWorkerCompleted resets it.
            deleteWorker.RunWorkerAsync(fileIds);
        }

        /// <summary>
        /// Runs on the worker thread. It sends the ids in PAGE_SIZE batches, waiting for each call,
        /// and records whether any batch returned non-zero.
        /// </summary>
        protected virtual void DeleteWorker_DoWork(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker               = sender as BackgroundWorker;

            if (args.Argument == null || !(args.Argument is long[]))
            {
                return;
            }
            long[] argus                          = args.Argument as long[];
            bool hasError                         = false;
            long[] fileIds                        = argus;
            do
            {
                long[] targetIds                  = fileIds.Take(PAGE_SIZE).ToArray();
                Task<int> task                    = fileService.RecycleActionAsync(RecycleActionType.DELETE_ACTION, targetIds, DiskSpaceType.SPACE_0_TYPE);
                task.Wait();
                if (task.Result!=0)
                {
                    hasError                      = true;
                }
                // Drops the batch just sent. The loop ends once nothing remains.
                fileIds                           = fileIds.Skip(PAGE_SIZE).ToArray();
            } while (fileIds.Length != 0);
            // Reports once with the error flag and the full original id array. The handler runs on
            // the thread that started the worker, which lets it touch Files.
            worker.ReportProgress(PERCENT, Tuple.Create(hasError,argus));
        }

        /// <summary>
        /// Removes every requested id from Files whether or not its batch failed. The re-query from
        /// beginIndex then brings the list back in line with the server.
        /// </summary>
        protected void DeleteWorker_ProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            if (!(args.UserState is Tuple<bool, long[]> userTuple))
            {
                return;
            }
            RemoveFilesByIds(Files, userTuple.Item2);

            if (args.ProgressPercentage == PERCENT)
            {
                // IsBusy is cleared first so that the following check can start the refresh query.
                IsBusy            = false;
                if (userTuple.Item1)
                {
                    Message       = Application.Current.Resources["RecycleBin_PleaseRetryDeleteForPartFiles"].ToString();
                    IsOpen        = true;
                }
                if (!IsBusy && !queryWorker.IsBusy)
                {
                    queryWorker.RunWorkerAsync(beginIndex);
                }
            }
        }

        /// <summary>
        /// 删除、还原出错结束时，结束操作中状态并提示重试
        /// </summary>
        protected void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            // A null Error means the worker either finished normally, with cleanup already done in
            // its progress handler, or returned early on a bad argument.
            if (args.Error == null)
            {
                return;
            }
            SystemLogHelper.WriteErrorInfo("recyclebin worker exception:", args.Error);
            IsBusy               = false;
            // Picks the retry message by which worker raised the error.
            Message              = Application.Current.Resources[sender == deleteWorker ? "RecycleBin_PleaseRetryDeleteForPartFiles" : "RecycleBin_PleaseRetryRestoreForPartFiles"].ToString();
            IsOpen               = true;
        }

        /// <summary>
        /// Unlike Delete and Clear, restoring asks for no confirmation.
        /// </summary>
        protected virtual void Restore()
        {
            if (SelectedFiles == null || SelectedFiles.Count == 0 || IsBusy)
            {
                return;
            }
            BusyDescp            = Application.Current.FindResource("RecycleBin_IsRestoring").ToString();
            IsBusy               = true;
            long[] fileIds       = SelectedFiles.Select(data => { return data.Rid; }).ToArray();
            restoreWorker.RunWorkerAsync(fileIds);
        }

        /// <summary>
        /// For each batch of up to MAX_RESTORE_COUNT ids, requests a restore and gets back a
        /// progress id. It then polls progress every INTERVAL milliseconds until successes plus
        /// failures reach the batch size.
        /// </summary>
        protected virtual void RestoreWorker_DoWork(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker               = sender as BackgroundWorker;
            if (args.Argument == null || !(args.Argument is long[]))
            {
                return;
            }
            long[] argus                          = args.Argument as long[];
            bool hasError                         = false;
            int doneNumber                        = 0;
            long[] fileIds                        = argus;
            do
            {
                long[] currIds                    = fileIds.Take(MAX_RESTORE_COUNT).ToArray();
                Task<string> task                 = fileService.RestoreRecycleBinFiles(currIds, DiskSpaceType.SPACE_0_TYPE);
                task.Wait();
                // An empty progress id counts the whole batch as done with an error, and no
                // polling happens.
                if (string.IsNullOrEmpty(task.Result))
                {
                    doneNumber                   += currIds.Length;
                    hasError                      = true;
                    SystemLogHelper.WriteLogInfo("personal recyclebin restore progressId is empty");
                }
                else
                {
                    int progressCount             = 0;
                    while (progressCount < currIds.Length)
                    {
                        Task.Delay(INTERVAL).Wait();
                        Task<RecoverProgressData> taskRP = fileService.GetRecoverProgess(task.Result, DiskSpaceType.SPACE_0_TYPE);
                        taskRP.Wait();
                        // A null progress result stops polling this batch, and the loop moves on
                        // to the next batch.
                        if (taskRP.Result == null)
                        {
                            SystemLogHelper.WriteLogInfo("personal recyclebin restore progress query failed");
                            break;
                        }
                        if (taskRP.Result.ProFailure>0)
                        {
                            hasError              = true;
                        }
                        // Polling continues while this sum is below the batch length. For example,
                        // a batch of 1500 with 1200 successes and 10 failures polls again.
                        progressCount             = taskRP.Result.ProSuccess + taskRP.Result.ProFailure;
                    }
                }
                fileIds                           = fileIds.Skip(MAX_RESTORE_COUNT).ToArray();
                // Exit when all batches are sent. The do-while condition also stops the loop once
                // the count of failed-batch ids reaches the total.
                if (fileIds.Length == 0)
                {
                    break;
                }
            } while (doneNumber < argus.Length);
            worker.ReportProgress(PERCENT, Tuple.Create(hasError, argus));
        }

        /// <summary>
        /// Handles the single restore report the same way as deletion: it removes the requested
        /// rows, clears IsBusy, shows a retry message if any batch failed, and refreshes from
        /// beginIndex.
        /// </summary>
        protected void RestoreWorker_ProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            if (!(args.UserState is Tuple<bool, long[]> userTuple))
            {
                return;
            }
            RemoveFilesByIds(Files, userTuple.Item2);

            if (args.ProgressPercentage == PERCENT)
            {
                IsBusy               = false;
                if (userTuple.Item1)
                {
                    Message          = Application.Current.Resources["RecycleBin_PleaseRetryRestoreForPartFiles"].ToString();
                    IsOpen           = true;
                }
                if (!IsBusy && !queryWorker.IsBusy)
                {
                    queryWorker.RunWorkerAsync(beginIndex);
                }
            }
        }

        /// <summary>
        /// The local beginIndex shadows the field and holds the worker argument. A missing or
        /// non-int argument returns without setting Result, so the completion handler ignores that
        /// run.
        /// </summary>
        protected virtual void QueryWorker_DoWork(object sender, DoWorkEventArgs args)
        {
            int beginIndex;
            if (args.Argument != null)
            {
                object argObj                             = args.Argument;
                if (argObj is int)
                {
                    beginIndex                            = (int)argObj;
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
            Task<List<RecycleBinModel>> task              = GetDatas(DiskSpaceType.SPACE_0_TYPE, beginIndex, PAGE_SIZE);
            // Blocking is acceptable here because this runs on the worker thread.
            task.Wait();
            // Passes the start index and page size along with the data, so the completion handler
            // can merge into the same window it asked for.
            args.Result                                   = Tuple.Create(beginIndex, PAGE_SIZE, task.Result);
        }

        /// <summary>
        /// Merges the fetched page into Files at its starting index. Loaded rows in that window
        /// that are missing from the new page are removed, and then rows are inserted or replaced
        /// position by position.
        /// </summary>
        protected void QueryWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (!(args.Result is Tuple<int, int, List<RecycleBinModel>> tuple))
            {
                return;
            }

            IsLoading                                     = false;
            var beginIndex                                = tuple.Item1;
            var pageSize                                  = tuple.Item2;
            List<RecycleBinModel> targetDatas             = tuple.Item3;

            // Compares with RecycleBinModelComparer. For example, with 300 rows loaded and
            // beginIndex 100, rows 100 to 299 that do not appear in the new page are removed
            // first.
            List < RecycleBinModel > oldChanges           = GetRangeDatas(Files, beginIndex, pageSize).Except(targetDatas, new RecycleBinModelComparer()).ToList();
           
            if (oldChanges!=null && oldChanges.Count>0)
            {
                foreach (var old in oldChanges)
                {
                    Files.Remove(old);  
                }
            }

            //只接在已有的列表之后，列表变短时不留空位
            for (int i = 0; i < targetDatas.Count && beginIndex + i <= Files.Count; i++)
            {
                int currIndex                             = beginIndex + i;
                // Yields null once currIndex equals Files.Count. In that case the row is appended
                // instead of replaced.
                RecycleBinModel file                      = Files.ElementAtOrDefault(currIndex);
                if (file==null)
                {
                    Files.Insert(currIndex, targetDatas[i]);
                }
                else if (targetDatas[i].Rid!=file.Rid)
                {
                    // Replaces the row only when the Rid differs, so unchanged rows keep their
                    // existing instances.
                    Files[currIndex]                      = targetDatas[i];
                }
            }
            // Published after every completed query with false, while Clear publishes true.
            eventAggregator.GetEvent<RecycleBinCountEvent>().Publish(false);
        }

        protected void OnFilesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (sender is System.Collections.IList iList)
            {
                // Any add, remove, replace or reset updates the empty flag from the current count.
                IsRecycleBinEmpty             = iList.Count > 0 ? false : true;
            }
        }

        /// <summary>
        /// 分页查询个人回收站的文件
        /// </summary>
        /// <param name="beginIndex">查询文件起点</param>
        protected async Task<List<RecycleBinModel>> GetDatas(DiskSpaceType spaceType, int beginIndex, int  pageSize = 200)
        {
            // Always returns a list. It is empty when the response or its file list is null or
            // empty, or when the call throws, because the exception is logged.
            List<RecycleBinModel> datas = new List<RecycleBinModel>();
            try
            {
                FileBrowRequestEntity request  = new FileBrowRequestEntity()
                {
                    Limit                      = pageSize,
                    Offset                     = beginIndex,
                    Category                   = spaceType
                };

                RecycleBrowReponseEntity result  = await fileService.GetRecycleBinFileAsync(request);
                if(result == null || result.Data == null || result.Data.Files == null || result.Data.Files.Count == 0)
                {
                    return datas;
                }

                // Copies each response entity field by field into a RecycleBinModel.
                datas.AddRange(result.Data.Files.Select(data => { return new RecycleBinModel()
                {
                    Count = data.Count,
                    Dtime = data.Dtime,
                    Mime = data.Mime,
                    Name = data.Name,
                    Path = data.Path,
                    Rid = data.Rid,
                    Size = data.Size,
                    Thumb = data.Thumb,
                    Type = data.Type
                }; }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("recyclebin query exception:", ex);
            }
            return datas;
        }
        
        /// <summary>
        /// Returns at most pageSize consecutive items starting at beginIndex, and stops early at a
        /// null element or at the end. For example, 250 items with beginIndex 200 and pageSize 200
        /// give 50 items. A beginIndex equal to the count gives an empty list.
        /// </summary>
        protected List<RecycleBinModel> GetRangeDatas(IList<RecycleBinModel> source, int beginIndex, int pageSize)
        {
            List<RecycleBinModel> result                     = new List<RecycleBinModel>();
            if (source == null || source.Count == 0 || pageSize <= 0 || beginIndex > source.Count)
            {
                return result;
            }
            for (int i = beginIndex; i < source.Count; i++)
            {
                RecycleBinModel binModel                     = source.ElementAtOrDefault(i);
                if (binModel == null)
                {
                    break;
                }
                result.Add(binModel);
                if (result.Count == pageSize)
                {
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// For each id, removes the first row with that Rid. Ids that are not loaded are skipped.
        /// </summary>
        protected void RemoveFilesByIds(IList<RecycleBinModel> source, long[] ids)
        {
            if (source == null || source.Count == 0 || ids == null || ids.Length == 0)
            {
                return;
            }
            foreach (long id in ids)
            {
                // A linear search for each id, so the cost grows with both the id count and the
                // list length.
                RecycleBinModel data                       = source.FirstOrDefault(ele => ele.Rid == id);
                if (data!=null)
                {
                    source.Remove(data);
                }
            }
        }

        /// <summary>
        /// True only when the offset is non-zero and offset plus viewport exactly equals the
        /// extent. For example, offset 80, viewport 20 and extent 100 gives true. An offset of 0 is
        /// never treated as the bottom.
        /// </summary>
        protected bool IsBottomToScrollViewer(double vOffset, double viewportHeight, double extentHeight)
        {
            if (vOffset == 0)
            {
                return false;
            }
            if (vOffset + viewportHeight == extentHeight)
            {
                return true;
            }
            return false;
        }
    }
}
