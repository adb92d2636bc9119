/*
 * Reads photo and album data from the device, all asynchronously. It offers paged lists of photos,
 * videos, screenshots and favorites, album lists, lookups by file or album id, incremental reads
 * from a createTime, and favorite and delete changes. Two paging styles exist and their arguments
 * come in opposite order.
 */
using Recreation.CommonLibrary.Model;
using Recreation.EntitiesLibrary.Photo;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recreation.IService
{
    /// <summary>
    /// PhotoAlbumService 的接口
    /// </summary>
    public interface IPhotoAlbumService
    {
        /// <summary>
        /// The Page methods take pageSize first and pageIndex second.
        /// </summary>
        Task<List<AllAssetEntity>> GetPagePhotosAsync(int pageSize, int pageIndex);

        Task<List<AllAssetEntity>> GetPageFavoritesAsync(int pageSize, int pageIndex);

        Task<List<AllAssetEntity>> GetPageScreenshotsAsync(int pageSize, int pageIndex);

        Task<List<AlbumEntity>> GetMyAlbumsAsync();

        Task<List<AlbumEntity>> GetSharedAlbumsAsync();

        Task<List<AlbumEntity>> GetPageAppointAlbumsAsync(int pageSize, int pageIndex, int albumType);

        Task<List<AllAssetEntity>> GetPagePhotoTypeAsync(int pageSize, int pageIndex, List<long> fileid);

        Task<List<AllAssetEntity>> GetPageVideosAsync(int pageSize, int pageIndex);

        /// <summary>
        /// Applies one favorite value to every listed file and returns no result.
        /// </summary>
        Task UpdateFavorite(long favorite, List<PhotoFileInfo> fileIds);

        Task<int> DeletedAlbums(List<long> albumIds);

        Task<List<AlbumEntity>> GetAlbum(long albumId);

        Task<List<AllAssetEntity>> GetAddPhotoAsync(List<long> faileIds);

        /// <summary>
        /// The incremental reads take a long createTime and return the assets matching it.
        /// </summary>
        Task<List<AllAssetEntity>> GetIncPhotoAsync(long createTime);

        Task<List<AllAssetEntity>> GetIncVideoAsync(long createTime);

        Task<List<AlbumEntity>> GetSystemAlbum(int albumType);

        /// <summary>
        /// These take startIndex first and pageSize second, the reverse of the Page methods, so
        /// check argument order when switching between the two styles.
        /// </summary>
        Task<List<AllAssetEntity>> GetPhotos(int startIndex, int pageSize);

        Task<List<AllAssetEntity>> GetVideos(int startIndex, int pageSize);

        Task<List<AllAssetEntity>> GetSnapshots(int startIndex, int pageSize);

        Task<List<AllAssetEntity>> GetFavorites(int startIndex, int pageSize);
    }
}
