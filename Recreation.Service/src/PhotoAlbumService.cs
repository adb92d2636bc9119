/*
 * Reads photo, video and album rows from the t_allasset and t_Album SQLite tables. It also writes
 * favorite flags and deletes albums. Most methods format one SQL string and run it through the
 * static SQLiteDBHelper inside Task.Run, so the caller awaits a thread-pool task instead of
 * holding its own thread during the query. The paged readers come in two forms: the ...Async ones
 * take a 1-based pageIndex and compute the row offset, while GetPhotos, GetVideos, GetSnapshots
 * and GetFavorites take the offset directly. The class has no fields and keeps no state between
 * calls.
 */
namespace Recreation.Service
{
    using Recreation.CommonLibrary.Infrastructure;
    using Recreation.CommonLibrary.Model;
    using Recreation.EntitiesLibrary.Photo;
    using Recreation.IService;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// 图库服务
    /// </summary>
    public class PhotoAlbumService : IPhotoAlbumService
    {
        /// <summary>获取照片列表</summary>
        public async Task<List<AllAssetEntity>> GetPagePhotosAsync(int pageSize, int pageIndex)
        {
            // The offset is pageSize * (pageIndex - 1), so pageIndex counts from 1. With pageSize
            // 20 and pageIndex 3, 40 rows are skipped and rows 41 to 60 come back in newest-first
            // CreateTime order. pageIndex 1 gives offset 0.
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,HdcFilePath,FileId,duration,size,dateModified,
                        comment from t_allasset
                        order by CreateTime desc
                        limit {0} offset {1}", pageSize, pageSize * (pageIndex - 1));

            // The query runs on a thread-pool thread, and its list becomes the awaited result.
            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>获取照片列表</summary>
        public async Task<List<AllAssetEntity>> GetPageFavoritesAsync(int pageSize, int pageIndex)
        {
            // Uses the same 1-based paging as GetPagePhotosAsync but keeps only rows with
            // Favorite=1. Unlike GetPagePhotosAsync, it does not select the comment column.
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,HdcFilePath,FileId,duration,size,dateModified from t_allasset
                        where Favorite=1 order by CreateTime desc
                        limit {0} offset {1}", pageSize, pageSize * (pageIndex - 1));

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>获取照片列表</summary>
        public async Task<List<AllAssetEntity>> GetPageScreenshotsAsync(int pageSize, int pageIndex)
        {
            // A row matches when sourceAlbum equals either AlbumType.Screenshot or
            // AlbumType.ScreenRecord. Both enum values are formatted into the SQL as integers.
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,duration,HdcFilePath,FileId,size,dateModified from t_allasset
                        where sourceAlbum = {0} or sourceAlbum={1}
                        order by CreateTime desc
                        limit {2} offset {3}", (int)AlbumType.Screenshot, (int)AlbumType.ScreenRecord, pageSize, pageSize * (pageIndex - 1));

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>获取相册列表</summary>
        public async Task<List<AlbumEntity>> GetMyAlbumsAsync()
        {
            //根据AlbumId正序排序
            string sqlString = @"SELECT albumId,albumType,albumName,num,thumbFilePath,coverInfo,albumAttr FROM t_Album
                        where albumType >0 and albumType< 6  and albumId>0 order by albumId";

            // The filter keeps integer albumType values 1 through 5 and only positive albumId
            // values, in ascending albumId order.
            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AlbumEntity>(sqlString);
            });
        }

        /// <summary>
        /// Lists albums whose albumType equals the integer of AlbumType.Shared, in ascending
        /// albumId order. Unlike GetMyAlbumsAsync, it selects createTime and leaves out
        /// thumbFilePath.
        /// </summary>
        public async Task<List<AlbumEntity>> GetSharedAlbumsAsync()
        {
            //根据AlbumId正序排序
            string sqlString = string.Format(@"SELECT albumId,albumType,albumName,num,coverInfo,albumAttr,createTime FROM t_Album
                        where albumType == {0} order by albumId ", (int)AlbumType.Shared);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AlbumEntity>(sqlString);
            });
        }

        /// <summary>
        /// 根据数量限制获取特定类型相册
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="albumType"></param>
        /// <returns></returns>
        public async Task<List<AlbumEntity>> GetPageAppointAlbumsAsync(int pageSize, int pageIndex, int albumType)
        {
            //根据AlbumId正序排序
            string sqlString = string.Format(@"SELECT albumId,albumType,albumName,num,thumbFilePath,coverInfo FROM t_Album
                        where albumType == {0} order by albumId
                        limit {1} offset {2}", albumType, pageSize, pageSize * (pageIndex - 1));

            // albumType is the caller's raw integer. Paging uses the same 1-based formula as the
            // asset readers, but the order is by albumId, not by time.
            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AlbumEntity>(sqlString);
            });
        }

        /// <summary>获取照片列表</summary>
        public async Task<List<AllAssetEntity>> GetPagePhotoTypeAsync(int pageSize, int pageIndex, List<long> fileid)
        {
            // The ids are joined with commas into the IN list, so [5, 9, 12] becomes "5,9,12". The
            // matching rows are then sorted by createTime and paged with a 1-based pageIndex.
            string idString = string.Join(",", fileid.ToArray());
            string sqlString = string.Format(@"select AssetID,createTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,duration,HdcFilePath,FileId,size,dateModified from t_allasset
                        where  fileid in ({0}) order by createTime desc
                        limit {1} offset {2}", idString, pageSize, pageSize * (pageIndex - 1));

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>获取照片列表</summary>
        public async Task<List<AllAssetEntity>> GetPageVideosAsync(int pageSize, int pageIndex)
        {
            // Filters on mediaType equal to the integer of PhotoType.视频. Unlike the other asset
            // readers, it also selects LcdFilePath.
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,duration,
                        duration,size,dateModified,
                        Day,Month,MediaType,LcdFilePath,FileId,HdcFilePath from t_allasset
                        where mediaType = {0} order by CreateTime desc
                        limit {1} offset {2}", (int)PhotoType.视频, pageSize, pageSize * (pageIndex - 1));

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>
        /// Sets the favorite column to one shared value for every file in fileIds. All the per-file
        /// statements are handed to ExecuteSqlTran in a single call.
        /// </summary>
        public async Task UpdateFavorite(long favorite, List<PhotoFileInfo> fileIds)
        {
            string sql = @"update t_AllAsset set favorite=@favorite where fileId=@fileId";
            // Each file gets its own Hashtable keyed by the same SQL text. One shared Hashtable
            // could not hold that key twice, because Hashtable.Add throws on a duplicate key.
            List<Hashtable> sqls = new List<Hashtable>();
            var param = new string[] { "favorite", "fileId" };

            // Maps a parameter's position to its value: index 0 (favorite) gets the new flag and
            // index 1 (fileId) gets the file's id. For favorite 1 and file 42, the pair is
            // favorite=1, fileId=42.
            Func<int, long, object> func = (index, value) =>
            {
                return index == 0 ? favorite : value;
            };

            foreach (var item in fileIds)
            {
                Hashtable ht = new Hashtable();
                var sqlParams = new SQLiteParameter[param.Length];
                for (int i = 0; i < param.Length; i++)
                {
                    sqlParams[i] = new SQLiteParameter(param[i], func(i, item.FileId));
                }
                ht.Add(sql, sqlParams);
                sqls.Add(ht);
            }

            // When fileIds is empty, the list is empty and ExecuteSqlTran is still called with it.
            await Task.Run(() =>
            {
                SQLiteDBHelper.ExecuteSqlTran(sqls);
            });
        }

        /// <summary>
        /// Deletes the t_album rows whose albumid is in albumIds and returns the integer that
        /// ExecuteSql gives back.
        /// </summary>
        public async Task<int> DeletedAlbums(List<long> albumIds)
        {
            long[] ids = albumIds.ToArray();
            string idsString = string.Join(",", ids);
            string sql = "delete from t_album where albumid in (" + idsString + ")";

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.ExecuteSql(sql);
            });
        }

        /// <summary>获取相册列表</summary>
        public async Task<List<AlbumEntity>> GetAlbum(long albumId)
        {
            // Looks up one albumId, written with SQLite's == equality operator, and returns the
            // matches as a list.
            string sqlString = string.Format(@"SELECT albumId,albumType,albumName,num,thumbFilePath,coverInfo,albumAttr,
                         createTime FROM t_Album
                         where albumId =={0} order by createTime desc", albumId);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AlbumEntity>(sqlString);
            });
        }

        /// <summary>获取照片列表</summary>
        public async Task<List<AllAssetEntity>> GetAddPhotoAsync(List<long> faileIds)
        {
            // Fetches the assets whose FileId is in the given list. The query has no ORDER BY and
            // no LIMIT.
            long[] ids = faileIds.ToArray();
            string idsString = string.Join(",", ids);
            string sql = @"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,HdcFilePath,FileId,duration,size,dateModified,
                        comment from t_allasset where FileId in (" + idsString + ")";

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sql);
            });
        }

        /// <summary>获取增量照片列表</summary>
        public async Task<List<AllAssetEntity>> GetIncPhotoAsync(long createTime)
        {
            // Returns every asset with createTime greater than the argument, newest first and with
            // no limit. Passing the newest CreateTime already loaded returns only the rows added
            // after it.
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,HdcFilePath,FileId,duration,size,dateModified,
                        comment from t_allasset where createTime> {0}  order by createTime desc", createTime);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>获取增量视频列表</summary>
        public async Task<List<AllAssetEntity>> GetIncVideoAsync(long createTime)
        {
            // Same query as GetIncPhotoAsync, with an added MediaType=3 condition.
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,HdcFilePath,FileId,duration,size,dateModified,
                        comment from t_allasset where MediaType=3 and
                        createTime> {0}  order by createTime desc", createTime);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>获取系统相册常量</summary>
        public async Task<List<AlbumEntity>> GetSystemAlbum(int albumType)
        {
            // The albumType argument is compared with the albumId column.
            string sqlString = string.Format(@"SELECT albumId,albumType,albumName,num,thumbFilePath,coverInfo,albumAttr,
                         createTime FROM t_Album
                         where albumId =={0}", albumType);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AlbumEntity>(sqlString);
            });
        }
        /// <summary>获取照片列表</summary>
        public async Task<List<AllAssetEntity>> GetPhotos(int startIndex, int pageSize)
        {
            // startIndex is used directly as the row offset. startIndex 40 with pageSize 20
            // returns rows 41 to 60, the same rows as GetPagePhotosAsync(20, 3).
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,HdcFilePath,FileId,duration,size,dateModified,
                        comment from t_allasset
                        order by CreateTime desc
                        limit {0} offset {1}", pageSize, startIndex);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>获取视频列表</summary>
        public async Task<List<AllAssetEntity>> GetVideos(int startIndex, int pageSize)
        {
            // Same query as GetPageVideosAsync, with startIndex as the offset.
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,duration,
                        duration,size,dateModified,
                        Day,Month,MediaType,LcdFilePath,FileId,HdcFilePath from t_allasset
                        where mediaType = {0} order by CreateTime desc
                        limit {1} offset {2}", (int)PhotoType.视频, pageSize, startIndex);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>
        /// Same query as GetPageScreenshotsAsync, with startIndex as the offset.
        /// </summary>
        public async Task<List<AllAssetEntity>> GetSnapshots(int startIndex, int pageSize)
        {
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,duration,HdcFilePath,FileId,size,dateModified from t_allasset
                        where sourceAlbum = {0} or sourceAlbum={1}
                        order by CreateTime desc
                        limit {2} offset {3}", (int)AlbumType.Screenshot, (int)AlbumType.ScreenRecord, pageSize, startIndex);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }

        /// <summary>获取照片列表</summary>
        public async Task<List<AllAssetEntity>> GetFavorites(int startIndex, int pageSize)
        {
            // Same query as GetPageFavoritesAsync, with startIndex as the offset.
            string sqlString = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType,HdcFilePath,FileId,duration,size,dateModified from t_allasset
                        where Favorite=1 order by CreateTime desc
                        limit {0} offset {1}", pageSize, startIndex);

            return await Task.Run(() =>
            {
                return SQLiteDBHelper.Query<AllAssetEntity>(sqlString);
            });
        }
    }
}
