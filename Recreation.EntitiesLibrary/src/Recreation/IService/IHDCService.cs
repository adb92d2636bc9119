using Recreation.EntitiesLibrary.Setting;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recreation.IService
{
    /// <summary>
    /// HDCService 的接口
    /// </summary>
    public interface IHDCService
    {
        /// <summary>
        /// Keeps device records that can be listed, looked up by device id, added or deleted.
        /// StartHDC marks a device by serial, with isStart defaulting to true, and GetStartInfo
        /// reads that device back.
        /// </summary>
        int AddHDCAsync(HDCDataEntify item);

        Task<int> DeleteAsync(HDCDataEntify item);

        List<HDCDataEntify> GetDatas();

        HDCDataEntify GetInfo(string devId);

        HDCDataEntify GetStartInfo();

        int StartHDC(string deviceSN, bool isStart = true);
    }
}
