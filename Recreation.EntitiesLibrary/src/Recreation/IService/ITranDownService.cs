/*
 * Stores download transfer records. It checks that their table exists, loads them all as an
 * ObservableCollection, inserts records, updates sizes, and cancels or restores one or many, with
 * each write returning an int.
 */
using Recreation.EntitiesLibrary.Transmit;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Recreation.IService
{
    /// <summary>
    /// TranDownService 的接口
    /// </summary>
    public interface ITranDownService
    {
        bool ExistsDownTabel();

        Task<ObservableCollection<TranDownEntify>> GetFtpDatasAsync();

        Task<int> InSqlDataAsync(TranDownEntify item);

        Task<int> DownSizeAsync(TranDownEntify item);

        Task<int> DownOnlySizeAsync(TranDownEntify item);

        Task<int> CancelDataAsync(TranDownEntify entify);

        Task<int> CancelDatasAsync(ObservableCollection<TranDownEntify> entifys);

        Task<int> RestoresDataAsync(TranDownEntify entify);

        Task<int> RestoresDatasAsync(ObservableCollection<TranDownEntify> entifys);
    }
}
