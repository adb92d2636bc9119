/*
 * Reads the settings record synchronously despite its name. It can update only the sync path,
 * apply a sync init, update the whole item or insert one, with each write returning an int.
 */
using Recreation.EntitiesLibrary.Setting;
using System.Threading.Tasks;

namespace Recreation.IService
{
    /// <summary>
    /// SettingService 的接口
    /// </summary>
    public interface ISettingService
    {
        SetDataEntify GetSetDatasAsync();

        Task<int> UpdateBySyncPathAsync(string syncPath);

        Task<int> UpdateBySyncInitAsync(SetDataEntify item);

        Task<int> UpdateSetDataAsync(SetDataEntify item);

        Task<int> InSetSqlDataAsync(SetDataEntify item);
    }
}
