/*
 * Holds device settings per account. Records can be listed by account and looked up by account
 * with serial, by account alone, or by device id. UpdateInfo returns an int, and deletes by device
 * id or by serial and name return a bool.
 */
using Recreation.EntitiesLibrary.Setting;
using System.Collections.Generic;

namespace Recreation.IService
{
    /// <summary>
    /// ThisSettingService 的接口
    /// </summary>
    public interface IThisSettingService
    {
        List<ThisSettingServiceEntify> GetDatas(string account);

        ThisSettingServiceEntify GetInfo(string account, string sn);

        ThisSettingServiceEntify GetInfo(string account);

        ThisSettingServiceEntify GetInfoByDevId(string devId);

        int UpdateInfo(ThisSettingServiceEntify item);

        bool Delete(string devId);

        bool Delete(string sn, string name);
    }
}
