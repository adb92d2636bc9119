/*
 * Tracks active connection and device exceptions and shows the most important one as a tip.
 * ExceptionChangedEvent messages are handled on the UI thread; they add codes to exceptionBuffer
 * or remove them, and the buffer's first entry becomes ExceptionCode. Setting ExceptionCode in
 * turn drives the tip's visibility and the hand cursor. Raising or clearing exceptions also tells
 * the sync process, over a named pipe, that the network went offline or came back. Double-clicking
 * a DeviceOffline tip opens DeviceOfflineView.
 */
using MemoSpace.Core;
using MemoSpace.Events;
using MemoSpace.Helpers;
using MemoSpace.Views.Files;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MemoSpace.ViewModels.ExceptionViews
{
    public class ExceptionTipViewModel : ViewModelBase
    {
        private IRegionManager regionManager;
        private IEventAggregator eventAggregator;

        private bool isExceptionVisible;
        public bool IsExceptionVisible
        {
            get { return isExceptionVisible; }
            set
            {
                isExceptionVisible = value;
                this.RaisePropertyChanged("IsExceptionVisible");
            }
        }

        private ExceptionCode exceptionCode;
        public ExceptionCode ExceptionCode
        {
            get { return exceptionCode; }
            set
            {
                exceptionCode = value;
                this.RaisePropertyChanged("ExceptionCode");

                // Any code but None shows the tip. Only DeviceOffline shows the hand cursor, which
                // also gates the double-click navigation.
                IsExceptionVisible = (value != ExceptionCode.None);
                IsHandCursorVisible = (value == ExceptionCode.DeviceOffline);
            }
        }

        private bool isHandCursorVisible;
        public bool IsHandCursorVisible
        {
            get { return isHandCursorVisible; }
            set
            {
                isHandCursorVisible = value;
                this.RaisePropertyChanged("IsHandCursorVisible");
            }
        }

        /// <summary>
        /// Active exception codes in priority order, where index 0 is what the tip shows. Each code
        /// appears at most once. HeartBeatFailed is appended at the end, while every other code is
        /// inserted at the front.
        /// </summary>
        private List<ExceptionCode> exceptionBuffer;
 
        #region 命令定义
        public DelegateCommand<object> MouseLeftDoubleClickCommand { get; private set; }
        #endregion

        public ExceptionTipViewModel(IRegionManager _regionManager, IEventAggregator _eventAggregator)
        {
            this.regionManager = _regionManager;
            this.eventAggregator = _eventAggregator;

            exceptionBuffer = new List<ExceptionCode>();

            MouseLeftDoubleClickCommand = new DelegateCommand<object>(MouseLeftDoubleClick);
 
            eventAggregator.GetEvent<ExceptionChangedEvent>().Subscribe(OnExceptionChanged, ThreadOption.UIThread);
            eventAggregator.GetEvent<ExceptionVisibleChangedEvent>().Subscribe(OnExceptionVisibleChanged, ThreadOption.UIThread); 
        }
         
        private void MouseLeftDoubleClick(object obj)
        {
            // Acts only while DeviceOffline is displayed, and only on a MouseButtonEventArgs whose
            // ClickCount is 2. Any other parameter is ignored.
            if (!IsHandCursorVisible) return;

            if (obj == null) return;

            var e = obj as MouseButtonEventArgs;

            if (e == null) return;

            if(e.ClickCount == 2 && ExceptionCode == ExceptionCode.DeviceOffline)
            {
                regionManager.RequestNavigate("MainRightContentRegion", "DeviceOfflineView");
            } 
        }

        private void OnExceptionChanged(ExceptionMessage msg)
        { 
            if (msg == null) return;

            // A recovery removes the code and shows the new front entry, or None when the buffer
            // is empty. It then runs the exit work for that code.
            if (msg.IsRecover)
            {
                RemoveException(msg.Code);
                ExceptionCode = exceptionBuffer.Count > 0 ? exceptionBuffer[0] : ExceptionCode.None;
                ExitException(msg.Code);

                return;
            }
             
            // This check runs before the new code is added. So the offline notice goes to the sync
            // process whenever none of LocalNetworkException, DeviceOffline or HeartBeatFailed is
            // recorded yet, whatever msg.Code is.
            if(!exceptionBuffer.Contains(ExceptionCode.LocalNetworkException) 
                && !exceptionBuffer.Contains(ExceptionCode.DeviceOffline)
                && !exceptionBuffer.Contains(ExceptionCode.HeartBeatFailed))
            {
                NotifySyncDiskNetworkChanged(false);
            }

            if (!exceptionBuffer.Contains(msg.Code))
            {
                if(msg.Code == ExceptionCode.HeartBeatFailed)
                {
                    exceptionBuffer.Add(msg.Code);
                }
                else
                {
                    exceptionBuffer.Insert(0, msg.Code);
                }                
            }
                         
            // A shown exception other than HeartBeatFailed stays on display until it recovers.
            // Example: with [HeartBeatFailed] on display, DeviceOffline arrives; the buffer
            // becomes [DeviceOffline, HeartBeatFailed] and the tip switches to DeviceOffline.
            if (ExceptionCode == ExceptionCode.None || ExceptionCode == ExceptionCode.HeartBeatFailed)
            {
                ExceptionCode = exceptionBuffer[0];
            }
        }

        private void OnExceptionVisibleChanged(bool isVisible)
        {
            IsExceptionVisible = isVisible;
        }

        private void RemoveException(ExceptionCode code)
        {
            if (exceptionBuffer.Contains(code))
            {
                exceptionBuffer.Remove(code);
            }

            // Recovering the heartbeat also clears DeviceOffline and LocalNetworkException, so one
            // such recovery can remove all three network codes.
            if(code == ExceptionCode.HeartBeatFailed)
            {
                if (exceptionBuffer.Contains(ExceptionCode.DeviceOffline))
                {
                    exceptionBuffer.Remove(ExceptionCode.DeviceOffline);
                }
                if (exceptionBuffer.Contains(ExceptionCode.LocalNetworkException))
                {
                    exceptionBuffer.Remove(ExceptionCode.LocalNetworkException);
                }
            } 
        }

        private void ExitException(ExceptionCode code)
        {
            // The online notice is sent only if the heartbeat server reports the device as
            // connected, whatever code recovered.
            if (HeartBeatServer.Instance.IsDeviceConnected)
            {
                NotifySyncDiskNetworkChanged(true);
            }

            //关闭特定的提示
            if (code == ExceptionCode.DeviceOffline)
            {
                // Leaves DeviceOfflineView by publishing GoBackEvent. This happens only when that
                // view is the first active view in MainRightContentRegion, matched by its exact
                // type name.
                var activeView = regionManager.Regions["MainRightContentRegion"].ActiveViews
                    .FirstOrDefault();  
                if (null == activeView) return;
                string name = activeView.GetType().Name;
                if ("DeviceOfflineView".Equals(name, StringComparison.Ordinal))
                {
                    eventAggregator.GetEvent<GoBackEvent>().Publish();
                }
            } 
        }

        private void NotifySyncDiskNetworkChanged(bool isNetworkConnected)
        {
            if (!isNetworkConnected)
            {
                SystemLogHelper.WriteLogInfo("notify syncdisk network offline");

                // Sent on a background task without waiting, so the UI thread does not block on
                // the pipe.
                Task.Factory.StartNew(() => { 
                    IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, (uint)CommandHelper.CommonCmd.NotifyNetworkOffline, string.Empty);
                }); 

                return;
            }

            SystemLogHelper.WriteLogInfo("notify syncdisk network online");

            Task.Factory.StartNew(() =>
            {
                int count = 0;
                bool isResultSuccess = false;
                // Sends at most ten times, and stops early on success or once the device
                // disconnects. An empty reply jumps straight to the loop condition. Example: three
                // empty replies followed by a reply whose Code reads "0" end the loop after the
                // fourth send.
                do
                {
                    var result = IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI,
                        (uint)CommandHelper.CommonCmd.NotifyNetworkOnlineSync,
                        CommonFunHelper.Current.SetModelToJson(MainContext.Current.SetData.SyncPath));

                    if (string.IsNullOrEmpty(result) && count < 10)
                    {
                        count++;
                        continue;
                    }

                    try
                    {
                        // A reply that is not valid JSON, or an empty reply on the last try,
                        // throws in Parse and counts as a failed attempt.
                        var codeToken = JToken.Parse(result).SelectToken("Code");
                        isResultSuccess = "0".Equals((string)codeToken);
                    }
                    catch (Exception)
                    {
                    }

                    count++;
                }
                while (!isResultSuccess 
                && count < 10 
                && HeartBeatServer.Instance.IsDeviceConnected);
            });
        }
    }
}
