/*
 * Upload row bound to a transfer list, the upload-side counterpart of the download row. Size and
 * UploadSize feed the formatted SizeStr and UploadSizeStr on each read, while the speed, percent
 * and UploadStr text are assigned by callers.
 */
using MemoSpace.Helpers;
using Prism.Mvvm;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Extend;
using System;

namespace Recreation.EntitiesLibrary.Transmit
{
    public class TranUploadEntify : BindableBase
    {
        /// <summary>
        /// UploadStr is formed once from UploadSize and Size before an object initializer can set
        /// them, so it starts from two zero sizes and changes later only when UploadStr is
        /// assigned.
        /// </summary>
        public TranUploadEntify()
        {
            UploadStr = UploadSizeStr + "/" + SizeStr;
        }
        public UploadState State { get; set; }
        public string FileName { get; set; }
        private string thumb;
        /// <summary>
        /// These setters call RaisePropertyChanged directly, so each assignment notifies even when
        /// the value is the same; SetProperty is not used in this class.
        /// </summary>
        public string Thumb { get { return thumb; } set { thumb = value; RaisePropertyChanged("Thumb"); } }
        public long Size { get; set; }
        private bool isstartorstop;
        public bool IsStartorStop { get { return isstartorstop; } set { isstartorstop = value; RaisePropertyChanged("IsStartorStop"); } }
        public long UploadSize { get; set; }
        public long UploadSpeed { get; set; }
        private string Uploadspeedstr;
        public string UploadSpeedStr { get { return Uploadspeedstr; } set { Uploadspeedstr = value; RaisePropertyChanged("UploadSpeedStr"); } }
        private double uploadPercent;
        public double UploadPercent { get { return uploadPercent; } set { uploadPercent = value; RaisePropertyChanged("UploadPercent"); } }
        private string uploadStr;
        public string UploadStr { get { return uploadStr; } set { uploadStr = value; RaisePropertyChanged("UploadStr"); } }
        public string SizeStr { get { return MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(this.Size); } }
        public string UploadSizeStr { get { return MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(this.UploadSize); } }
        public long CTime { get; set; }
        public long MTime { get; set; }
        /// <summary>
        /// Built on each read from MTime through DateTimeExtension.ConvertStringToDateTime,
        /// formatted as year/month/day with a trailing " - ".
        /// </summary>
        public string CompleteTime
        {
            get
            {
                return DateTimeExtension.ConvertStringToDateTime(MTime).ToString("yyyy/MM/dd") + " - ";
            }
        }
        public string FileSrcPath { get; set; }
        public string FilePath { get; set; }
        public long FileId { get; set; }
        public string SessionId { get; set; }
        public string Services { get; set; }
        public int UploadType { get; set; }
        public string DeviceId { get; set; }
        public long TaskId { get; set; }

        public MenuType MenuType { get; set; }
        public long AlbumId { get; set; }
        public long AddTime { get; set; }
        public string AlbumName { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Gets a fresh GUID string per instance; a deserialized Id would overwrite it after
        /// construction.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
    }
}
