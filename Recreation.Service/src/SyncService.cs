/*
 * Keeps a local SQLite copy of photo assets and albums in step with a remote service reached
 * through AlbumHDCService. StartSync runs three jobs in parallel: a full photo download followed
 * by incremental updates, the user's own albums, and shared albums. The photo path shares the
 * maxRowId field, which is read from and written back to the single 'RowId' row of t_IncConfig as
 * the resume point. Each batch becomes a list of one-entry Hashtables mapping SQL text to its
 * parameters, handed in one call to SQLiteDBHelper.ExecuteSqlTran. Asset parameters are built by
 * reflection over AllAssetEntity properties, while album sync replaces rows by type: delete first,
 * then insert the fetched list.
 */
namespace Recreation.Service
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Data;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Recreation.CommonLibrary.Infrastructure;
    using Recreation.CommonLibrary.Model;
    using Recreation.EntitiesLibrary.Photo;
    using Recreation.HDCServiceLibrary;
    using Recreation.IService;
    using CommonLibrary;
    using EntitiesLibrary.App;
    using CommonLibrary.EnumFile;

    public class SyncService : ISyncService
    {
        /// <summary>
        /// The @ names here must match the names GetSQLiteParameters produces, which are
        /// AllAssetEntity property names with AssetID dropped by SkipName and Hash renamed to
        /// Filehash by Replace.
        /// </summary>
        private const string PhotoInsertSql = @"INSERT INTO t_AllAsset (
                fileName,duration,size,orientation,createTime,
                dateModified,favorite,width,height,fileId,filehash,
                sourceAlbum,mediaType,mimeType,comment,thumbFilePath,
                hdcFilePath,lcdFilePath,fileSrcPath,recycleFlag,day,
                month,country,province,city,district,township)
            VALUES (
                @FileName, @Duration,@Size,@Orientation,@CreateTime,
                @DateModified,@Favorite,@Width,@Height,@FileId,
                @Filehash,@SourceAlbum,@MediaType,@MimeType,@Comment,
                @ThumbFilePath,@HdcFilePath,@LcdFilePath,@FileSrcPath,
                @RecycleFlag,@Day,@Month,@Country,@Province,@City,
                @District,@Township);";

        /// <summary>
        /// Used before each insert of an added or modified asset so a re-sent fileId replaces its
        /// old row, and alone for assets reported as deleted.
        /// </summary>
        private const string PhotoDeleteSql = "delete from t_AllAsset where fileId=@fileId";

        private const string PhotoUpdateSql = @"UPDATE t_AllAsset
                SET
                    fileName = @fileName,
                    duration = @duration,
                    size = @size,
                    orientation = @orientation,
                    createTime = @createTime,
                    dateModified = @dateModified,
                    favorite = @favorite,
                    width = @width,
                    height = @height,
                    fileId = @fileId,
                    filehash = @filehash,
                    sourceAlbum = @sourceAlbum,
                    mediaType = @mediaType,
                    mimeType = @mimeType,
                    comment = @comment,
                    thumbFilePath = @thumbFilePath,
                    hdcFilePath = @hdcFilePath,
                    lcdFilePath = @lcdFilePath,
                    fileSrcPath = @fileSrcPath,
                    recycleFlag = @recycleFlag,
                    day = @day,
                    month = @month,
                    ownerName = @ownerName,
                    country = @country,
                    province = @province,
                    city = @city,
                    district = @district,
                    township = @township
            WHERE   fileId = @fileId;";

        /// <summary>
        /// Reads the persisted resume point; UpdateRowIdSql only changes an existing 'RowId' row
        /// and never inserts one.
        /// </summary>
        private const string RowIdSql = "SELECT RowId FROM t_IncConfig where Name='RowId';";

        private const string UpdateRowIdSql = "UPDATE t_IncConfig SET RowId = @RowId WHERE Name = 'RowId';";

        private const string RowIdName = "RowId";

        /// <summary>
        /// Number of incremental entries sent per GetSelectedPhotosInfo request; for 50 entries the
        /// pages are indexes 0, 1 and 2 holding 24, 24 and 2 entries.
        /// </summary>
        private const int PageSize = 24;

        /// <summary>
        /// Milliseconds that the incremental Save blocks its thread before handling each batch.
        /// </summary>
        private const int DelayTime = 2000;

        /// <summary>
        /// Resume point shared by full and incremental sync: loaded by QueryRowId, raised by
        /// FullPhotosSync and GetRowId, and persisted through GetUpdateRowIdParam; it stays 0 until
        /// something sets it.
        /// </summary>
        private long maxRowId;

        private string albumInsertSql = @"INSERT INTO t_Album (
                        albumId,albumName,albumType,num,albumAttr,
                        coverInfo,thumbFilePath,createTime,coverid,
                        lastRowId,lastCreTime,attr,fileId,isOwner
                    )
                    VALUES (
                        @AlbumId,@AlbumName,@AlbumType,@Num,@AlbumAttr,
                        @CoverInfo,@ThumbFilePath,@CreateTime,@Coverid,
                        @LastRowId,@LastCreTime,@Attr,@FileId,@IsOwner)";

        /// <summary>
        /// Clears every album that is not type 6 before own albums are reinserted; the next
        /// statement clears only type 6 before shared albums are reinserted.
        /// </summary>
        private string albumDelSql = "delete from t_Album where albumType != 6";

        private string SharedAlbumDelSql = "delete from t_Album where albumType == 6";
        private string isExist = "select count(*) from sqlite_master where type='table' and name='t_Album'";

        #region private
        /// <summary>
        /// Loading maxRowId at construction lets FullPhotosSync tell whether a full download has
        /// already been stored.
        /// </summary>
        public SyncService()
        {
            Init();
        }

        /// <summary>
        /// 查询RowId
        /// </summary>
        private void Init()
        {
            QueryRowId();
        }

        /// <summary>
        /// 查询RowId
        /// </summary>
        private void QueryRowId()
        {
            try
            {
                // If the query gives null or throws, maxRowId keeps its current value, which is 0
                // on first load; errors are only logged.
                object maxId = SQLiteDBHelper.QueryObject(RowIdSql);
                if (maxId != null)
                {
                    maxRowId = Convert.ToInt64(maxId);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo("query row id exception:" + ex.Message);
            }
        }
        #endregion

        #region 对外接口
        /// <summary>
        /// The photo chain runs in sequence because IncPhotosSync requests changes after the
        /// maxRowId that FullPhotosSync leaves in the database; the two album jobs run beside it
        /// and write to t_Album.
        /// </summary>
        public async Task StartSync()
        {
            //全量后增量(两者共用maxRowId)，相册并行
            await Task.WhenAll(new List<Task>()
            {
                Task.Run(async()=>
                {
                    await FullPhotosSync();
                    await IncPhotosSync(); //增量
                }),
                Task.Run(async()=>{
                    await GetMyAlbumsAsync();
                }), //相册
                Task.Run(async()=>{
                    await GetShareAlbumsAsync();
                }) //共享相册
            });
        }

        /// <summary>
        /// Unlike StartSync, own albums finish before shared albums start.
        /// </summary>
        public async Task AlbumSync()
        {
            await Task.Run(async () =>
            {
                await GetMyAlbumsAsync();
                await GetShareAlbumsAsync();
            });
        }

        /// <summary>
        /// 增量修改
        /// </summary>
        public async Task<InclPhoto<List<AllAssetEntity>>> IncPhotosSync()
        {
            // Collects every raw change entry and every fetched asset across all rounds and
            // returns them together to the caller.
            InclPhoto<List<AllAssetEntity>> incPhotos = new InclPhoto<List<AllAssetEntity>>();
            incPhotos.IncPhotos = new List<HDCIncPhotoResponse>();
            incPhotos.Photos = new List<AllAssetEntity>();
            Finish finish = Finish.Unfinished;
            // Each round re-reads the row id that the previous Save persisted, so the next request
            // continues after the last batch; a failed response or an exception ends the loop the
            // same way as a finished one.
            while (finish == Finish.Unfinished)
            {
                try
                {
                    //get maxrowid
                    QueryRowId();

                    HDCResponseMessageEntity<List<HDCIncPhotoResponse>> incMsg = await AlbumHDCService.Instance.GetIncPhotosInfoTable(maxRowId);
                    if (incMsg != null && incMsg.Data != null && incMsg.Code == 0)
                    {
                        //增量枚举
                        incPhotos.IncPhotos.AddRange(incMsg.Data);
                        // The finish state comes from the server, and the batch is still saved
                        // when this is its last round.
                        finish = (Finish)incMsg.Finish;
                        List<AllAssetEntity> photosData = await Save(incMsg.Data);
                        incPhotos.Photos.AddRange(photosData);
                        continue;
                    }
                    finish = Finish.Success;
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo("photos sync exception:" + ex.Message);
                    finish = Finish.Success;
                }
            }

            return incPhotos;
        }

        /// <summary>
        /// Keeps only entries whose Operation code equals the given operation and wraps each
        /// FileId; a page with no such entries gives a request with an empty FileIds list.
        /// </summary>
        private HDCPHotoRequest GetPhotoRequest(List<HDCIncPhotoResponse> photos, Operation operation)
        {
            var photoRequest = new HDCPHotoRequest()
            {
                FileIds = photos.Where(photo => photo.Operation == (int)operation).Select(pho => pho.FileId).Select(fileId => new PhotoFileInfo { FileId = fileId }).ToList()
            };
            return photoRequest;
        }

        /// <summary>
        /// 保存
        /// </summary>
        private async Task<List<AllAssetEntity>> Save(List<HDCIncPhotoResponse> photos)
        {
            // Waits DelayTime (2 s) before every batch, even an empty one.
            Thread.Sleep(DelayTime);
            List<AllAssetEntity> data = new List<AllAssetEntity>();
            // An empty or null batch returns before GetRowId, so the stored row id does not
            // advance.
            if (photos == null || photos.Count == 0)
            {
                return data;
            }
            List<Hashtable> sqls = new List<Hashtable>();
            #region 增加
            int pageIndex = 0;
            // Pages over all entries, not only added ones, then filters each page; with 30 entries
            // of which 2 are added, page 0 covers entries 0-23 and page 1 entries 24-29.
            while (PageSize * pageIndex < photos.Count())
            {
                var pagesPhotos = photos.Skip(PageSize * pageIndex).Take(PageSize).ToList();
                var request = GetPhotoRequest(pagesPhotos, Operation.Added);
                var photosData = await AlbumHDCService.Instance.GetSelectedPhotosInfo(request);
                // A null Data stops paging for added entries; the modify, delete and row id steps
                // below still run.
                if (photosData.Data == null)
                {
                    break;
                }
                data.AddRange(photosData.Data);
                foreach (AllAssetEntity asset in photosData.Data)
                {
                    Hashtable ha = new Hashtable();
                    ha.Add(PhotoInsertSql, this.GetSQLiteParameters<AllAssetEntity>(asset, (name, a) => { return SkipName(name, a); }, (name, a) => { return Replace(name, a); }));
                    //否则主键插入冲突
                    sqls.Add(GetDelSQL(asset.FileId));
                    // The delete entry goes into the list just before its insert, so the old row
                    // is removed first when the list is executed in order.
                    sqls.Add(ha);
                }
                pageIndex++;
            }
            #endregion
            #region 修改
            // Modified assets are fetched the same way as added ones and also rewritten as delete
            // plus insert rather than an update.
            pageIndex = 0;
            while (PageSize * pageIndex < photos.Count())
            {
                var pagesPhotos = photos.Skip(PageSize * pageIndex).Take(PageSize).ToList();
                var request = GetPhotoRequest(pagesPhotos, Operation.Modified);
                var photosData = await AlbumHDCService.Instance.GetSelectedPhotosInfo(request);
                if (photosData.Data == null)
                {
                    break;
                }
                data.AddRange(photosData.Data);
                foreach (AllAssetEntity asset in photosData.Data)
                {
                    Hashtable ha = new Hashtable();
                    ha.Add(PhotoInsertSql, this.GetSQLiteParameters<AllAssetEntity>(asset, (name, a) => { return SkipName(name, a); }, (name, a) => { return Replace(name, a); }));
                    //否则主键插入冲突
                    sqls.Add(GetDelSQL(asset.FileId));
                    sqls.Add(ha);
                }
                pageIndex++;
            }
            #endregion
            #region 删除 
            // Deletions need only file ids, so the whole batch is filtered at once without paging
            // or a service call.
            var deleteRequest = GetPhotoRequest(photos, Operation.Deleted);
            foreach (var fileInfo in deleteRequest.FileIds)
            {
                sqls.Add(GetDelSQL(fileInfo.FileId));
            }
            #endregion
            //update rowid
            Hashtable hashSql = new Hashtable();
            // The row id is appended last, so it is written in the same ExecuteSqlTran call as the
            // asset changes it covers.
            GetRowId(photos);
            hashSql.Add(UpdateRowIdSql, GetUpdateRowIdParam());
            sqls.Add(hashSql);

            await Task.Run(() =>
            {
                // The database work runs on a thread-pool thread and is awaited before the fetched
                // assets are returned.
                SQLiteDBHelper.ExecuteSqlTran(sqls);
            });
            return data;
        }

        private async void IncSQL(List<HDCIncPhotoResponse> photos, List<AllAssetEntity> data, List<Hashtable> sqls, Operation operation)
        {
            int pageIndex = 0;
            while (PageSize * pageIndex < photos.Count())
            {
                var pagesPhotos = photos.Skip(PageSize * pageIndex).Take(PageSize).ToList();
                var request = GetPhotoRequest(pagesPhotos, operation);
                var photosData = await AlbumHDCService.Instance.GetSelectedPhotosInfo(request);
                if (photosData.Data == null)
                {
                    break;
                }
                data.AddRange(photosData.Data);
                foreach (AllAssetEntity asset in photosData.Data)
                {
                    Hashtable ha = new Hashtable();
                    ha.Add(PhotoInsertSql, this.GetSQLiteParameters<AllAssetEntity>(asset, (name, a) => { return SkipName(name, a); }, (name, a) => { return Replace(name, a); }));
                    //否则主键插入冲突
                    sqls.Add(GetDelSQL(asset.FileId));
                    sqls.Add(ha);
                }
                pageIndex++;
            }
        }

        /// <summary>
        /// 删除sql
        /// </summary>
        private Hashtable GetDelSQL(long fileId)
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add(PhotoDeleteSql, new SQLiteParameter[] { new SQLiteParameter("FileId", fileId) });
            return hashtable;
        }
        /// <summary>
        /// 获取rowid
        /// </summary>
        private void GetRowId(List<HDCIncPhotoResponse> photos)
        {
            if (photos == null || photos.Count == 0)
            {
                return;
            }
            // Takes the highest RowId in the batch, not the last one; RowIds 101, 105 and 103 give
            // 105.
            maxRowId = photos.Select(c => c.RowId).Max();
        }
        /// <summary>
        /// 全量修改
        /// </summary>
        private async Task FullPhotosSync()
        {
            // Skips the full download when the table already holds assets and a row id is stored;
            // if either is 0 it downloads from the current max fileid.
            long fileId = GetStartFileId();
            if (fileId > 0 && maxRowId > 0)
            {
                return;
            }
            Finish finish = Finish.Unfinished;
            while (finish == Finish.Unfinished)
            {
                // Each page starts from the highest fileid already saved, so storing a page moves
                // the next request forward; on an empty table this is 0.
                fileId = GetStartFileId();
                try
                {
                    HDCResponseMessageEntity<List<AllAssetEntity>> incMsg = await AlbumHDCService.Instance.GetFullPhotosInfoTable(fileId);
                    if (incMsg != null && incMsg.Data != null && incMsg.Code == 0)
                    {
                        //全量增量
                        maxRowId = incMsg.Num + maxRowId;
                        // This overload is synchronous, so the page and its row id are stored
                        // before the next fileid is read.
                        Save(incMsg);
                        finish = (Finish)incMsg.Finish;
                        continue;
                    }
                    finish = Finish.Success;
                }
                catch (Exception ex)
                {
                    SystemLogHelper.WriteErrorInfo(ex.Message);
                    finish = Finish.Success;
                }
            }
        }

        /// <summary>
        /// 全量迭代保存
        /// </summary>
        private void Save(HDCResponseMessageEntity<List<AllAssetEntity>> photosData)
        {
            List<Hashtable> sqls = new List<Hashtable>();
            foreach (AllAssetEntity asset in photosData.Data)
            {
                Hashtable ha = new Hashtable();
                ha.Add(PhotoInsertSql, this.GetSQLiteParameters<AllAssetEntity>(asset, (name, a) => { return SkipName(name, a); }, (name, a) => { return Replace(name, a); }));
                sqls.Add(ha);
            }
            //update rowid
            Hashtable hashSql = new Hashtable();
            // Only the last page of the full download takes the server's MaxRowId; earlier pages
            // persist the running total built in FullPhotosSync.
            if (photosData.Finish == (long)Finish.Success)
            {
                maxRowId = photosData.MaxRowId;
            }
            hashSql.Add(UpdateRowIdSql, GetUpdateRowIdParam());
            sqls.Add(hashSql);

            SQLiteDBHelper.ExecuteSqlTran(sqls);
        }

        /// <summary>
        /// 更新RowId
        /// </summary>
        private SQLiteParameter[] GetUpdateRowIdParam()
        {
            // The name RowId binds the @RowId placeholder in UpdateRowIdSql, with the current
            // maxRowId as its value.
            SQLiteParameter[] parameters = new SQLiteParameter[1];
            parameters[0] = new SQLiteParameter(RowIdName, maxRowId);
            return parameters;
        }


        /// <summary>
        /// 字段替换
        /// </summary>
        private string Replace(string name, AllAssetEntity asset)
        {
            // Maps the Hash property onto the Filehash placeholder of the insert; every other name
            // passes through unchanged.
            if (name == "Hash")
            {
                return "Filehash";
            }
            return name;
        }

        /// <summary>
        /// 是否跳过
        /// </summary>
        private bool SkipName(string name, AllAssetEntity asset)
        {
            // AssetID has no placeholder in the insert, so its parameter is left out.
            if (name == "AssetID")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取最大的id
        /// </summary>
        private long GetStartFileId()
        {
            long fileId = 0;
            //sql
            string sql = "select ifnull(max(fileid),0) from t_allasset";
            try
            {
                //execcute
                object maxId = SQLiteDBHelper.QueryObject(sql);
                if (maxId != null)
                {
                    fileId = Convert.ToInt64(maxId);
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.Message);
            }
            return fileId;
        }

        /// <summary>
        /// 通过模型获取插入数据库需要的参数
        /// </summary>
        /// <typeparam name="T">模型类型</typeparam>
        /// <param name="allAsset">模型对象</param>
        /// <param name="skip">是否用此参数 参数1：列名 参数2：模型对象</param>
        /// <param name="replace">替换字段 参数1：列名 参数2：模型对象</param>
        /// <returns>插入数据库需要的参数</returns>
        private SQLiteParameter[] GetSQLiteParameters<T>(T allAsset, Func<string, T, bool> skip, Func<string, T, string> replace)
        {
            List<SQLiteParameter> result = new List<SQLiteParameter>();
            var properties = allAsset.GetType().GetProperties();
            foreach (var propertyInfo in properties)
            {
                if (skip != null && skip(propertyInfo.Name, allAsset))
                {
                    continue;
                }
                var parameterName = propertyInfo.Name;
                parameterName = replace(propertyInfo.Name, allAsset);
                Func<DbType, SQLiteParameter> func = (dbtype) =>
                {
                    return new SQLiteParameter(parameterName, propertyInfo.GetValue(allAsset));
                };
                if (propertyInfo.PropertyType.Name == "Int64")
                {
                    result.Add(func(DbType.Int64));
                }
                else
                {
                    result.Add(func(DbType.String));
                }
            }
            return result.ToArray();
        }

        private List<long> GetAlbumId()
        {
            string sql = "select albumId from t_Album";
            try
            {
                return new List<long>(Array.ConvertAll(SQLiteDBHelper.Query<AlbumEntity>(sql).ToArray(),
                    item => item.AlbumID));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.Message);
            }
            return new List<long>();
        }

        /// <summary>
        /// 获取My相册
        /// </summary>
        public async Task GetMyAlbumsAsync(long albumId = 0)
        {
            // The albumId is passed through to the service; a null reply or nonzero Code returns
            // before anything is deleted.
            var albumList = await AlbumHDCService.Instance.GetAlbumList(Albumtypes.MyAlbum, albumId);
            if (albumList == null || albumList.Code != 0)
            {
                return;
            }
            // Deletion runs on its own, outside the insert batch and outside the try, so an error
            // here reaches the caller and the old rows go before the new ones are written.
            DeleteAlbumDatas(albumDelSql);

            var allAlbums = albumList.Albumlist;
            List<Hashtable> sqls = new List<Hashtable>();
            foreach (var item in allAlbums)
            {
                Hashtable hs = new Hashtable();
                var parameters = GetAlbumParameters(item);
                hs.Add(albumInsertSql, parameters);
                sqls.Add(hs);
            }


            // Insert errors are logged and swallowed, so after a failure the table may hold none
            // of the deleted albums.
            try
            {
                await Task.Run(() =>
                {
                    SQLiteDBHelper.ExecuteSqlTran(sqls);
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.Message);
            }
        }

        /// <summary>
        /// 获取My共享相册
        /// </summary>
        public async Task GetShareAlbumsAsync(long albumId = 0)
        {
            int ablumtype = Albumtypes.SharedAlbum;
            var albumList = await AlbumHDCService.Instance.GetAlbumList(ablumtype, albumId);
            if (albumList == null || albumList.Code != 0)
            {
                return;
            }
            // Existing shared albums are removed before the empty check, so an empty list from the
            // service leaves no shared albums stored.
            DeleteAlbumDatas(SharedAlbumDelSql);
            var allAlbums = albumList.Albumlist;
            if (!allAlbums.Any())
            {
                return;
            }
            List<Hashtable> sqls = new List<Hashtable>();
            foreach (var item in allAlbums)
            {
                Hashtable hs = new Hashtable();
                var parameters = GetAlbumParameters(item);
                hs.Add(albumInsertSql, parameters);
                sqls.Add(hs);
            }
            try
            {
                await Task.Run(() =>
                {
                    SQLiteDBHelper.ExecuteSqlTran(sqls);
                });
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(ex.Message);
            }
        }
        /// <summary>
        /// 获取相册参数
        /// </summary>
        private SQLiteParameter[] GetAlbumParameters(GetAlbumInfo albumlist)
        {
            // AlbumAttr is stored as JSON or an empty string when null; CoverInfo is stored as
            // JSON only when it has at least one entry, otherwise as an empty string.
            var albumModel = albumlist.AlbumAttr;
            var albumCoverInfo = albumlist.CoverInfo;

            string albumAttr = string.Empty;
            string coverInfo = string.Empty;
            if (albumModel != null)
            {
                albumAttr = JsonConvert.SerializeObject(albumModel);
            }
            if (albumCoverInfo != null && albumCoverInfo.Count > 0)
            {
                coverInfo = JsonConvert.SerializeObject(albumCoverInfo);
            }

            SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                            new SQLiteParameter("@albumId",albumlist.AlbumId),
                            new SQLiteParameter("@albumName",albumlist.AlbumName),
                            new SQLiteParameter("@albumType",albumlist.AlbumType),
                            new SQLiteParameter("@num",albumlist.Num),
                            new SQLiteParameter("@albumAttr",albumAttr),
                            new SQLiteParameter("@coverInfo",coverInfo),
                            new SQLiteParameter("@thumbFilePath",albumlist.ThumbFilePath),
                            new SQLiteParameter("@createTime",albumlist.CreateTime),
                            new SQLiteParameter("@coverid",albumlist.CoverId),
                            new SQLiteParameter("@lastRowId",albumlist.LastRowId),
                            new SQLiteParameter("@lastCreTime",albumlist.LastCreTime),
                            new SQLiteParameter("@attr",albumlist.Attr),
                            new SQLiteParameter("@fileId",albumlist.FileId),
                            new SQLiteParameter("@isOwner",albumlist.IsOwner),
                };
            return parameters.ToArray();
        }

        /// <summary>
        /// 删除相册数据
        /// </summary>
        private void DeleteAlbumDatas(string sql)
        {
            // Executes at once through SQLiteDBHelper.ExecuteSql, separately from any
            // ExecuteSqlTran batch.
            SQLiteDBHelper.ExecuteSql(sql);
        }

        #endregion
    }
}
