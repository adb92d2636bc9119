/*
 * Reads one page of t_allasset rows whose mediaType is 1, newest CreateTime first, running the
 * query on a Task.Run worker.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Recreation.EntitiesLibrary.Photo;

namespace Recreation.Service
{
    /// <summary>
    /// 视频相关的业务逻辑类
    /// </summary>
    public class VideoService : IService.IVideoService
    {
        /// <summary>
        /// 根据分页条件获取视频列表
        /// </summary>
        public async Task<List<AllAssetEntity>> GetPageVideosAsync(int pageSize, int pageIndex)
        {
            // pageIndex is 1-based, so pageSize 20 with pageIndex 3 gives offset 40, which is rows
            // 41 to 60. Both values are ints, so formatting them into the SQL adds only digits.
            // There is no catch here, so query errors reach the caller.
            string sql = string.Format(@"select AssetID,CreateTime,ThumbFilePath,FileSrcPath,Favorite,
                        Day,Month,MediaType from t_allasset
                        where mediaType = 1 order by CreateTime desc
                        limit {0} offset {1}", pageSize, (pageSize * (pageIndex - 1)));
            return await Task.Run(() => {
                return SQLiteDBHelper.Query<AllAssetEntity>(sql);
            }); ;
        }
    }
}
