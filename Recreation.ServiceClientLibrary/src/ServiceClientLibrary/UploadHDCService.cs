/*
 * Uploads a file to the remote store in two stages. UploadPreAsync posts the prepare request as
 * JSON to the service's prepareUpload path, and Upload then sends one byte chunk per call with
 * headers giving the session, destination and byte range. The chunk position is read from the
 * TranUploadEntify the caller passes, so the caller must advance its UploadSize between calls;
 * this class keeps no upload state. The session cookie and token are read from
 * CommonContext.Current on every chunk. Both methods log failures and return an empty response
 * object instead of throwing.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.Transmit;
using Recreation.EntitiesLibrary.Transmit.Upload;
using EnumFile = Recreation.CommonLibrary.EnumFile;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Recreation.ServiceClientLibrary
{
    public class UploadHDCService
    {
        #region 单一实例
        private static UploadHDCService _instance;
        public static UploadHDCService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UploadHDCService();
                }
                return _instance;
            }
        }
        #endregion
        /// <summary>
        /// 上传方式准备
        /// </summary>
        /// <param name="preUploadRequest">The prepare request, sent as the JSON body.</param>
        public async Task<PreUploadResponse> UploadPreAsync(PreUploadRequest preUploadRequest, string services,string category)
        {
            PreUploadResponse  result;
            try
            {
                // services is the base address chosen by the caller; category is appended as the
                // only query parameter when it is present.
                var uri = services+ "/prepareUpload";
                //如果 category 参数不为空，则加到后面
                if (!string.IsNullOrEmpty(category))
                {
                    uri += "?category="+ category;
                }

                result =
                    await HttpHelper.HttpPostRequestAsync<PreUploadResponse>(uri,
                        JsonConvert.SerializeObject(preUploadRequest), EnumFile.RequestDataType.Hdc);
            }
            catch (Exception ee)
            {
                //写入操作日志
                SystemLogHelper.WriteErrorInfo("upload pre async exception:"+ee.Message);
                // On failure the result is an empty response rather than null, so callers must
                // inspect its fields.
                result = new PreUploadResponse();
            }
            return result;
        }

        public async Task<UploadResponse>  Upload(UploadRequest updata,byte[] buffer,TranUploadEntify item)
        {
            UploadResponse result;
            try
            {
                // Building the headers and the query and posting the chunk all run inside a
                // thread-pool task that is awaited here.
                result = await Task.Run(() =>
                {
                    var headerDictionary = new Dictionary<string, object>();

                    headerDictionary.Add("X-Session-ID", item.SessionId);
                    headerDictionary.Add("Dest-File", HttpHelper.UrlEncode(item.FilePath));
                    headerDictionary.Add("Content-Disposition", "attachment; filename=\"" + HttpHelper.UrlEncode(item.FileName) + "\"");

                    // If the shared connection info is missing, the exception is caught below and
                    // an empty response is returned.
                    headerDictionary.Add("Cookie", "ID = " + CommonContext.Current.HDCConnectInfo.DataSession);
                    headerDictionary.Add("Token", CommonContext.Current.HDCConnectInfo.DataToken);

                    // The range end is inclusive. With UploadSize 0, a 4096-byte buffer and Size
                    // 10000 the header reads bytes 0-4095/10000. A chunk at 8192 with 4096 bytes
                    // gives 12287, which is capped to 9999 so the range never passes the file end.
                    var to = item.UploadSize + buffer.Length - 1;
                    if (to >= item.Size)
                    {
                        to = item.Size - 1;
                    }
                    var rangeString = string.Format("bytes {0}-{1}/{2}", item.UploadSize, to, item.Size);
                    headerDictionary.Add("Content-Range", rangeString);

                    // The relative upload path carries the file's metadata as query parameters;
                    // SrcPath and Comment are URL-encoded, and the other values are appended as they are.
                    var PostData = new StringBuilder("upload");
                    PostData.Append("?size=" + updata.Size);
                    PostData.Append("&service=" + updata.Service);
                    PostData.Append("&usb=" + updata.Usb);
                    PostData.Append("&clientType=" + updata.ClientType);
                    PostData.Append("&fileVer=" + updata.FileVer);
                    PostData.Append("&category=" + updata.category);
                    PostData.Append("&deviceId=" + updata.DeviceId);
                    PostData.Append("&service="+ updata.Service);
                    PostData.Append("&ctime=" + updata.CTime);
                    PostData.Append("&mtime=" + updata.MTime);
                    PostData.Append("&srcPath=" + HttpHelper.UrlEncode(updata.SrcPath));
                    PostData.Append("&fileId=" + updata.FileId);
                    PostData.Append("&comment=" + HttpHelper.UrlEncode(updata.Comment));
                    PostData.Append("&sourceAlbum=" + updata.SourceAlbum);

                    return HttpHelper.UploadPostAsync<UploadResponse>(PostData.ToString(), buffer, headerDictionary, EnumFile.RequestDataType.HdcUpload);
                });
            }
            catch (Exception ee)
            {
                //写入操作日志
                SystemLogHelper.WriteErrorInfo("upload exception:" + ee.Message);
                // An empty response marks the failure; UploadSize is not changed here, so the same
                // byte range is still the current one.
                result = new UploadResponse();
            }
           
            return result;

        }
    }
}
