/*
 * Models sync transfer tasks for display. TranSyncInfo is a summary holder with plain backing
 * fields that raise no change notices, and its AllTranDatas collection carries the per-item
 * TranSynEntify rows. TranSynEntify derives from Prism's BindableBase so list rows refresh as
 * size, progress, status and speed change, and it orders itself by Priority and then CreatedTime
 * for sorting. HDCSynEntify wraps a list of those rows with an integer status.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Prism.Mvvm;
using Recreation.CommonLibrary.Extend;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Recreation.EntitiesLibrary.Transmit
{
    /// <summary>
    /// 异步任务数据实体
    /// </summary>
    public class TranSyncInfo
    {
        /// <summary>
        /// 任务id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 路径名
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 文件名 展示项
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 任务大小 展示项
        /// </summary>
        public long Size { get; set; }
        /// <summary>
        /// 已传输量总大小 展示项
        /// </summary>
        public long Transferredsize { get; set; }

        /// <summary>
        /// Backing field with no extra logic: reads and writes pass straight through, and no
        /// PropertyChanged is raised.
        /// </summary>
        private int rate;
        /// <summary>
        /// 传输速度(取最后一条不为0的速度)
        /// </summary>
        public int Rate { get { return rate; } set { rate = value; } }

        private SyncStatus status;
        /// <summary>
        /// 任务状态 展示项
        /// </summary>
        public SyncStatus Status { get { return status; } set { status = value; } }
        /// <summary>
        /// 操作类型
        /// </summary>
        public SyncOpType Optype { get; set; }
        /// <summary>
        /// 错误
        /// </summary>
        public string Err { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string Thumb { get { return thumb; } set { thumb = value; } }
        /// <summary>
        /// 文件大小
        /// </summary>
        public string TranStr { get { return tranStr; } set { tranStr = value; } }
        /// <summary>
        /// 几兆/秒
        /// </summary>
        public string TranSpeedStr { get { return tranSpeedStr; } set { tranSpeedStr = value; } }
        /// <summary>
        /// 进度百分比
        /// </summary>
        public double TranPercent { get { return tranPercent; } set { tranPercent = value; } }
        /// <summary>
        /// 文件总大小
        /// </summary>
        public string SizeStr { get { return sizeStr; } set { sizeStr = value; } }
        /// <summary>
        /// 文件已上传
        /// </summary>
        public string TranSizeStr { get { return tranSizeStr; } set { tranSizeStr = value; } }
        /// <summary>
        /// 传输类型 0是上传 1是下载
        /// </summary>
        public int TranType { get { return tranType; } set { tranType = value; } }
        /// <summary>
        /// Like the other backing fields in this class, assigning here notifies no binding, so a
        /// view sees a new value only when it rereads the object.
        /// </summary>
        private double _downloadPrecent;
        /// <summary>
        /// 下载进度
        /// </summary>
        public double DownloadPrecent { get { return _downloadPrecent; } set { _downloadPrecent = value; } }
        private int _syncTotalNumber;
        /// <summary>
        /// 同步总数
        /// </summary>
        public int SyncTotalNumber { get { return _syncTotalNumber; } set { _syncTotalNumber = value; } }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long DoneTime { get; set; }
        /// <summary>
        /// The ObservableCollection notifies when rows are added or removed; changes to a row's own
        /// progress are announced by TranSynEntify itself.
        /// </summary>
        public ObservableCollection<TranSynEntify> AllTranDatas { get; set; }

        private string thumb;
        private string tranStr;
        private string tranSpeedStr;
        private double tranPercent;
        private string sizeStr;
        private string tranSizeStr;
        private int tranType;

    }


    /// <summary>
    /// 异步任务数据实体
    /// </summary>
    public class TranSynEntify : BindableBase, IComparable<TranSynEntify>
    {
        /// <summary>
        /// 任务id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 路径名
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 文件名 展示项
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The setter raises "Size" only, although SizeStr is computed from this field.
        /// </summary>
        private long size;
        /// <summary>
        /// 任务大小 展示项
        /// </summary>
        public long Size { get { return size; } set { size = value; RaisePropertyChanged("Size"); } }
        /// <summary>
        /// The same holds for TranSizeStr: assigning here raises "Transferredsize" but sends no
        /// change notice for the formatted string.
        /// </summary>
        private long transferredsize;
        /// <summary>
        /// 已传输量总大小 展示项
        /// </summary>
        public long Transferredsize { get { return transferredsize; } set { transferredsize = value; RaisePropertyChanged("Transferredsize"); } }

        /// <summary>
        /// 传输速度
        /// </summary>
        public long Rate { get; set; }
        /// <summary>
        /// 是否显示传输速度
        /// </summary>
        public bool IsShowRate { get; set; }

        /// <summary>
        /// Every assignment raises "Status", even when the value is unchanged, because
        /// RaisePropertyChanged does not compare the old and new values.
        /// </summary>
        private SyncStatus status;
        /// <summary>
        /// 任务状态 展示项
        /// </summary>
        public SyncStatus Status { get { return status; } set { status = value; RaisePropertyChanged("Status"); } }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreatedTime { get; set; }
        /// <summary>
        /// 完成时间
        /// </summary>
        public long CompletedTime { get; set; }

        private SyncOpType optype;
        /// <summary>
        /// 操作类型
        /// </summary>
        public SyncOpType Optype { get { return optype; } set { optype = value; RaisePropertyChanged("Optype"); } }
        /// <summary>
        /// 错误
        /// </summary>
        public string Err { get; set; }
        /// <summary>
        /// 优先级
        /// </summary>
        public long Priority { get; set; }
        /// <summary>
        /// 文件类型：20文件  21文件夹
        /// </summary>
        [JsonProperty("type")]
        public DentryType DentryType { get { return dentryType; } set { dentryType = value; RaisePropertyChanged("DentryType"); } }


        /// <summary>
        /// Orders rows by Priority ascending, and by CreatedTime ascending when priorities tie, so
        /// List.Sort puts lower values first. Example: Priority 1 against 2 gives a negative
        /// result, so the first row sorts ahead; Priority 5 against 5 with CreatedTime 100 against
        /// 200 falls through to the time comparison, which is also negative. other must not be
        /// null, since its fields are read directly.
        /// </summary>
        public int CompareTo(TranSynEntify other)
        {
            if (Priority != other.Priority)
            {
                return Priority.CompareTo(other.Priority);
            }
            else
            {
                return CreatedTime.CompareTo(other.CreatedTime);
            }
        }

        /// <summary>
        /// Speed value bound by the list view, kept apart from Rate; of the two, only this one
        /// raises change notices.
        /// </summary>
        private long caculateRate;
        //视图列表绑定速度
        public long CaculateRate { get { return caculateRate; } set { caculateRate = value; RaisePropertyChanged("CaculateRate"); } }

        private string thumb;
        /// <summary>
        /// 图片
        /// </summary>
        public string Thumb { get { return thumb; } set { thumb = value; RaisePropertyChanged("Thumb"); } }

        /// <summary>
        /// Defaults to UNKNOWN, so a row built in code, or read from JSON without a "type" key,
        /// reports UNKNOWN until the setter runs.
        /// </summary>
        private DentryType dentryType = DentryType.UNKNOWN;
        /// <summary>
        /// Computed on each read: CompletedTime goes through
        /// DateTimeExtension.ConvertStringToDateTimeShort, is formatted as year/month/day, and gets
        /// a trailing " - " appended.
        /// </summary>
        public string CompleteTimeStr
        {
            get
            {
                return DateTimeExtension.ConvertStringToDateTimeShort(CompletedTime).ToString("yyyy/MM/dd") + " - ";
            }
        }

        private string tranStr;
        /// <summary>
        /// 文件大小
        /// </summary>
        public string TranStr { get { return tranStr; } set { tranStr = value; RaisePropertyChanged("TranStr"); } }
        private string tranSpeedStr;
        /// <summary>
        /// 几兆/秒
        /// </summary>
        public string TranSpeedStr { get { return tranSpeedStr; } set { tranSpeedStr = value; RaisePropertyChanged("TranSpeedStr"); } }
        /// <summary>
        /// Uses SetProperty, which raises a notice only when the value changes, unlike the
        /// RaisePropertyChanged setters here, which raise on every set.
        /// </summary>
        private double tranPercent;
        /// <summary>
        /// 进度百分比
        /// </summary>
        public double TranPercent { get { return tranPercent; } set { SetProperty(ref tranPercent, value); } }
        /// <summary>
        /// 文件总大小
        /// </summary>
        public string SizeStr { get { return MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(this.Size); } }
        /// <summary>
        /// 文件已上传
        /// </summary>
        public string TranSizeStr { get { return MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(this.Transferredsize); } }
        /// <summary>
        /// Stored as given with no range check, so values other than those named in the summary
        /// pass through.
        /// </summary>
        private int tranType;
        /// <summary>
        /// 传输类型 0是上传 1是下载
        /// </summary>
        public int TranType { get { return tranType; } set { tranType = value; RaisePropertyChanged("TranType"); } }
    }

    /// <summary>
    /// Pairs an integer status with a list of transfer rows; unlike the row type, it raises no
    /// change notices.
    /// </summary>
    public class HDCSynEntify
    {
        public List<TranSynEntify> Info { get; set; }
        public int Status { get; set; }
    }
}
