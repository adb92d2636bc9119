namespace MemoSpace
{
    public class RegionNames
    {
        /// <summary>
        /// 文件管理 - 右侧显示的视图
        /// </summary>
        public const string MainRegion = "MainRightContentRegion";

        /// <summary>
        /// 移动相册  -  右侧显示的视图
        /// </summary>
        public const string PhotosRegion = "MainPhotos";

        /// <summary>
        /// 文件管理 -  回收站 - 右侧显示的视图
        /// </summary>
        public const string RecycleBinRegion = "RecycleBinRegion";

        /// <summary>
        /// 传输列表 - 右侧显示的视图
        /// </summary>
        public const string TransferListRegion = "TransferListRegion";

        /// <summary>
        /// 初始向导窗口
        /// </summary>
        public const string WizardRegion = "WizardRegion";
    }
}
