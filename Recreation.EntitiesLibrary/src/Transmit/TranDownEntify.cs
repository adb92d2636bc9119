/*
 * Download row bound to a transfer list. The byte counts Size and DownSize feed the formatted
 * SizeStr and DownSizeStr, while speed, percent and the combined DownStr text are set from outside
 * and announced through Prism's SetProperty, which notifies only on a changed value.
 */
using MemoSpace.Helpers;
using Prism.Mvvm;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Extend;
using System;

namespace Recreation.EntitiesLibrary.Transmit
{
    public class TranDownEntify : BindableBase
    {
        /// <summary>
        /// DownStr is built here once, before any object initializer assigns Size or DownSize, so
        /// it is formed from two zero sizes; it changes later only when DownStr itself is set.
        /// </summary>
        public TranDownEntify()
        {
            DownStr = DownSizeStr + "/" + SizeStr;
        }
        public DownState State { get; set; }
        public string FileName { get; set; }
        private string thumb;
        public string Thumb { get { return thumb; } set { SetProperty(ref thumb, value); } }
        public long Size { get; set; }
        private bool isstartorstop;
        public bool IsStartorStop { get { return isstartorstop; } set { SetProperty(ref isstartorstop, value); } }
        public long DownSize { get; set; }
        public long DownSpeed { get; set; }
        private string downspeedstr;
        public string DownSpeedStr { get { return downspeedstr; } set { SetProperty(ref downspeedstr, value); } }
        private double downpercent;
        public double DownPercent { get { return downpercent; } set { SetProperty(ref downpercent, value); } }
        private string downstr;
        public string DownStr { get { return downstr; } set { SetProperty(ref downstr, value); } }
        public string SizeStr { get { return MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(this.Size); } }
        public string DownSizeStr { get { return MemoSpace.Helpers.SizeConversionHelper.ByteConversionGBMBKB(this.DownSize); } }
        public long CTime { get; set; }
        public long MTime { get; set; }
        /// <summary>
        /// Recomputed on each read: MTime goes through DateTimeExtension.ConvertStringToDateTime
        /// and is formatted as year/month/day with a trailing " - ".
        /// </summary>
        public string CompleteTime
        {
            get
            {
                return DateTimeExtension.ConvertStringToDateTime(MTime).ToString("yyyy/MM/dd") + " - ";
            }
        }
        public string SrcPath { get; set; }
        public string FileSrcPath { get; set; }
        public string ViewPath { get; set; }
        public string FilePath { get; set; }
        public string Services { get; set; }
        public MenuType MenuType { get; set; }
        public long AlbumId { get; set; }
        public string Category { get; set; }

        /// <summary>
        /// A new GUID string per instance, so two rows for the same file still get distinct Ids.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

    }
}
