/*
 * Specializes the personal recycle bin view model for the public space: every override sends
 * DiskSpaceType.Public to the file service. Otherwise it reuses the base's Files and SelectedFiles
 * collections, busy flags, page sizes and background workers. Clear awaits the service on the UI
 * thread. Delete and Restore hand an argument to a base BackgroundWorker, and the DoWork overrides
 * below block on each service task and return their outcome through ReportProgress or args.Result.
 */
using MemoSpace.Events;
using MemoSpace.Model;
using Prism.Events;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CustomControlLibrary.Control;
using Recreation.EntitiesLibrary.Files;
using Recreation.IService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace MemoSpace.ViewModels.Files
{ 
    public class UCPublicRecycleBinViewModel: UCPersonalRecycleBinViewModel
    {
        public UCPublicRecycleBinViewModel(IEventAggregator _eventAggregator, IFileService _fileService)
            : base(_eventAggregator, _fileService)
        {

        }

        /// <summary>
        /// Reloads from scratch: the list is emptied first, then only the first page is added
        /// (offset 0, PAGE_SIZE items). A null or empty result leaves the list empty.
        /// </summary>
        protected override async void RsetData(HdcDeviceInfo info)
        {
            Files.Clear();

            var datas = await GetDatas(DiskSpaceType.Public, 0, PAGE_SIZE); 
            if (datas!=null && datas.Count>0)
            {
                Files.AddRange(datas);
            }
        }


        protected override async void Clear()
        {
            // Does nothing when nothing is loaded or another operation is running.
            if (null == Files || Files.Count == 0 || IsBusy) return;

            WpfMessageBox dlg = new WpfMessageBox(Application.Current.Resources["RecycleBinClearTip"].ToString(), WpfMessageBoxButtonType.YesNo)
            {
                OKContent = Application.Current.Resources["RecycleBin_Clear"]?.ToString(),
                OKContentForeground = new SolidColorBrush(Colors.Red),
                CancelContent = Application.Current.Resources["Cancel"]?.ToString(),
                CancelContentForeground = new SolidColorBrush(Colors.Blue)
            };
            dlg.ShowDialog();
            // Only an OK answer goes on to clear.
            if (dlg.WpfMessageBoxResult != WpfMessageBoxResult.OK) return; 

            try
            { 
                BusyDescp = Application.Current.FindResource("RecycleBin_IsClearing").ToString();
                IsBusy = true;

                // Only the Rids of the rows currently loaded in Files are sent with the clear-all
                // action.
                long[] cids = Files.Select(ele => ele.Rid).ToArray();

                int result = await this.fileService.RecycleActionAsync(RecycleActionType.ClearAllRecycleBin, cids, DiskSpaceType.Public);

                // A nonzero result shows the failure message and returns early. The finally block
                // still resets IsBusy, but the count event below is skipped.
                if (result != 0)
                {
                    Message = Application.Current.Resources["RecycleBin_ClearFailed"].ToString();
                    IsOpen = true;
                    return;
                }
                else
                {
                    Files.Clear();
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("clear public recyclebin exception", ex);
            }
            finally
            {
                IsBusy = false;
            }

            // Reached after success or after a logged exception. Publishing true makes
            // UCRecycleBinViewModel zero the current space's count without querying the service.
            eventAggregator.GetEvent<RecycleBinCountEvent>().Publish(true);
        }

        protected override void Delete()
        {
            if (null == SelectedFiles || SelectedFiles.Count == 0 || IsBusy) return;

            WpfMessageBox dlg = new WpfMessageBox(Application.Current.Resources["RecycleBinDeleteTip"].ToString(), WpfMessageBoxButtonType.YesNo)
            {
                OKContent = Application.Current.Resources["Delete"]?.ToString(),
                OKContentForeground = new SolidColorBrush(Colors.Red),
                CancelContent = Application.Current.Resources["Cancel"]?.ToString(),
                CancelContentForeground = new SolidColorBrush(Colors.Blue)
            };
            dlg.ShowDialog();
            // Unlike Clear, this stops only on an explicit No; any other result goes on to delete.
            if (dlg.WpfMessageBoxResult == WpfMessageBoxResult.No) return;

            BusyDescp = Application.Current.FindResource("RecycleBin_IsDeleting").ToString();
            IsBusy = true;

            long[] cids = SelectedFiles.Select(data => data.Rid).ToArray();

            // The selected Rids go to the worker as a long[], the only argument type the DoWork
            // overrides accept.
            deleteWorker.RunWorkerAsync(cids);
        }
         
        protected override void Restore()
        {
            if (null == SelectedFiles || SelectedFiles.Count == 0 || IsBusy) return;

            BusyDescp = Application.Current.FindResource("RecycleBin_IsRestoring").ToString();
            IsBusy = true;

            var cids = SelectedFiles.Select(data => data.Rid).ToArray();

            restoreWorker.RunWorkerAsync(cids);
        }

        protected override void DeleteWorker_DoWork(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (args.Argument == null) return;

            var cids = args.Argument as long[];
            if (cids == null) return;

            bool hasError = false;
            var temp = cids;
            // Sends the ids in batches of PAGE_SIZE and keeps going after a failed batch, only
            // setting hasError. If PAGE_SIZE were 100, 250 ids would go as batches of 100, 100 and
            // 50. The do-while sends at least one request, even for an empty array.
            do
            {
                var splitCids = temp.Take(PAGE_SIZE).ToArray();
                var task = fileService.RecycleActionAsync(RecycleActionType.DelRecycleBinFile, splitCids, DiskSpaceType.Public);
                task.Wait();

                if (task.Result != 0) hasError = true;

                temp = temp.Skip(PAGE_SIZE).ToArray();
            }
            while (temp.Length != 0);

            // Reports once at the end, with PERCENT and the whole id array, rather than once per
            // batch.
            worker.ReportProgress(PERCENT, Tuple.Create(hasError, cids));
        }

        protected override void RestoreWorker_DoWork(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (args.Argument == null) return;

            var cids = args.Argument as long[];
            if (cids == null) return;
             
            int successCount = 0;
            bool hasError = false;
            var temp = cids;
            // Restores in batches of MAX_RESTORE_COUNT, and each call returns a progress id. An
            // empty id counts the batch as done with an error. Otherwise the progress is polled
            // every INTERVAL until successes plus failures reach the batch size.
            do
            {
                var splitCids = temp.Take(MAX_RESTORE_COUNT).ToArray();

                var task = fileService.RestoreRecycleBinFiles(splitCids, DiskSpaceType.Public);
                task.Wait();

                if (string.IsNullOrEmpty(task.Result))
                {
                    successCount += splitCids.Length;
                    hasError = true;
                    SystemLogHelper.WriteLogInfo("public recyclebin restore progressId is empty");
                }
                else
                {
                    int progressCount = 0;
                    while (progressCount < splitCids.Length)
                    {
                        Task.Delay(INTERVAL).Wait();
                        var progressTask = fileService.GetRecoverProgess(task.Result, DiskSpaceType.Public);
                        progressTask.Wait();
                        // A failed progress query stops polling for this batch without setting
                        // hasError, and the loop moves on to the next batch.
                        if(null == progressTask.Result)
                        {
                            SystemLogHelper.WriteLogInfo("public recyclebin restore progress query failed");
                            break;
                        }
                        if(progressTask.Result.ProFailure > 0)
                        {
                            hasError = true;
                        }

                        progressCount = progressTask.Result.ProSuccess + progressTask.Result.ProFailure;
                    }
                }

                temp = temp.Skip(MAX_RESTORE_COUNT).ToArray();
                // The loop ends here once the last batch has been handled.
                if(temp.Length == 0)
                {
                    break;
                }
            }
            while (successCount < cids.Length);

            worker.ReportProgress(PERCENT, Tuple.Create(hasError, cids));
        }

        protected override void QueryWorker_DoWork(object sender, DoWorkEventArgs args)
        {
            int offset = 0;
            // The page offset must arrive as a boxed int. Otherwise the method returns and
            // args.Result stays null.
            if(null != args.Argument && args.Argument is int)
            {
                offset = (int)args.Argument;
            }
            else
            {
                return;
            }
            
            var task = GetDatas(DiskSpaceType.Public, offset, PAGE_SIZE);
            task.Wait();

            // The offset and page size travel with the data, so whoever reads args.Result knows
            // which page the data belongs to.
            args.Result = Tuple.Create(offset, PAGE_SIZE, task.Result);
        }
    }
}
