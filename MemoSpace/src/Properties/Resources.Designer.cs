namespace MemoSpace.Properties
{
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MemoSpace.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   查找类似 相册名不能它为空。 的本地化字符串。
        /// </summary>
        public static string AlbumNameNotEmpty
        {
            get
            {
                return ResourceManager.GetString("AlbumNameNotEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 全选 的本地化字符串。
        /// </summary>
        public static string AllChose
        {
            get
            {
                return ResourceManager.GetString("AllChose", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 宝宝相册 的本地化字符串。
        /// </summary>
        public static string BabyAlbum
        {
            get
            {
                return ResourceManager.GetString("BabyAlbum", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 创建相册失败，请重试。 的本地化字符串。
        /// </summary>
        public static string CreateAlbumFailed
        {
            get
            {
                return ResourceManager.GetString("CreateAlbumFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 删除相册 的本地化字符串。
        /// </summary>
        public static string DeleteAlbum
        {
            get
            {
                return ResourceManager.GetString("DeleteAlbum", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 删除相册失败，请重试。 的本地化字符串。
        /// </summary>
        public static string DeleteAlbumFailed
        {
            get
            {
                return ResourceManager.GetString("DeleteAlbumFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 删除文件将从系统永久删除文件（请先确认是否之前已下载），是否确认删除？ 的本地化字符串。
        /// </summary>
        public static string DelFileDescription
        {
            get
            {
                return ResourceManager.GetString("DelFileDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 删除文件 的本地化字符串。
        /// </summary>
        public static string DelFileTitle
        {
            get
            {
                return ResourceManager.GetString("DelFileTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 您当前使用 的本地化字符串。
        /// </summary>
        public static string DeviceNowUse
        {
            get
            {
                return ResourceManager.GetString("DeviceNowUse", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 终端接入管理 的本地化字符串。
        /// </summary>
        public static string DeviceTitle
        {
            get
            {
                return ResourceManager.GetString("DeviceTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 终端使用量 的本地化字符串。
        /// </summary>
        public static string DeviceUse
        {
            get
            {
                return ResourceManager.GetString("DeviceUse", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 确认退出？ 的本地化字符串。
        /// </summary>
        public static string ExitMsg
        {
            get
            {
                return ResourceManager.GetString("ExitMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 确认 的本地化字符串。
        /// </summary>
        public static string ExitYContent
        {
            get
            {
                return ResourceManager.GetString("ExitYContent", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 有效期 的本地化字符串。
        /// </summary>
        public static string ExpirationTime
        {
            get
            {
                return ResourceManager.GetString("ExpirationTime", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件 的本地化字符串。
        /// </summary>
        public static string File
        {
            get
            {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件大小 的本地化字符串。
        /// </summary>
        public static string FileByte
        {
            get
            {
                return ResourceManager.GetString("FileByte", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件类别 的本地化字符串。
        /// </summary>
        public static string FileImageSource
        {
            get
            {
                return ResourceManager.GetString("FileImageSource", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件列表 的本地化字符串。
        /// </summary>
        public static string FileList
        {
            get
            {
                return ResourceManager.GetString("FileList", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件名称 的本地化字符串。
        /// </summary>
        public static string FileName
        {
            get
            {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件位置 的本地化字符串。
        /// </summary>
        public static string FilePlaceGrid
        {
            get
            {
                return ResourceManager.GetString("FilePlaceGrid", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 被删除的文件将在回收站保留30天。 的本地化字符串。
        /// </summary>
        public static string FileRecycleBinTip
        {
            get
            {
                return ResourceManager.GetString("FileRecycleBinTip", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 删除成功。 的本地化字符串。
        /// </summary>
        public static string FileRecycleBinTitle
        {
            get
            {
                return ResourceManager.GetString("FileRecycleBinTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件大小 的本地化字符串。
        /// </summary>
        public static string FileSize
        {
            get
            {
                return ResourceManager.GetString("FileSize", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件类型 的本地化字符串。
        /// </summary>
        public static string FileType
        {
            get
            {
                return ResourceManager.GetString("FileType", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件更入时间 的本地化字符串。
        /// </summary>
        public static string FileUpdateTime
        {
            get
            {
                return ResourceManager.GetString("FileUpdateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 上传 的本地化字符串。
        /// </summary>
        public static string FileUpload
        {
            get
            {
                return ResourceManager.GetString("FileUpload", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件(*.*) | *.* 的本地化字符串。
        /// </summary>
        public static string FileUploadFilter
        {
            get
            {
                return ResourceManager.GetString("FileUploadFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 上传文件 的本地化字符串。
        /// </summary>
        public static string FileUploadTitle
        {
            get
            {
                return ResourceManager.GetString("FileUploadTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 搜索在删文件 的本地化字符串。
        /// </summary>
        public static string FindDelFile
        {
            get
            {
                return ResourceManager.GetString("FindDelFile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 文件夹上传 的本地化字符串。
        /// </summary>
        public static string Folder
        {
            get
            {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 未能找到HMSCore存放的相关文件 的本地化字符串。
        /// </summary>
        public static string HMSCoreFailed
        {
            get
            {
                return ResourceManager.GetString("HMSCoreFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 是否删除选择的文件？ 的本地化字符串。
        /// </summary>
        public static string IsDelRecycleBinFile
        {
            get
            {
                return ResourceManager.GetString("IsDelRecycleBinFile", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 立即登录 的本地化字符串。
        /// </summary>
        public static string Login
        {
            get
            {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 登录方式 的本地化字符串。
        /// </summary>
        public static string LoginType
        {
            get
            {
                return ResourceManager.GetString("LoginType", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 账号登录 的本地化字符串。
        /// </summary>
        public static string LoginType_Account
        {
            get
            {
                return ResourceManager.GetString("LoginType_Account", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 短信登录 的本地化字符串。
        /// </summary>
        public static string LoginType_SMS
        {
            get
            {
                return ResourceManager.GetString("LoginType_SMS", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 创建相册 的本地化字符串。
        /// </summary>
        public static string MenuAddAlbum
        {
            get
            {
                return ResourceManager.GetString("MenuAddAlbum", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 复制 的本地化字符串。
        /// </summary>
        public static string MenuCopy
        {
            get
            {
                return ResourceManager.GetString("MenuCopy", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 删除 的本地化字符串。
        /// </summary>
        public static string MenuDelete
        {
            get
            {
                return ResourceManager.GetString("MenuDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 详情 的本地化字符串。
        /// </summary>
        public static string MenuDetails
        {
            get
            {
                return ResourceManager.GetString("MenuDetails", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 下载 的本地化字符串。
        /// </summary>
        public static string MenuDownLoad
        {
            get
            {
                return ResourceManager.GetString("MenuDownLoad", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 收藏 的本地化字符串。
        /// </summary>
        public static string MenuFavorite
        {
            get
            {
                return ResourceManager.GetString("MenuFavorite", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 移动 的本地化字符串。
        /// </summary>
        public static string MenuMove
        {
            get
            {
                return ResourceManager.GetString("MenuMove", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 打开 的本地化字符串。
        /// </summary>
        public static string MenuOpen
        {
            get
            {
                return ResourceManager.GetString("MenuOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 重命名 的本地化字符串。
        /// </summary>
        public static string MenuRename
        {
            get
            {
                return ResourceManager.GetString("MenuRename", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 分享 的本地化字符串。
        /// </summary>
        public static string MenuShare
        {
            get
            {
                return ResourceManager.GetString("MenuShare", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 消息内容 的本地化字符串。
        /// </summary>
        public static string MsgContent
        {
            get
            {
                return ResourceManager.GetString("MsgContent", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 新建相册 的本地化字符串。
        /// </summary>
        public static string NewAlbum
        {
            get
            {
                return ResourceManager.GetString("NewAlbum", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 打开新窗口 的本地化字符串。
        /// </summary>
        public static string NewInstanceMsg
        {
            get
            {
                return ResourceManager.GetString("NewInstanceMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 还没有文件,上传文件吧 的本地化字符串。
        /// </summary>
        public static string NoDataFileMsg
        {
            get
            {
                return ResourceManager.GetString("NoDataFileMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂无信息。 的本地化字符串。
        /// </summary>
        public static string NoDataMesMsg
        {
            get
            {
                return ResourceManager.GetString("NoDataMesMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 没有接收到过其他终端的信息,可到其他终端的发送列表查看 的本地化字符串。
        /// </summary>
        public static string NoDataMesTip
        {
            get
            {
                return ResourceManager.GetString("NoDataMesTip", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂无信息。 的本地化字符串。
        /// </summary>
        public static string NoDataOtherMsg
        {
            get
            {
                return ResourceManager.GetString("NoDataOtherMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 无传输文件 的本地化字符串。
        /// </summary>
        public static string NoDataOtherTitle
        {
            get
            {
                return ResourceManager.GetString("NoDataOtherTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 立即上传文件 的本地化字符串。
        /// </summary>
        public static string NoDataPhotoMsg
        {
            get
            {
                return ResourceManager.GetString("NoDataPhotoMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 还没有相册 的本地化字符串。
        /// </summary>
        public static string NoDataPhotoTitle
        {
            get
            {
                return ResourceManager.GetString("NoDataPhotoTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂无信息。 的本地化字符串。
        /// </summary>
        public static string NoDataSendMsg
        {
            get
            {
                return ResourceManager.GetString("NoDataSendMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 普通相册 的本地化字符串。
        /// </summary>
        public static string NormalAlbum
        {
            get
            {
                return ResourceManager.GetString("NormalAlbum", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 个人空间 的本地化字符串。
        /// </summary>
        public static string Person_Use
        {
            get
            {
                return ResourceManager.GetString("Person_Use", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 个人空间 的本地化字符串。
        /// </summary>
        public static string PersonAlbumName
        {
            get
            {
                return ResourceManager.GetString("PersonAlbumName", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 云空间 的本地化字符串。
        /// </summary>
        public static string PersonLb
        {
            get
            {
                return ResourceManager.GetString("PersonLb", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 云空间 的本地化字符串。
        /// </summary>
        public static string PersonLbOther
        {
            get
            {
                return ResourceManager.GetString("PersonLbOther", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 查看登录设备 的本地化字符串。
        /// </summary>
        public static string PersonMenu_CkDe
        {
            get
            {
                return ResourceManager.GetString("PersonMenu_CkDe", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 个性中心 的本地化字符串。
        /// </summary>
        public static string PersonMenu_Exit
        {
            get
            {
                return ResourceManager.GetString("PersonMenu_Exit", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 帮助 的本地化字符串。
        /// </summary>
        public static string PersonMenu_Help
        {
            get
            {
                return ResourceManager.GetString("PersonMenu_Help", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 个性中心 的本地化字符串。
        /// </summary>
        public static string PersonMenu_PerCen
        {
            get
            {
                return ResourceManager.GetString("PersonMenu_PerCen", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设置 的本地化字符串。
        /// </summary>
        public static string PersonMenu_Set
        {
            get
            {
                return ResourceManager.GetString("PersonMenu_Set", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 云空间 的本地化字符串。
        /// </summary>
        public static string PersonStorge
        {
            get
            {
                return ResourceManager.GetString("PersonStorge", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 查看全部 的本地化字符串。
        /// </summary>
        public static string PhotoShowAll
        {
            get
            {
                return ResourceManager.GetString("PhotoShowAll", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 取消 的本地化字符串。
        /// </summary>
        public static string PublicCancel
        {
            get
            {
                return ResourceManager.GetString("PublicCancel", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 确认 的本地化字符串。
        /// </summary>
        public static string PublicConfirm
        {
            get
            {
                return ResourceManager.GetString("PublicConfirm", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 打开 的本地化字符串。
        /// </summary>
        public static string PublicOpen
        {
            get
            {
                return ResourceManager.GetString("PublicOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 一键分享 的本地化字符串。
        /// </summary>
        public static string PublicShare
        {
            get
            {
                return ResourceManager.GetString("PublicShare", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 重命名相册 的本地化字符串。
        /// </summary>
        public static string RenameAlbum
        {
            get
            {
                return ResourceManager.GetString("RenameAlbum", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 您可以搜索照片呀 的本地化字符串。
        /// </summary>
        public static string SearchHints
        {
            get
            {
                return ResourceManager.GetString("SearchHints", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 搜索 的本地化字符串。
        /// </summary>
        public static string SearchTitle
        {
            get
            {
                return ResourceManager.GetString("SearchTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 归属用户 的本地化字符串。
        /// </summary>
        public static string SetSynList1Tb
        {
            get
            {
                return ResourceManager.GetString("SetSynList1Tb", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 备份步骤二 的本地化字符串。
        /// </summary>
        public static string SetSynList2Bt
        {
            get
            {
                return ResourceManager.GetString("SetSynList2Bt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 通过这里拷贝或移动要备份的文件 的本地化字符串。
        /// </summary>
        public static string SetSynList2Bt2
        {
            get
            {
                return ResourceManager.GetString("SetSynList2Bt2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 备份文件夹 的本地化字符串。
        /// </summary>
        public static string SetSynList2Tb
        {
            get
            {
                return ResourceManager.GetString("SetSynList2Tb", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设备bay盘符 的本地化字符串。
        /// </summary>
        public static string SetSynList3Tb
        {
            get
            {
                return ResourceManager.GetString("SetSynList3Tb", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 通过我的电脑确认设备盘符 的本地化字符串。
        /// </summary>
        public static string SetSynList3Tb2
        {
            get
            {
                return ResourceManager.GetString("SetSynList3Tb2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 备份步骤三 的本地化字符串。
        /// </summary>
        public static string SetSynList4Bt
        {
            get
            {
                return ResourceManager.GetString("SetSynList4Bt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 备份 的本地化字符串。
        /// </summary>
        public static string SetSynList4Tb
        {
            get
            {
                return ResourceManager.GetString("SetSynList4Tb", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 将备份文件夹的内容备份至终端的备份区域 的本地化字符串。
        /// </summary>
        public static string SetSynList4Tb2
        {
            get
            {
                return ResourceManager.GetString("SetSynList4Tb2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 备份完成后可以删除备份文件夹内容,删除前请先分类保存要备份的文件 的本地化字符串。
        /// </summary>
        public static string SetSynList4Tb3
        {
            get
            {
                return ResourceManager.GetString("SetSynList4Tb3", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 备份步骤一 的本地化字符串。
        /// </summary>
        public static string SetSynList5Tb
        {
            get
            {
                return ResourceManager.GetString("SetSynList5Tb", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 创建备份文件夹 的本地化字符串。
        /// </summary>
        public static string SetSynList5Tb2
        {
            get
            {
                return ResourceManager.GetString("SetSynList5Tb2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设备IP 的本地化字符串。
        /// </summary>
        public static string SetSynListIP
        {
            get
            {
                return ResourceManager.GetString("SetSynListIP", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设备MAC 的本地化字符串。
        /// </summary>
        public static string SetSynListMac
        {
            get
            {
                return ResourceManager.GetString("SetSynListMac", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 同步时间 的本地化字符串。
        /// </summary>
        public static string SetSynListTime
        {
            get
            {
                return ResourceManager.GetString("SetSynListTime", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 使用空间 的本地化字符串。
        /// </summary>
        public static string SetSynListUse
        {
            get
            {
                return ResourceManager.GetString("SetSynListUse", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 备份已接入设备 的本地化字符串。
        /// </summary>
        public static string SettingMainTab1
        {
            get
            {
                return ResourceManager.GetString("SettingMainTab1", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 网盘文件下载至 的本地化字符串。
        /// </summary>
        public static string SettingMainTab2
        {
            get
            {
                return ResourceManager.GetString("SettingMainTab2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 终端上传文件至网盘 的本地化字符串。
        /// </summary>
        public static string SettingMainTab3
        {
            get
            {
                return ResourceManager.GetString("SettingMainTab3", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 修改登录密码 的本地化字符串。
        /// </summary>
        public static string SettingMainTab4
        {
            get
            {
                return ResourceManager.GetString("SettingMainTab4", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设置 的本地化字符串。
        /// </summary>
        public static string SettingMainTitle
        {
            get
            {
                return ResourceManager.GetString("SettingMainTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 消息内容 的本地化字符串。
        /// </summary>
        public static string SettingMsg
        {
            get
            {
                return ResourceManager.GetString("SettingMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 取消 的本地化字符串。
        /// </summary>
        public static string SettingNContent
        {
            get
            {
                return ResourceManager.GetString("SettingNContent", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 备份文件夹名称 的本地化字符串。
        /// </summary>
        public static string SettingSynFolder1
        {
            get
            {
                return ResourceManager.GetString("SettingSynFolder1", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 与备份文件夹创建路径 的本地化字符串。
        /// </summary>
        public static string SettingSynFolder2
        {
            get
            {
                return ResourceManager.GetString("SettingSynFolder2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 消息标题 的本地化字符串。
        /// </summary>
        public static string SettingTitleMsg
        {
            get
            {
                return ResourceManager.GetString("SettingTitleMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 退出 的本地化字符串。
        /// </summary>
        public static string SettingYColor
        {
            get
            {
                return ResourceManager.GetString("SettingYColor", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 设置 的本地化字符串。
        /// </summary>
        public static string SettingYContent
        {
            get
            {
                return ResourceManager.GetString("SettingYContent", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 分享码： 的本地化字符串。
        /// </summary>
        public static string ShareCodeTxt
        {
            get
            {
                return ResourceManager.GetString("ShareCodeTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 复制提取码 的本地化字符串。
        /// </summary>
        public static string ShareCopySucBt
        {
            get
            {
                return ResourceManager.GetString("ShareCopySucBt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 复制 的本地化字符串。
        /// </summary>
        public static string ShareCopyTxt
        {
            get
            {
                return ResourceManager.GetString("ShareCopyTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 共享相册 的本地化字符串。
        /// </summary>
        public static string SharedAlbumName
        {
            get
            {
                return ResourceManager.GetString("SharedAlbumName", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 链接： 的本地化字符串。
        /// </summary>
        public static string ShareUrlTxt
        {
            get
            {
                return ResourceManager.GetString("ShareUrlTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 有效期： 的本地化字符串。
        /// </summary>
        public static string ShareValidityTxt
        {
            get
            {
                return ResourceManager.GetString("ShareValidityTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 微信或QQ 的本地化字符串。
        /// </summary>
        public static string ShareWxTxt
        {
            get
            {
                return ResourceManager.GetString("ShareWxTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 云空间终端应用 的本地化字符串。
        /// </summary>
        public static string Title
        {
            get
            {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 传输异常,请稍候重试 的本地化字符串。
        /// </summary>
        public static string TransmitAbnormalFail
        {
            get
            {
                return ResourceManager.GetString("TransmitAbnormalFail", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 传输完成 的本地化字符串。
        /// </summary>
        public static string TransmitComplete
        {
            get
            {
                return ResourceManager.GetString("TransmitComplete", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 下载 的本地化字符串。
        /// </summary>
        public static string TransmitDown
        {
            get
            {
                return ResourceManager.GetString("TransmitDown", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 下载失败 的本地化字符串。
        /// </summary>
        public static string TransmitDownfailed
        {
            get
            {
                return ResourceManager.GetString("TransmitDownfailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正在下载 的本地化字符串。
        /// </summary>
        public static string TransmitDowning
        {
            get
            {
                return ResourceManager.GetString("TransmitDowning", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 下载成功 的本地化字符串。
        /// </summary>
        public static string TransmitDownSuccess
        {
            get
            {
                return ResourceManager.GetString("TransmitDownSuccess", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 取消所有下载任务？ 的本地化字符串。
        /// </summary>
        public static string TransmitHint
        {
            get
            {
                return ResourceManager.GetString("TransmitHint", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 是否清空下载列表？ 的本地化字符串。
        /// </summary>
        public static string TransmitIsCancelall
        {
            get
            {
                return ResourceManager.GetString("TransmitIsCancelall", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 是否取消all所有上传任务？ 的本地化字符串。
        /// </summary>
        public static string TransmitIsCanceluUpall
        {
            get
            {
                return ResourceManager.GetString("TransmitIsCanceluUpall", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 暂停 的本地化字符串。
        /// </summary>
        public static string TransmitPauseDown
        {
            get
            {
                return ResourceManager.GetString("TransmitPauseDown", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 继续 的本地化字符串。
        /// </summary>
        public static string TransmitPauseUpload
        {
            get
            {
                return ResourceManager.GetString("TransmitPauseUpload", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正在前往 的本地化字符串。
        /// </summary>
        public static string TransmitSpecial
        {
            get
            {
                return ResourceManager.GetString("TransmitSpecial", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 同步中... 的本地化字符串。
        /// </summary>
        public static string TransmitSyncDisk
        {
            get
            {
                return ResourceManager.GetString("TransmitSyncDisk", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 未知 的本地化字符串。
        /// </summary>
        public static string TransmitUnknown
        {
            get
            {
                return ResourceManager.GetString("TransmitUnknown", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 等待上传 的本地化字符串。
        /// </summary>
        public static string TransmitUpload
        {
            get
            {
                return ResourceManager.GetString("TransmitUpload", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 上传失败 的本地化字符串。
        /// </summary>
        public static string TransmitUploadfailed
        {
            get
            {
                return ResourceManager.GetString("TransmitUploadfailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正在上传 的本地化字符串。
        /// </summary>
        public static string TransmitUploading
        {
            get
            {
                return ResourceManager.GetString("TransmitUploading", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 等待下载 的本地化字符串。
        /// </summary>
        public static string TransmitWaitDown
        {
            get
            {
                return ResourceManager.GetString("TransmitWaitDown", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 等待上传 的本地化字符串。
        /// </summary>
        public static string TransmitWaitUpload
        {
            get
            {
                return ResourceManager.GetString("TransmitWaitUpload", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 上传成功 的本地化字符串。
        /// </summary>
        public static string TransmiUploadSuccess
        {
            get
            {
                return ResourceManager.GetString("TransmiUploadSuccess", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 下载管理 的本地化字符串。
        /// </summary>
        public static string TravelDtName
        {
            get
            {
                return ResourceManager.GetString("TravelDtName", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 上传下载 的本地化字符串。
        /// </summary>
        public static string TravelSgName
        {
            get
            {
                return ResourceManager.GetString("TravelSgName", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 删除相册后不可恢复，是否确认删除？ 的本地化字符串。
        /// </summary>
        public static string TreeDeleteMsg
        {
            get
            {
                return ResourceManager.GetString("TreeDeleteMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 删除相册 的本地化字符串。
        /// </summary>
        public static string TreeDeleteTitle
        {
            get
            {
                return ResourceManager.GetString("TreeDeleteTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 相册名称： 的本地化字符串。
        /// </summary>
        public static string TreeFileName
        {
            get
            {
                return ResourceManager.GetString("TreeFileName", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 升级 的本地化字符串。
        /// </summary>
        public static string UpdataTitle
        {
            get
            {
                return ResourceManager.GetString("UpdataTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 发布新版本,是否现在升级？ 的本地化字符串。
        /// </summary>
        public static string UpdataTitleMsg
        {
            get
            {
                return ResourceManager.GetString("UpdataTitleMsg", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 修改相册失败,请重试。 的本地化字符串。
        /// </summary>
        public static string UpdateAlbumFailed
        {
            get
            {
                return ResourceManager.GetString("UpdateAlbumFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 请输入手机或邮箱 的本地化字符串。
        /// </summary>
        public static string userNameTip
        {
            get
            {
                return ResourceManager.GetString("userNameTip", resourceCulture);
            }
        }
    }
}
