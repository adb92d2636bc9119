/*
 * Stores upload transfer records: it checks or creates their table, loads them all, inserts
 * records, updates sizes, and cancels or restores one or many. Each write returns an int.
 */
using Recreation.EntitiesLibrary.Transmit;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Recreation.IService
{
    /// <summary>
    /// TranUploadService 的接口
    /// </summary>
    public interface ITranUploadService
    {
        /// <summary>
        /// Pair this check with CreateSqlUploadTable so the table is created only when missing.
        /// </summary>
        bool ExistsUploadTabel();

        bool CreateSqlUploadTable();

        Task<ObservableCollection<TranUploadEntify>> GetSqlDatasAsync();

        Task<int> InSqlDataAsync(TranUploadEntify item);

        Task<int> UploadSizeAsync(TranUploadEntify entify);

        Task<int> UploadOnlySizeAsync(TranUploadEntify entify);

        Task<int> CancelUpDataAsync(TranUploadEntify entify);

        Task<int> CancelUpDatasAsync(ObservableCollection<TranUploadEntify> entifys);

        Task<int> RestoresUpDataAsync(TranUploadEntify entify);

        Task<int> RestoresUpDatasAsync(ObservableCollection<TranUploadEntify> entifys);
    }
}
