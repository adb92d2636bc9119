/*
 * The device's gallery (albums, photos and their change log, kept in gallery.json) and the two
 * cloud services of the stand-in: privacy agreement signatures (privacy.json) and update offers
 * (versions.json). See DeviceServer.cs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace DeviceStandIn
{
    public partial class DeviceServer
    {
        private const int AlbumNameExists = 30111;

        /// <summary>
        /// 增量照片每页的变更数
        /// </summary>
        private const int IncPageSize = 100;

        #region gallery

        private JsonObject Gallery()
        {
            return ReadJson("gallery.json") as JsonObject ?? new JsonObject();
        }

        private static JsonArray Items(JsonObject gallery, string name)
        {
            if (!(gallery[name] is JsonArray))
            {
                gallery[name] = new JsonArray();
            }

            return (JsonArray)gallery[name];
        }

        /// <summary>
        /// 共享相册：albumType 2(共享) 与 6(共享宝宝相册)
        /// </summary>
        private static bool IsShared(JsonNode album)
        {
            int type = (int)album["albumType"];
            return type == 2 || type == 6;
        }

        /// <summary>
        /// 相册列表：albumType 2 查共享相册，其他值查我的相册；albumId 非 0 时只查该相册
        /// </summary>
        private object AlbumList(string albumType, long albumId)
        {
            bool shared = albumType == "2";
            List<JsonNode> albums = Items(Gallery(), "albums")
                .Where(album => IsShared(album) == shared && (albumId == 0 || (long)album["albumId"] == albumId))
                .Select(album => album.DeepClone()).ToList();
            return new { code = 0, albumlist = albums };
        }

        /// <summary>
        /// 修改相册：名称(同名已存在为 30111)、封面、属性
        /// </summary>
        private object AlbumCfg(JsonNode json)
        {
            JsonObject gallery = Gallery();
            JsonArray albums = Items(gallery, "albums");
            long albumId = (long)json["albumId"];
            JsonNode album = albums.FirstOrDefault(item => (long)item["albumId"] == albumId);
            if (album == null)
            {
                return new { code = NotFound, des = "no such album" };
            }

            string name = (string)json["albumName"];
            if (name != null && albums.Any(item => item != album && (string)item["albumName"] == name))
            {
                return new { code = AlbumNameExists, des = "album name exists" };
            }

            if (name != null)
            {
                album["albumName"] = name;
            }

            if ((long)json["coverId"] != 0)
            {
                album["coverId"] = (long)json["coverId"];
            }

            if (json["albumAttr"] != null)
            {
                album["albumAttr"] = json["albumAttr"].DeepClone();
            }

            WriteJson("gallery.json", gallery);
            return new { code = 0 };
        }

        private object DeleteAlbum(long albumId)
        {
            JsonObject gallery = Gallery();
            JsonArray albums = Items(gallery, "albums");
            JsonNode album = albums.FirstOrDefault(item => (long)item["albumId"] == albumId);
            if (album == null)
            {
                return new { code = NotFound, des = "no such album" };
            }

            albums.Remove(album);
            WriteJson("gallery.json", gallery);
            return new { code = 0 };
        }

        /// <summary>
        /// preRowId 之后的变更，按 rowId 分页；finish 1 表示还有
        /// </summary>
        private object IncPhotos(long preRowId)
        {
            List<JsonNode> changes = Items(Gallery(), "changes").Where(change => (long)change["rowId"] > preRowId)
                .OrderBy(change => (long)change["rowId"]).ToList();
            List<JsonNode> page = changes.Take(IncPageSize).Select(change => change.DeepClone()).ToList();
            return new { code = 0, data = page, finish = changes.Count > page.Count ? 1 : 0, num = page.Count };
        }

        private object SelectedPhotos(List<long> fileIds)
        {
            List<JsonNode> photos = Items(Gallery(), "photos").Where(photo => fileIds.Contains((long)photo["fileId"]))
                .Select(photo => photo.DeepClone()).ToList();
            return new { code = 0, data = photos };
        }

        #endregion

        #region cloud

        /// <summary>
        /// 隐私协议：查询(未签署最新版本时 needSign)、签署、撤回
        /// </summary>
        private object Privacy(string action, JsonNode json)
        {
            JsonObject state = ReadJson("privacy.json") as JsonObject ?? new JsonObject();
            long latest = (long?)state["latestVersion"] ?? 1;
            if (!(state["signed"] is JsonObject))
            {
                state["signed"] = new JsonObject();
            }

            JsonObject signed = (JsonObject)state["signed"];
            switch (action)
            {
                case "as.user.query":
                    var signInfo = json["agrInfo"].AsArray().Select(agreement =>
                    {
                        long? version = (long?)signed[agreement["agrType"].ToString()];
                        return new
                        {
                            agrType = (int)agreement["agrType"],
                            country = (string)agreement["country"],
                            version = version ?? 0,
                            latestVersion = latest,
                            newestVersion = latest,
                            isAgree = version != null,
                            needSign = version != latest,
                        };
                    }).ToList();
                    return new { errorCode = 0, errorMessage = "success", signInfo };
                case "as.user.sign":
                    foreach (JsonNode signature in json["signInfo"].AsArray())
                    {
                        signed.Remove(signature["agrType"].ToString());
                        if ((bool)signature["isAgree"])
                        {
                            signed[signature["agrType"].ToString()] = latest;
                        }
                    }

                    break;
                case "as.user.revokeAll":
                    foreach (JsonNode revoke in json["revokeInfo"].AsArray())
                    {
                        signed.Remove(revoke["agrType"].ToString());
                    }

                    break;
                default:
                    return new { errorCode = BadRequest, errorMessage = "unknown action" };
            }

            WriteJson("privacy.json", state);
            return new { errorCode = 0, errorMessage = "success" };
        }

        /// <summary>
        /// 升级信息：versions.json 中的版本高于传入版本(或传入版本无法解析，如设置表默认的 0)时 code 0，否则 1(已是最新)
        /// </summary>
        private object UpdateInfo(string method, string version)
        {
            JsonNode offer = ReadJson("versions.json")?[method];
            Version current;
            Version offered;
            if (offer != null && Version.TryParse((string)offer["updateVersion"], out offered) && (!Version.TryParse(version, out current) || offered > current))
            {
                return new { code = 0, des = "update available", data = offer.DeepClone() };
            }

            return new { code = 1, des = "latest version" };
        }

        #endregion
    }
}
