/*
 * Wraps two calls to the device's web interface behind a lazily created shared instance: a GET
 * that reads storage statistics and a POST that sends a slot list to start disk formatting. Both
 * hand transport and JSON parsing to HttpHelper and simply await its typed result.
 */
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Device;
using System.Threading.Tasks;

namespace Recreation.ServiceClientLibrary
{
    public class DeviceHDCService
    {
        private static DeviceHDCService _instance;
        public static DeviceHDCService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceHDCService();
                }
                return _instance;
            }
        }


        /// <summary>
        /// 获取HDC大容量存储信息
        /// </summary>
        /// <returns></returns>
        public async Task<DeviceInfoEntify> DiskBasicDeviceInfo()
        {
            return await HttpHelper.HttpGet<DeviceInfoEntify>("account/userDataStatisInfo", RequestDataType.JsonData);
        }

        /// <summary>
        /// HDC磁盘格式化
        /// </summary>
        /// <param name="slots"></param>
        /// <returns></returns>
        public async Task<FormatDiskEntify> DiskFormatProcess(string slots)
        {
            // The slots string is passed on unchanged as the request body; nothing here validates
            // or encodes it.
            return await HttpHelper.HttpPostRequestAsync<FormatDiskEntify>("devmanage/diskFormatProcess", slots, RequestDataType.JsonData);
        }
    }
}
