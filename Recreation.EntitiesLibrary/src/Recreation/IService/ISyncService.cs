/*
 * Runs syncing with the device through a full start, an album sync and an incremental photo sync
 * that returns assets. My and shared albums are fetched with albumId defaulting to 0.
 */
using Recreation.CommonLibrary.Model;
using Recreation.EntitiesLibrary.Photo;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recreation.IService
{
    /// <summary>
    /// SyncService 的接口
    /// </summary>
    public interface ISyncService
    {
        Task StartSync();

        Task AlbumSync();

        Task<InclPhoto<List<AllAssetEntity>>> IncPhotosSync();

        Task GetMyAlbumsAsync(long albumId = 0);

        Task GetShareAlbumsAsync(long albumId = 0);
    }
}
