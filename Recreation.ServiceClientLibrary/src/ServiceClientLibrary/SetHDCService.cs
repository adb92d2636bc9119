/*
 * Asks the update web service for the newest version of the app or of the companion component,
 * passing the caller's current version string, and turns the JSON reply into a VersionDataEntify.
 * Both methods await the named service operation, keep its reply text and deserialise it. On any
 * failure they log and return an entity with Code 2 whose Des holds the reply text if one arrived,
 * or else the exception message.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Setting;
using System;
using System.Threading.Tasks;

namespace Recreation.ServiceClientLibrary
{
    public class SetHDCService
    {
        #region 单一实例
        private static SetHDCService _instance;
        public static SetHDCService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SetHDCService();
                }
                return _instance;
            }
        }
        #endregion
        public async Task<VersionDataEntify> GetAppVersionAsync(string version)
        {
            var returnDataStr = string.Empty;
            try
            {
                var returnData = await WebServiceHelper.UpdateWebServiceAsync("GetAppUpdateVersion", version);

                // The text is stored before deserialising so that, if parsing throws, the catch
                // can log and return the raw reply instead of only the error.
                returnDataStr = returnData.ToString();

                return JsonConvert.DeserializeObject<VersionDataEntify>(returnDataStr);
            }
            catch (Exception ee)
            {
                // An empty text means no reply was captured, or the reply itself was empty, so the
                // exception message is used instead.
                if (string.IsNullOrEmpty(returnDataStr))
                {
                    returnDataStr = ee.Message;
                }

                SystemLogHelper.WriteErrorInfo("get version async exception:" + returnDataStr);
                // Callers see the failure through Code 2 rather than through an exception.
                return new VersionDataEntify { Des = returnDataStr, Code = 2 };
            }
        }

        public async Task<VersionDataEntify> GetHDCVersionAsync(string version)
        {
            var returnDataStr = string.Empty;
            try
            {
                var returnData = await WebServiceHelper.UpdateWebServiceAsync("GetHDCUpdateVersion", version);

                returnDataStr = returnData.ToString();

                return JsonConvert.DeserializeObject<VersionDataEntify>(returnData.ToString());
            }
            catch (Exception ee)
            {
                if (string.IsNullOrEmpty(returnDataStr))
                {
                    returnDataStr = ee.Message;
                }

                SystemLogHelper.WriteErrorInfo("get hdc version async exception:" + returnDataStr);
                return new VersionDataEntify { Des = returnDataStr, Code = 2 };
            }
        }
    }
}
