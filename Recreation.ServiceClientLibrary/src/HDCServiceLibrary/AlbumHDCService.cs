/*
 * Wraps the gallery and file service endpoints in one shared client object. Each method builds
 * either a query string or a JSON body, sends it through HttpHelper and hands back the
 * deserialized reply. Most methods stamp ClientSetting.ClientType onto the outgoing data, and many
 * write bodies also carry the desktop version from SystemHelper.GetPCVersion. Most methods catch
 * every exception, log only its message through SystemLogHelper and return null or false, so
 * callers must check for those values; a few let exceptions reach the caller instead. Paged reads
 * take the last row id, offset or creation time from an earlier reply as parameters, and no other
 * state is kept between calls.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using Recreation.EntitiesLibrary.App;
using Recreation.EntitiesLibrary.Photo;
using Recreation.ServiceClientLibrary;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Recreation.HDCServiceLibrary
{
    /// <summary>
    /// Has no instance fields, so every call depends only on its arguments and on the static
    /// ClientSetting, HttpHelper and SystemHelper.
    /// </summary>
    public class AlbumHDCService
    {
        #region Singleton  

        /// <summary>
        /// Stays null until Instance is first read, then holds the object handed out on every later
        /// read.
        /// </summary>
        private static AlbumHDCService _instance;
        public static AlbumHDCService Instance
        {
            get
            {
                // Creates the instance on the first read only; every later read returns that same
                // object.
                if (_instance == null)
                {
                    _instance = new AlbumHDCService();
                }
                return _instance;
            }
        }


        #endregion

        /// <summary>
        /// 获取全量照片
        /// </summary>
        /// <param name="startFileId"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<AllAssetEntity>>> GetFullPhotosInfoTable(long startFileId)
        {
            string param = $"?clientType={ClientSetting.ClientType}&startFileId={startFileId}";
            // Only this method and GetIncPhotosInfoTable pass RequestDataType.Http explicitly,
            // while the other GET calls use HttpHelper's default. Nothing is caught here, so a
            // failed request throws to the caller instead of returning null.
            var res = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<List<AllAssetEntity>>>($"gallery/getFullPhotosInfoTable{param}", RequestDataType.Http);
            return res;
        }

        /// <summary>
        /// 获取incPhoto Info
        /// </summary>
        /// <param name="preRowId"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<HDCIncPhotoResponse>>> GetIncPhotosInfoTable(long preRowId)
        {
            // preRowId is sent as given; for example, 0 produces "?clientType=…&preRowId=0" after
            // gallery/getIncPhotosInfoTable. As with the full list, exceptions are not caught.
            string param = $@"?clientType={ClientSetting.ClientType}&preRowId={preRowId}";
            var res = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<List<HDCIncPhotoResponse>>>($"gallery/getIncPhotosInfoTable{param}", RequestDataType.Http);
            return res;
        }

        /// <summary>
        /// 获取指定photo Info
        /// </summary>
        /// <param name="photo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<AllAssetEntity>>> GetSelectedPhotosInfo(HDCPHotoRequest photo)
        {
            // Writes ClientType into the caller's own request object before it is serialized, so
            // the passed object is changed by this call; the whole object becomes the POST body
            // through ToJson.
            photo.ClientType = ClientSetting.ClientType;
            var res = await HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<List<AllAssetEntity>>>("gallery/getSelectedPhotosInfo", photo.ToJson());
            return res;
        }

        /// <summary>
        /// 添加AlbumMemb
        /// </summary>
        /// <param name="albumRequest"></param>
        /// <returns></returns>
        public async Task<AlbumMemb> AddAlbumMemb(HDCAddAlbumRequest albumRequest)
        {
            // Overwrites ClientType on the caller's request object in the same way as
            // GetSelectedPhotosInfo before it is posted.
            albumRequest.ClientType = ClientSetting.ClientType;

            // Starts as null so that a request that throws leaves null as the method's result.
            AlbumMemb model = null;
            try
            {
                model = await HttpHelper.HttpPostRequestAsync<AlbumMemb>("gallery/addAlbumMemb", albumRequest.ToJson());
            }
            catch (Exception ex)
            {
                // Any exception from the request is logged by its message only and swallowed; the
                // stack trace is not kept.
                SystemLogHelper.WriteErrorInfo($"add album memb exception:{ ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 删除照片
        /// </summary>
        /// <param name="albumRequest"></param>
        /// <returns></returns>
        public async Task<HDCDelFileResponse> DelFile(HDCDelFileRequest albumRequest)
        {
            // Follows the same pattern as AddAlbumMemb: ClientType is overwritten, the request is
            // posted to gallery/delFile, and any exception yields null after logging.
            albumRequest.ClientType = ClientSetting.ClientType;

            HDCDelFileResponse model = null;
            try
            {
                model = await HttpHelper.HttpPostRequestAsync<HDCDelFileResponse>("gallery/delFile", albumRequest.ToJson());
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"del file exception:{ ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 全文搜索
        /// </summary>
        /// <param name="searchRequest"></param>
        /// <returns></returns>
        public async Task<HDCPhotoSearchResponse> Search(HDCPhotoSearchRequest searchRequest)
        {
            searchRequest.ClientType = ClientSetting.ClientType;
            // Unlike the other calls, the path is first passed through HttpHelper.GetApiUrl, and
            // that text is handed to HttpPostRequestAsync. Nothing is caught, so failures reach
            // the caller.
            var model = await HttpHelper.HttpPostRequestAsync<HDCPhotoSearchResponse>($"{HttpHelper.GetApiUrl("gallery/search")}", searchRequest.ToJson());
            return model;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="reserve"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public async Task<bool> DeleteFilesAsync(bool reserve, String[] files)
        {
            // Stays false unless a reply arrives with Code 0. A null reply throws at model.Code,
            // is caught below and also leaves false.
            bool res = false;
            try
            {

                // Task.Run with a lambda that returns a Task unwraps the inner task, so the await
                // yields the deserialized reply rather than a task; the HTTP call is started from
                // a thread-pool thread.
                var model = await Task.Run(() =>
                {
                    // The body carries only the reserve flag and the files array, as given by the
                    // caller; no clientType or oldAppVer is sent to filesvc.
                    return HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<string>>("filesvc/remove", JsonConvert.SerializeObject(new
                    {
                        reserve = reserve,
                        files = files
                    }));
                });
                // Code 0 is the only success value: a reply with Code 0 returns true, and Code 1
                // or any other value returns false.
                res = model.Code == 0;
             }
            catch(Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"delete async exception:{ ex.Message}");
            }
            return res;
        }

        /// <summary>
        /// 重命名节点
        /// </summary>
        /// <param name="path">文件全路径</param>
        /// <param name="name">文件名称</param>
        /// <param name="newName">新名称</param>
        /// <returns></returns>
        public async Task<object> UpdataNodeNameAsync(String name, String newName, String path = "/")
        {
            // Uses the same success rule as DeleteFilesAsync, but the bool is boxed into the
            // object result, so callers must cast it back to bool to read it.
            bool res = false;
            try
            {
                var model = await Task.Run(() =>
                 {
                     // path defaults to "/" and goes out with name and newName as the JSON body of
                     // filesvc/rename.
                     return HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<string>>($"filesvc/rename", JsonConvert.SerializeObject(new
                     {
                         path = path,
                         name = name,
                         newName = newName
                     }));
                 });
                res = model.Code == 0;
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"updata node name async():{ ex.Message}");
            }
            return res;

        }

        /// <summary>
        /// 获取相册列表
        /// </summary>
        /// <param name="albumType">0 用户原相册, 1 共享相册；, 2 系统相册；, 3 家庭智相册（家庭相册数据之前的数据）, 5 和家亲资讯相册, 6 AIUer训练相册, 7 AIUer文件夹</param>
        /// <param name="albumId"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<GetAlbumInfo>>> GetAlbumList(int albumType, long albumId)
        {
            HDCResponseMessageEntity<List<GetAlbumInfo>> model = null;
            try
            {
                // Worked example: albumType 1 and albumId 0 give
                // "?clientType=…&albumType=1&albumId=0" appended to gallery/getAlbumList.
                string param = $"?clientType={ClientSetting.ClientType}&albumType={albumType}&albumId={albumId}";
                model = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<List<GetAlbumInfo>>>($"gallery/getAlbumList{param}");
            }
            catch (Exception ex)
            {
                // On any failure the method logs and returns null, so a null result means no reply
                // was obtained.
                SystemLogHelper.WriteErrorInfo($"get albumlist exception:{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 查询画册信息
        /// </summary>
        /// <param name="albumInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<ReturnAlbumInfo>>> GetAlbumInfo(GetAlbumInfo albumInfo)
        {
            HDCResponseMessageEntity<List<ReturnAlbumInfo>> model = null;
            try
            {
                // Sends every paging field of albumInfo plus dynamic. GetNormalAlbumInfo calls the
                // same endpoint without dynamic and reads the rows as AllAssetEntity instead of
                // ReturnAlbumInfo.
                string param = $"?clientType={ClientSetting.ClientType}&albumId={albumInfo.AlbumId}&albumType={albumInfo.AlbumType}&lastRowId={albumInfo.LastRowId}&lastCreTime={albumInfo.LastCreTime}&num={albumInfo.Num}&dataType={albumInfo.DataType}&dynamic={albumInfo.Dynamic}";
                model = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<List<ReturnAlbumInfo>>>($"gallery/getAlbumInfo{param}");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"get albuminfo exception:{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 画册-->获取一般相册
        /// </summary>
        /// <param name="albumInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<AllAssetEntity>>> GetNormalAlbumInfo(GetAlbumInfo albumInfo)
        {
            HDCResponseMessageEntity<List<AllAssetEntity>> model = null;
            try
            {
                // Uses the same query as GetAlbumInfo minus dynamic. All values come straight from
                // albumInfo with no defaults, so unset fields go out as whatever their ToString
                // gives.
                string param = $"?clientType={ClientSetting.ClientType}&albumId={albumInfo.AlbumId}&albumType={albumInfo.AlbumType}&lastRowId={albumInfo.LastRowId}&lastCreTime={albumInfo.LastCreTime}&num={albumInfo.Num}&dataType={albumInfo.DataType}";
                model = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<List<AllAssetEntity>>>($"gallery/getAlbumInfo{param}");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"get normal albuminfo exception:{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 画册-->获取第一次获取共享相册/动态相册获取第一次请求信息
        /// </summary>
        /// <param name="albumInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<ReturnShareDtAlbumInfo>>> GetFistDtAlbumInfo(GetAlbumInfo albumInfo)
        {
            HDCResponseMessageEntity<List<ReturnShareDtAlbumInfo>> model = null;
            try
            {
                // First request to gallery/getDynamicInfo: it carries the dynamic and picture
                // counts but no lastRowId. GetDtAlbumInfo is the later form, which adds lastRowId.
                string param = $"?clientType={ClientSetting.ClientType}&albumId={albumInfo.AlbumId}&albumType={albumInfo.AlbumType}&albumDynamicNum={albumInfo.AlbumDynamicNum}&albumPicNum={albumInfo.AlbumPicNum}&dataType={albumInfo.DataType}";
                model = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<List<ReturnShareDtAlbumInfo>>>($"gallery/getDynamicInfo{param}");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"get albuminfo exception:{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 画册-->获取动态相册获取第一次之后请求信息
        /// </summary>
        /// <param name="albumInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<ReturnShareDtAlbumInfo>>> GetDtAlbumInfo(GetAlbumInfo albumInfo)
        {
            HDCResponseMessageEntity<List<ReturnShareDtAlbumInfo>> model = null;
            try
            {
                // Identical to the query in GetFistDtAlbumInfo with lastRowId appended, so the
                // same endpoint is called with a row position taken from earlier results.
                string param = $"?clientType={ClientSetting.ClientType}&albumId={albumInfo.AlbumId}&albumType={albumInfo.AlbumType}&albumDynamicNum={albumInfo.AlbumDynamicNum}&albumPicNum={albumInfo.AlbumPicNum}&dataType={albumInfo.DataType}&lastRowId={albumInfo.LastRowId}";
                model = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<List<ReturnShareDtAlbumInfo>>>($"gallery/getDynamicInfo{param}");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"get albuminfo exception :{ ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 删除相册
        /// </summary>
        /// <param name="albumInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<string>> PostDeleteAlbum(GetAlbumInfo albumInfo)
        {
            HDCResponseMessageEntity<string> model = null;
            try
            {
               // The body is built field by field rather than by serializing albumInfo. Only the
               // id, name and type go out, plus clientType and oldAppVer.
               model = await HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<string>>("gallery/delAlbum", JsonConvert.SerializeObject(new
               {
                   clientType = ClientSetting.ClientType,
                   albumId = albumInfo.AlbumId,
                   albumName = albumInfo.AlbumName,
                   albumType = albumInfo.AlbumType,
                   oldAppVer = SystemHelper.GetPCVersion()
               }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"post delete album exception:{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 回收站信息
        /// </summary>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<GetRecentlyDeleteInfo>>> PostRecentleyDelete(long offset,int num)
        {
            HDCResponseMessageEntity<List<GetRecentlyDeleteInfo>> model = null;
            try
            {
                // Recycle-bin paging sends only offset and num; unlike the other gallery posts, no
                // clientType or oldAppVer is included.
                model = await  HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<List<GetRecentlyDeleteInfo>>>("gallery/queryBin", JsonConvert.SerializeObject(new
                {
                    offset = offset,
                    num = num
                }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"post delete album exception :{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 清空回收站
        /// </summary>
        /// <param name="clearBinInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<ReturnFild>>> PostCleanBin(ClearBinInfo clearBinInfo)
        {
            HDCResponseMessageEntity<List<ReturnFild>> model = null;
            try
            {
                // Sends the Empty flag and the Membs list together, exactly as they are set on
                // clearBinInfo, along with UserId.
                model = await HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<List<ReturnFild>>>("gallery/cleanBin", JsonConvert.SerializeObject(new
                {
                    clientType = ClientSetting.ClientType,
                    oldAppVer = SystemHelper.GetPCVersion(),
                    userId = clearBinInfo.UserId,
                    empty = clearBinInfo.Empty,
                    membs = clearBinInfo.Membs
                }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"post clean bin exception:{  ex.Message}");
            }
            return model;
        }

        /// <summary>
        ///  恢复照片
        /// </summary>
        /// <param name="recoverInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<ReturnFild>>> PostRecoverFile(ClearBinInfo recoverInfo)
        {
            HDCResponseMessageEntity<List<ReturnFild>> model = null;
            try
            {
                // Takes the same ClearBinInfo type as PostCleanBin but leaves out Empty, so only
                // UserId and Membs reach gallery/recoverFile.
                model = await HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<List<ReturnFild>>>("gallery/recoverFile", JsonConvert.SerializeObject(new
                {
                    clientType = ClientSetting.ClientType,
                    oldAppVer = SystemHelper.GetPCVersion(),
                    userId = recoverInfo.UserId,
                    membs = recoverInfo.Membs
                }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"post recover file exception >> 1：{ ex.Message}");
            }
            return model;
        }

        /// <summary>
        ///  修改/置顶相册
        /// </summary>
        /// <param name="albumInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<ReturnFild>>> PostAlbumCfg(GetAlbumInfo albumInfo)
        {
            HDCResponseMessageEntity<List<ReturnFild>> model = null;
            try
            {
                // Posts the full set of album fields to gallery/albumCfg, including name, share
                // flag and modify time. PostSetAlbumCoverMap posts a smaller body to the same
                // endpoint, and GetAlbumCfg reads that endpoint with a GET.
                model = await HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<List<ReturnFild>>>("gallery/albumCfg", JsonConvert.SerializeObject(new
                {
                    clientType = ClientSetting.ClientType,
                    oldAppVer = SystemHelper.GetPCVersion(),
                    albumType = albumInfo.AlbumType,
                    albumId = albumInfo.AlbumId,
                    coverId = albumInfo.CoverId,
                    albumName = albumInfo.AlbumName,
                    albumAttr = albumInfo.AlbumAttr,
                    toShareAlbum = albumInfo.ToShareAlbum,
                    modifyTime = albumInfo.ModifyTime
                }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"post recover file exception >> 2：{ex.Message}");
            }
            return model;
        }

        /// <summary>
        ///  添加自定义相册
        /// </summary>
        /// <param name="albumInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<string>> PostAddAlbum(GetAlbumInfo albumInfo)
        {
            HDCResponseMessageEntity<string> model = null;
            try
            {
                // No album id is sent when adding; the body carries only type, name and attribute,
                // with the usual clientType and oldAppVer.
                model = await HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<string>>("gallery/addAlbum", JsonConvert.SerializeObject(new
                {
                    clientType = ClientSetting.ClientType,
                    oldAppVer= SystemHelper.GetPCVersion(),
                    albumType = albumInfo.AlbumType,
                    albumName= albumInfo.AlbumName,
                    albumAttr = albumInfo.AlbumAttr
                }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"post recover file exception >> 3：{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 修改图片释意
        /// </summary>
        /// <param name="id"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<string>> PostmodifyFileAttr(long id, string comment)
        {
            HDCResponseMessageEntity<string> model = null;
            try
            {
                // Sends the file id and the new comment text with clientType and oldAppVer;
                // failures are logged and give null.
                model = await HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<string>>("gallery/modifyFileAttr", JsonConvert.SerializeObject(new
                {
                    clientType = ClientSetting.ClientType,
                    oldAppVer = SystemHelper.GetPCVersion(),
                    id= id,
                    comment= comment
                }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"post recover file exception >> 4：{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 查询单个相册信息
        /// </summary>
        /// <param name="albumType"></param>
        /// <param name="albumId"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<GetAlbumInfo>> GetAlbumCfg(int albumType, long albumId)
        {
            HDCResponseMessageEntity<GetAlbumInfo> model = null;
            try
            {
                string param = $"?clientType={ClientSetting.ClientType}&albumType={albumType}&albumId={albumId}";
                // Uses the same path as PostAlbumCfg but reads it through a GET, and the reply
                // holds one GetAlbumInfo rather than a list.
                model = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<GetAlbumInfo>>($"gallery/albumCfg{param}");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"get albumcfg exception:{ex.Message}");
            }
            return model;
        }

        /// <summary>
        ///  查询共享相册图片信息
        /// </summary>
        /// <param name="dtBatchPicsInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<ReturnShareDtAlbumInfo>> GetBatchPicsInfo(DtBatchPicsInfo dtBatchPicsInfo)
        {
            HDCResponseMessageEntity <ReturnShareDtAlbumInfo>model = null;
            try
            {
                // The reply is a single ReturnShareDtAlbumInfo, not a list. addTime, ownerId and
                // picWantedNum are sent alongside lastRowId and dataType, all taken directly from
                // dtBatchPicsInfo.
                string param = $"?clientType={ClientSetting.ClientType}&albumId={dtBatchPicsInfo.AlbumId}&albumType={dtBatchPicsInfo.AlbumType}&addTime={dtBatchPicsInfo.AddTime}&ownerId={dtBatchPicsInfo.OwnerId}&picWantedNum={dtBatchPicsInfo.PicWantedNum}&lastRowId={dtBatchPicsInfo.LastRowId}&dataType={dtBatchPicsInfo.DataType}";
                model = await HttpHelper.HttpGetRequestAsync<HDCResponseMessageEntity<ReturnShareDtAlbumInfo>>($"gallery/getBatchPicsInfo{param}");
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"get albuminfo exception:{ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 删除相册自己
        /// </summary>
        /// <param name="albumRequest"></param>
        /// <returns></returns>
        public async Task<AlbumMemb> PostDelAlbumMemb(HDCAddAlbumRequest albumRequest)
        {
            albumRequest.ClientType = ClientSetting.ClientType;

            // Nothing is caught here. AddAlbumMemb posts the same request type but returns null on
            // failure, while this method throws to the caller; ClientType on the caller's object
            // is still overwritten first.
            return await HttpHelper.HttpPostRequestAsync<AlbumMemb>("gallery/delAlbumMemb", albumRequest.ToJson());
        }

        /// <summary>
        /// 设置相册封面
        /// </summary>
        /// <param name="albumInfo"></param>
        /// <returns></returns>
        public async Task<HDCResponseMessageEntity<List<ReturnFild>>> PostSetAlbumCoverMap(GetAlbumInfo albumInfo)
        {
            HDCResponseMessageEntity<List<ReturnFild>> model = null;
            
            try
            {
                // Sends only type, id, coverId and attribute, so the name, share and modify-time
                // fields that PostAlbumCfg includes are left out of this call.
                model = await HttpHelper.HttpPostRequestAsync<HDCResponseMessageEntity<List<ReturnFild>>>("gallery/albumCfg", JsonConvert.SerializeObject(new
                {
                    clientType = ClientSetting.ClientType,
                    oldAppVer = SystemHelper.GetPCVersion(),
                    albumType = albumInfo.AlbumType,
                    albumId = albumInfo.AlbumId,
                    coverId = albumInfo.CoverId,
                    albumAttr= albumInfo.AlbumAttr                    
                }));
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo($"pos trecover file exception：{ ex.Message}");
            }
            return model;
        }

        /// <summary>
        /// 涂鸦墙-分享相册到个人
        /// </summary>
        /// <param name="albumRequest"></param>
        /// <returns></returns>
        public async Task<AlbumMemb> PostShareToPerson(HDCShareToPerson albumRequest)
        {
            albumRequest.ClientType = ClientSetting.ClientType;            
            // Overwrites ClientType on the caller's request and then posts it. Exceptions are not
            // caught, so a failed share throws to the caller.
            return await HttpHelper.HttpPostRequestAsync<AlbumMemb>("gallery/shareToPerson", albumRequest.ToJson());
        }
    }

}
