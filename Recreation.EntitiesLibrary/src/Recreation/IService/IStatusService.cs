/*
 * Reads the status config and updates the status, with type and proHwnd defaulting to zero.
 */
using Recreation.EntitiesLibrary.Setting;

namespace Recreation.IService
{
    /// <summary>
    /// StatusService 的接口
    /// </summary>
    public interface IStatusService
    {
        StatusConfigEntify GetInfo();

        int UpdateStatus(bool status, int type = 0, uint proHwnd = 0);
    }
}
