/*
 * Builds the folder tree used to choose what syncs. A personal root's children are listed at top
 * level, and a public root's children load into its Childrens collection. Listings come from
 * IFileService.GetMyFileAsync and are capped at the first 200 entries. A child's checked state is
 * asked of the local sync service over a named pipe, but only when its parent is marked synced.
 * The shared curPathNode holds the parent path of the latest listing, so each listing must set it
 * before its children are built.
 */
using MemoSpace.Model;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Extend;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Files;
using Recreation.IService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace MemoSpace.Helpers
{
    public class SynFolderHelper
    {
        /// <summary>
        /// Holds only the parent path from the last listing. ConverToMyData relies on the caller
        /// having set it just before.
        /// </summary>
        FileLinkedListNode curPathNode;
        private IFileService iFileService;

        public SynFolderHelper(IFileService _ifileService)
        {
            this.iFileService = _ifileService;
            curPathNode = new FileLinkedListNode();
        }

        /// <summary>
        /// 获取同步文件夹信息
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<SynFolder>> GetFileData()
        {

            ObservableCollection<SynFolder> MyFolders = new ObservableCollection<SynFolder>();
            SynFolder personnalFolder = new SynFolder()
            {
                IsModifyDirName = false,
                FolderName = System.Windows.Application.Current.Resources["PersonalSpace"].ToString(),
                FolderPath = FileHelper.GetFolderPath( CategoryType.Folder, 0),
                DiskType = DiskSpaceType.Personal,
                CurDir = "/file/",
                IsChecked = false,
            };
            // The personal root is never added to the result; its children become the top-level
            // entries.
            var list= await GetChildrenOfDirectory(personnalFolder);

            if (list !=null && list.Count>0)
            {
                // Every personal child is forced to checked here, overriding what
                // GetChildrenOfDirectory worked out.
                list.ForEach(ele =>
                {
                    ele.IsChecked = true;
                    ele.TureChecked = true;
                });

                MyFolders.AddRange(list);
            }
           
            //共享空间
            // TureChecked starts true so that each child's state is asked of the sync service;
            // the loop below then sets the root from its children.
            SynFolder publicFolder = new SynFolder()
            {
                IsModifyDirName = false,
                FolderName = System.Windows.Application.Current.Resources["PublicSpace"].ToString(),
                FolderPath = FileHelper.GetFolderPath(CategoryType.Folder, 0),
                DiskType = DiskSpaceType.Public,
                CurDir = "/file/",
                IsChecked = false,
                TureChecked = true,
            };

            MyFolders.Add(publicFolder);

            // Awaited, so the children are in place before the check below.
            await LoadNodeData(publicFolder);
            // The public root is checked only when every child present in Childrens is
            // TureChecked. An empty collection leaves it checked.
            bool isChecked = true;
            foreach (var item in publicFolder.Childrens)
            {
                if (!item.TureChecked)
                {
                    isChecked = false;
                    break;
                }
            }
            publicFolder.TureChecked = isChecked;
            publicFolder.IsChecked =isChecked;
            return MyFolders;
        }

        /// <summary>
        /// 加载自动化目录下的子文件夹数据
        /// </summary>
        /// <param name="node">当前文件夹节点</param>
        public async Task LoadNodeData(object node)
        {
            var folderInfo = node as SynFolder;
           // Loads each node once. A node that already has children is left alone, and null or a
           // non-SynFolder is ignored.
           if (folderInfo!= null&&folderInfo.Childrens.Count == 0)
            {
                await GetCurDirData(folderInfo);
            }
        }

        /// <summary>
        /// 获取指定文件夹路径下的数据
        /// </summary>
        /// <param name="folderInfo"></param>
        /// <param name="isLoad">默认刷新当前文件夹数据，否则切换其他文件夹</param>
        public async Task GetCurDirData(SynFolder folderInfo, bool isLoad = true)
        {
            //创建发送请求实体
            FileBrowRequestEntity requestEntity = new FileBrowRequestEntity();
            // Children appear in folderInfo.Childrens when the request completes; callers that
            // need them await the returned task.
            requestEntity.Offset = 0;
            requestEntity.Limit = 200;
            requestEntity.Filter = FilterType.All;
            requestEntity.Category = folderInfo.DiskType;
            FileBrowResponseEntity<FileDataEntity> response = await this.iFileService.GetMyFileAsync(folderInfo.CurDir, requestEntity);
            if (response == null || response.Data == null)
            {
                return;
            }
            //请求完数据再刷新路径--避免发送后快速点击其他路径时发生异常
            if (isLoad)
            {
                // With isLoad false, the new children are added after the existing ones instead of
                // replacing them.
                folderInfo.Childrens.Clear();
            }
            var fileLists = response.Data.Files;
            // An empty listing adds nothing and leaves curPathNode as it was.
            if (fileLists != null && fileLists.Count > 0)
            {
                curPathNode.Path = response.Data.ParentPath;
                ConverToMyData(fileLists, folderInfo.DiskType, folderInfo);
            }
        }

        /// <summary>
        /// 转换FilesEntity到本地UI数据类型
        /// </summary>
        /// <param name="fileLists">Files接口数据</param>
        /// <param name="diskType">1共享空间 0 个人空间</param>
        /// <param name="folderInfo">个人空间 共享空间</param>
        public void ConverToMyData(ObservableCollection<FilesEntity> fileLists, DiskSpaceType diskType, SynFolder folderInfo)
        {

            // Each CurDir ends in '/' because GetCurPath is called with CategoryType.Folder. For
            // example, parent "/file/" and name "Docs" give "/file/Docs/".
            foreach (var fileItem in fileLists)
            {
                //创建当前支持同步的目录
                var myItm = new SynFolder()
                {
                    Id = fileItem.Id,
                    IsModifyDirName = false,
                    DiskType = diskType,
                    CurDir = FileHelper.GetCurPath( CategoryType.Folder, curPathNode.Path, fileItem.Name),
                };
                // Plain folders keep their server name, and the backup and media categories show a
                // localized name instead. Any other type leaves FolderName and FolderPath unset.
                switch (fileItem.Type)
                {
                    case CategoryType.Folder:
                        myItm.FolderPath = FileHelper.GetFolderPath(fileItem.Type, fileItem.Count);
                        myItm.FolderName = fileItem.Name;
                        break;
                    case CategoryType.MusicBackup:
                        myItm.FolderPath = FileHelper.GetFolderPath(fileItem.Type, fileItem.Count);
                        myItm.FolderName = System.Windows.Application.Current.Resources["AudioBackup"]?.ToString();
                        break;
                    case CategoryType.DocBackup:
                         myItm.FolderPath = FileHelper.GetFolderPath(fileItem.Type, fileItem.Count);
                        myItm.FolderName = System.Windows.Application.Current.Resources["DocumentBackup"]?.ToString();
                        break;
                    case CategoryType.Media://相册
                        myItm.FolderPath = FileHelper.GetFolderPath(fileItem.Type, fileItem.Count);
                        myItm.FolderName = System.Windows.Application.Current.Resources["AudioVisualResources"].ToString();
                        break;
                    default:
                        break;
                }
                // A child of an unsynced parent is unchecked without contacting the sync service.
                // Only children of a synced parent cost one pipe round trip each.
                if (!folderInfo.TureChecked)
                {
                    myItm.TureChecked = false;
                }
                else
                {
                    myItm.TureChecked = SynFolderIsChecked(myItm);
                }
                myItm.IsChecked = myItm.TureChecked;
                folderInfo.Childrens.Add(myItm);
            }

        }

        /// <summary>
        /// 判断当前路径文件夹是否是同步目录，主进程触发
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private bool SynFolderIsChecked(SynFolder file)
        {
            try
            {
                // The service gets paths relative to the space root, so "/file/Docs/" becomes
                // "/Docs/". Replace swaps every occurrence, not only the prefix.
                var folder = file.CurDir.Replace("/file/", "/");
               
                string strJson = IPCHelper.IPCClientSend("\\\\.\\pipe\\MemoSpaceSyncPipe", (uint)PipeRole.UI, 3u, "{\"paths\":[{\"path\":\"" + folder+ "\",\"visible\":0}]}");
                // Anything after the last closing brace is cut before parsing. A reply with no
                // brace becomes "" and deserializes to null. A null reply throws into the catch,
                // so both cases end as false.
                FileInfoRoot reply = Newtonsoft.Json.JsonConvert.DeserializeObject<FileInfoRoot>(strJson.Substring(0, strJson.LastIndexOf("}") + 1));
                // Only a Success of 0 with at least one Info entry counts as an answer, and the
                // first entry's Visible decides.
                if (reply != null && reply.Success == 0 && reply.Info != null && reply.Info.Count > 0)
                {
                   return  Convert.ToBoolean(reply.Info.First().Visible);                     
                }
            }
            catch { }
            // Any exception, such as a missing service or malformed JSON, reads as not synced.
            return false;
        }
        
        /// <summary>
        /// 获取文件夹下面所有子文件夹信息
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        private async Task<List<SynFolder>> GetChildrenOfDirectory(SynFolder folder)
        {
            // Never returns null. A null folder, or a missing or empty listing, gives an empty
            // list.
            List<SynFolder> folders = new List<SynFolder>();
            if (folder == null)
            {
                return folders;
            }
            //创建发送请求实体
            FileBrowRequestEntity requestEntity = new FileBrowRequestEntity();
            requestEntity.Offset = 0;
            requestEntity.Limit = 200;
            requestEntity.Filter = FilterType.All;
            requestEntity.Category = folder.DiskType;
            FileBrowResponseEntity<FileDataEntity> response = await this.iFileService.GetMyFileAsync(folder.CurDir, requestEntity);

            if (response == null || response.Data == null || response.Data.Files == null || response.Data.Files.Count == 0)
            {
                return folders;
            }

            // Set before the loop because every child's CurDir is built from it.
            curPathNode.Path = response.Data.ParentPath;
            foreach (var item in response.Data.Files)
            {
                SynFolder childFolder = new SynFolder()
                {
                    Id = item.Id,
                    IsModifyDirName = false,
                    DiskType = folder.DiskType,
                    CurDir = FileHelper.GetCurPath(CategoryType.Folder , curPathNode.Path, item.Name),
                    FolderPath = FileHelper.GetFolderPath( item.Type, item.Count),
                };
                switch (item.Type)
                {
                    case CategoryType.Folder:
                        childFolder.FolderName = item.Name;
                        break;
                    case CategoryType.MusicBackup:
                        childFolder.FolderName = System.Windows.Application.Current.Resources["AudioBackup"]?.ToString();
                        break;
                    case CategoryType.DocBackup:
                        childFolder.FolderName = System.Windows.Application.Current.Resources["DocumentBackup"]?.ToString();
                        break;
                    case CategoryType.Media://相册
                        childFolder.FolderName = System.Windows.Application.Current.Resources["AudioVisualResources"].ToString();
                        break;
                    default:
                        break;
                }
                //判断当前文件夹是否是同步文件夹，并判断子文件夹是否同步
                childFolder.TureChecked =(folder.TureChecked&&SynFolderIsChecked(childFolder));
                childFolder.IsChecked = childFolder.TureChecked;
                folders.Add(childFolder);
            }

            return folders;
        }



    }
}
