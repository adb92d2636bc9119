/*
 * Reads one page of video assets, taking pageSize first and pageIndex second.
 */
using Recreation.EntitiesLibrary.Photo;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recreation.IService
{
    /// <summary>
    /// VideoService 的接口
    /// </summary>
    public interface IVideoService
    {
        Task<List<AllAssetEntity>> GetPageVideosAsync(int pageSize, int pageIndex);
    }
}
