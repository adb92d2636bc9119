/*
 * Stand-in for the home storage device and the cloud services that the client reaches over HTTP
 * (the device's web interface, the privacy agreement service, the update service), which can't be
 * had here. Written from the client's calls in Recreation.ServiceClientLibrary and MemoSpace. One listener on
 * 127.0.0.1 serves them all from a real folder:
 *   personal/, public/   the personal and public spaces (device paths /file/...); members/ other
 *                        members' spaces, counted in the usage only
 *   recycle/, recycle.json   removed entries by rid, and the recycle list
 *   session.json         the control and data session/token pairs accepted (made on first start)
 *   clients.json         the PCs that connected; disks.json [{slot, formatState}] (none: one
 *                        ready disk); device.json the device_info body (none: this machine's)
 *   gallery.json         {albums, photos, changes:[{rowId, fileId, operation, deviceId}]}
 *   html/                the device's pages (copyright.html)
 *   privacy.json         {latestVersion, signed:{agrType: version}}
 *   versions.json        {GetAppUpdateVersion|GetHDCUpdateVersion: {updateVersion, updateSize,
 *                        updateDetails, updatePath}}
 *   update/              the update packages (GET /update/<name>)
 * Device paths need the session cookie (ID=) and token of either pair, else 401; the cloud paths
 * (agreements, update versions and packages) need none. Requests must
 * name 127.0.0.1 or localhost (any port) as their Host, so a tunnel may forward them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    /// <summary>
    /// 设备与云服务替身
    /// </summary>
    public partial class DeviceServer : IDisposable
    {
        private const int NotFound = 1;

        private const int Exists = 2;

        private const int BadRequest = 3;

        private const string DocumentPath = "/file/My_Document/";

        private const string AudioPath = "/file/My_Audio/";

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
        };

        private readonly string folder;

        private readonly HttpListener listener = new HttpListener();

        private readonly object sync = new object();

        /// <summary>
        /// 还原进度：progressId -> [成功数, 失败数]
        /// </summary>
        private readonly Dictionary<string, int[]> progress = new Dictionary<string, int[]>();

        public DeviceServer(string folder, int port)
        {
            this.folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Path.Combine(this.folder, "personal"));
            Directory.CreateDirectory(Path.Combine(this.folder, "public"));
            JsonNode session = ReadJson("session.json") ?? new JsonObject
            {
                ["session"] = NewId(),
                ["token"] = NewId(),
                ["dataSession"] = NewId(),
                ["dataToken"] = NewId(),
            };
            WriteJson("session.json", session);
            Session = (string)session["session"];
            Token = (string)session["token"];
            DataSession = (string)session["dataSession"];
            DataToken = (string)session["dataToken"];
            Url = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(Url);
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
        }

        public string Url { get; }

        public string Session { get; }

        public string Token { get; }

        public string DataSession { get; }

        public string DataToken { get; }

        public DeviceServer Start()
        {
            listener.Start();
            Task.Run(Listen);
            return this;
        }

        public void Dispose()
        {
            listener.Close();
        }

        #region http

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                // 合并重复的斜杠：客户端有的在以 / 结尾的地址后再加 /access/heartBeat
                string path = Regex.Replace(Uri.UnescapeDataString(context.Request.Url.AbsolutePath), "/+", "/");
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                object reply;
                lock (sync)
                {
                    reply = Route(path, context.Request, body.Length > 0 ? JsonNode.Parse(body) : null, response);
                }

                if (reply != null)
                {
                    byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(reply, Options);
                    response.ContentType = "application/json;charset=UTF-8";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// 分发请求；返回 null 时应答已由处理方写出
        /// </summary>
        private object Route(string path, HttpListenerRequest request, JsonNode json, HttpListenerResponse response)
        {
            NameValueCollection query = request.QueryString;
            switch (path)
            {
                case "/agreementservice/user":
                    return Privacy(query["action"], json);
                case "/update/GetAppUpdateVersion":
                case "/update/GetHDCUpdateVersion":
                    return UpdateInfo(path.Substring("/update/".Length), query["version"]);
            }

            if (path.StartsWith("/update/"))
            {
                return SendFile(request, response, Path.Combine(folder, path.TrimStart('/')));
            }

            if (!Authorized(request))
            {
                response.StatusCode = (int)HttpStatusCode.Unauthorized;
                return null;
            }

            string space = query["category"] == "public" ? "public" : "personal";
            switch (path)
            {
                case "/access/heartBeat":
                    return new { code = 0 };
                case "/filesvc/connecthdc":
                    return Connect(json);
                case "/filesvc/files":
                    return List(space, WebUtility.UrlDecode(request.Headers["Dest-File"] ?? "/file/"), query);
                case "/filesvc/mkdir":
                    return MakeDirectory(Local(space, (string)json["Path"]));
                case "/filesvc/rename":
                    return Rename(Local(space, (string)json["Path"]), Local(space, (string)json["DstPath"]));
                case "/filesvc/remove":
                    return Remove(space, json["Paths"].AsArray().Select(item => (string)item));
                case "/filesvc/detail":
                    return Detail(Local(space, (string)json["Path"]));
                case "/filesvc/backupDir":
                    return new { code = 0, data = new { documentPath = DocumentPath, audioPath = AudioPath, path = "/file/" } };
                case "/filesvc/recycleFiles":
                    return RecycleFiles(space, query);
                case "/filesvc/recycleDelFiles":
                    return RecycleAction(space, (string)json["ActionType"], json["Files"]?.AsArray().Select(item => (long)item).ToList() ?? new List<long>());
                case "/filesvc/recoverProgress":
                    return RecoverProgress(query["progressId"]);
                case "/account/userDataStatisInfo":
                    return Usage();
                case "/devmanage/diskFormatProcess":
                    return FormatProcess(json);
                case "/cfg/system/device_info":
                    return new { body = ReadJson("device.json") ?? ThisMachine() };
                case "/gallery/getAlbumList":
                    return AlbumList(query["albumType"], ToLong(query["albumId"]));
                case "/gallery/albumCfg":
                    return AlbumCfg(json);
                case "/gallery/delAlbum":
                    return DeleteAlbum((long)json["albumId"]);
                case "/gallery/getIncPhotosInfoTable":
                    return IncPhotos(ToLong(query["preRowId"]));
                case "/gallery/getSelectedPhotosInfo":
                    return SelectedPhotos(json["fileIds"].AsArray().Select(item => (long)item["fileId"]).ToList());
            }

            if (path.StartsWith("/download/"))
            {
                return SendFile(request, response, Local(query["category"] == "public" ? "public" : "personal", path.Substring("/download".Length)));
            }

            if (path.StartsWith("/html/"))
            {
                return SendFile(request, response, Path.Combine(folder, path.TrimStart('/')));
            }

            response.StatusCode = (int)HttpStatusCode.NotFound;
            return null;
        }

        /// <summary>
        /// Cookie 中的 ID 与 Token 须是控制或数据通道的一对
        /// </summary>
        private bool Authorized(HttpListenerRequest request)
        {
            string id = (request.Headers["Cookie"] ?? string.Empty).Split(';').Select(part => part.Trim())
                .Where(part => part.StartsWith("ID=")).Select(part => part.Substring(3)).FirstOrDefault();
            string token = request.Headers["Token"];
            return id != null && ((id == Session && token == Token) || (id == DataSession && token == DataToken));
        }

        /// <summary>
        /// 下载：支持 Range: bytes=N-
        /// </summary>
        private static object SendFile(HttpListenerRequest request, HttpListenerResponse response, string file)
        {
            if (!File.Exists(file))
            {
                response.StatusCode = (int)HttpStatusCode.NotFound;
                return null;
            }

            using (FileStream stream = File.OpenRead(file))
            {
                string range = request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    stream.Position = long.Parse(range.Substring(6).Split('-')[0]);
                    response.StatusCode = (int)HttpStatusCode.PartialContent;
                    response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", stream.Position, stream.Length - 1, stream.Length));
                }

                response.ContentType = file.EndsWith(".html") ? "text/html;charset=UTF-8" : "application/octet-stream";
                response.ContentLength64 = stream.Length - stream.Position;
                stream.CopyTo(response.OutputStream);
            }

            return null;
        }

        #endregion

        #region files

        /// <summary>
        /// 设备路径 /file/a/b 对应空间目录下的 a/b
        /// </summary>
        private string Local(string space, string devicePath)
        {
            string relative = devicePath.StartsWith("/file") ? devicePath.Substring("/file".Length) : devicePath;
            return Path.Combine(folder, space, relative.Trim('/'));
        }

        private object Connect(JsonNode json)
        {
            JsonArray clients = ReadJson("clients.json") as JsonArray ?? new JsonArray();
            JsonNode client = clients.FirstOrDefault(item => (string)item["mac"] == (string)json["Mac"]);
            if (client == null)
            {
                client = new JsonObject { ["mac"] = (string)json["Mac"], ["sessionid"] = NewId() };
                clients.Add(client);
            }

            client["hostName"] = (string)json["HostName"];
            client["ip"] = (string)json["Ip"];
            client["diskNo"] = (string)json["DiskNo"];
            client["appVersion"] = (string)json["AppVersion"];
            WriteJson("clients.json", clients);
            return new { code = 0, sessionid = (string)client["sessionid"] };
        }

        private object List(string space, string devicePath, NameValueCollection query)
        {
            DirectoryInfo directory = new DirectoryInfo(Local(space, devicePath));
            if (!directory.Exists)
            {
                return new { code = NotFound, desc = "no such folder" };
            }

            List<FileSystemInfo> entries = directory.GetDirectories().OrderBy(item => item.Name, StringComparer.Ordinal).Cast<FileSystemInfo>()
                .Concat(directory.GetFiles().OrderBy(item => item.Name, StringComparer.Ordinal)).ToList();
            long offset = ToLong(query["offset"]);
            long limit = query["limit"] == null ? entries.Count : ToLong(query["limit"]);
            string parent = devicePath.TrimEnd('/') + "/";
            var files = entries.Skip((int)offset).Take((int)limit).Select(item => new
            {
                id = parent + item.Name,
                name = item.Name,
                type = TypeOf(space, parent + item.Name + "/", item),
                count = item is DirectoryInfo sub ? sub.GetFileSystemInfos().Length : 0,
            }).ToList();
            return new { code = 0, data = new { hasMore = offset + limit < entries.Count, parentPath = devicePath, offset, files } };
        }

        /// <summary>
        /// CategoryType：文件夹 1，音频备份 3，文档备份 4，文件 5
        /// </summary>
        private static int TypeOf(string space, string folderPath, FileSystemInfo item)
        {
            if (!(item is DirectoryInfo))
            {
                return 5;
            }

            if (space == "personal" && folderPath == AudioPath)
            {
                return 3;
            }

            return space == "personal" && folderPath == DocumentPath ? 4 : 1;
        }

        private static object MakeDirectory(string local)
        {
            if (Directory.Exists(local) || File.Exists(local))
            {
                return new { code = Exists };
            }

            Directory.CreateDirectory(local);
            return new { code = 0 };
        }

        private static object Rename(string local, string target)
        {
            if (!Directory.Exists(local) && !File.Exists(local))
            {
                return new { code = NotFound };
            }

            if (Directory.Exists(target) || File.Exists(target))
            {
                return new { code = Exists };
            }

            Move(local, target);
            return new { code = 0 };
        }

        private static object Detail(string local)
        {
            if (File.Exists(local))
            {
                FileInfo file = new FileInfo(local);
                return new { code = 0, data = new { name = file.Name, size = file.Length, mtime = new DateTimeOffset(file.LastWriteTimeUtc).ToUnixTimeMilliseconds(), dirCount = 0, fileCount = 0 } };
            }

            DirectoryInfo directory = new DirectoryInfo(local);
            if (!directory.Exists)
            {
                return new { code = NotFound };
            }

            return new
            {
                code = 0,
                data = new
                {
                    name = directory.Name,
                    size = Size(local),
                    mtime = new DateTimeOffset(directory.LastWriteTimeUtc).ToUnixTimeMilliseconds(),
                    dirCount = directory.GetDirectories("*", SearchOption.AllDirectories).Length,
                    fileCount = directory.GetFiles("*", SearchOption.AllDirectories).Length,
                },
            };
        }

        #endregion

        #region recycle bin

        /// <summary>
        /// 回收站中的一项，内容存于 recycle/&lt;rid&gt;
        /// </summary>
        public class RecycleEntry
        {
            public long Rid { get; set; }

            public string Space { get; set; }

            public string Path { get; set; }

            public string Name { get; set; }

            public int Type { get; set; }

            public long Size { get; set; }

            public int Count { get; set; }

            public long Dtime { get; set; }
        }

        private List<RecycleEntry> Recycled()
        {
            JsonNode list = ReadJson("recycle.json");
            return list == null ? new List<RecycleEntry>() : list.Deserialize<List<RecycleEntry>>(Options);
        }

        private string Stored(long rid)
        {
            return Path.Combine(folder, "recycle", rid.ToString());
        }

        /// <summary>
        /// 删除：移入回收站
        /// </summary>
        private object Remove(string space, IEnumerable<string> paths)
        {
            List<RecycleEntry> bin = Recycled();
            int code = 0;
            Directory.CreateDirectory(Path.Combine(folder, "recycle"));
            foreach (string path in paths)
            {
                string local = Local(space, path);
                bool isFolder = Directory.Exists(local);
                if (!isFolder && !File.Exists(local))
                {
                    code = NotFound;
                    continue;
                }

                RecycleEntry entry = new RecycleEntry
                {
                    Rid = bin.Count == 0 ? 1 : bin.Max(item => item.Rid) + 1,
                    Space = space,
                    Path = path.TrimEnd('/'),
                    Name = System.IO.Path.GetFileName(local),
                    Type = isFolder ? 1 : 5,
                    Size = Size(local),
                    Count = isFolder ? Directory.GetFileSystemEntries(local).Length : 0,
                    Dtime = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                };
                Move(local, Stored(entry.Rid));
                bin.Add(entry);
            }

            WriteJson("recycle.json", bin);
            return new { code };
        }

        private object RecycleFiles(string space, NameValueCollection query)
        {
            List<RecycleEntry> entries = Recycled().Where(item => item.Space == space).OrderByDescending(item => item.Dtime).ThenByDescending(item => item.Rid).ToList();
            long offset = ToLong(query["offset"]);
            long limit = query["limit"] == null ? entries.Count : ToLong(query["limit"]);
            var files = entries.Skip((int)offset).Take((int)limit)
                .Select(item => new { count = item.Count, dtime = item.Dtime, name = item.Name, path = item.Path, rid = item.Rid, size = item.Size, type = item.Type }).ToList();
            return new { code = 0, data = new { count = entries.Count, files } };
        }

        /// <summary>
        /// 清空、删除或还原；还原返回 progressId，由 recoverProgress 查询结果
        /// </summary>
        private object RecycleAction(string space, string action, List<long> rids)
        {
            List<RecycleEntry> bin = Recycled();
            List<RecycleEntry> targets;
            switch (action)
            {
                case "clear_action":
                case "clearallrecyclebin":
                    targets = bin.Where(item => item.Space == space).ToList();
                    rids = targets.Select(item => item.Rid).ToList();
                    break;
                case "delete_action":
                case "delrecyclebinfile":
                case "restore":
                    targets = bin.Where(item => item.Space == space && rids.Contains(item.Rid)).ToList();
                    break;
                default:
                    return new { code = BadRequest, desc = "unknown action" };
            }

            int done = 0;
            foreach (RecycleEntry entry in targets)
            {
                if (action == "restore")
                {
                    string local = Local(space, entry.Path);
                    if (Directory.Exists(local) || File.Exists(local))
                    {
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(local));
                    Move(Stored(entry.Rid), local);
                }
                else if (Directory.Exists(Stored(entry.Rid)))
                {
                    Directory.Delete(Stored(entry.Rid), true);
                }
                else
                {
                    File.Delete(Stored(entry.Rid));
                }

                bin.Remove(entry);
                done++;
            }

            WriteJson("recycle.json", bin);
            if (action != "restore")
            {
                return new { code = done == rids.Count ? 0 : NotFound };
            }

            string progressId = NewId();
            progress[progressId] = new[] { done, rids.Count - done };
            return new { code = 0, data = new { progressId } };
        }

        private object RecoverProgress(string progressId)
        {
            if (progressId == null || !progress.ContainsKey(progressId))
            {
                return new { code = NotFound };
            }

            return new { code = 0, data = new { proSuccess = progress[progressId][0], proFailure = progress[progressId][1] } };
        }

        #endregion

        #region device

        /// <summary>
        /// 用量：空间内文件加上其回收站中的项；总容量为所在磁盘的大小
        /// </summary>
        private object Usage()
        {
            List<RecycleEntry> bin = Recycled();
            return new
            {
                code = 0,
                userUsage = Size(Path.Combine(folder, "personal")) + bin.Where(item => item.Space == "personal").Sum(item => item.Size),
                membersUsage = Size(Path.Combine(folder, "members")),
                publicUsage = Size(Path.Combine(folder, "public")) + bin.Where(item => item.Space == "public").Sum(item => item.Size),
                totalSize = new DriveInfo(folder).TotalSize,
            };
        }

        /// <summary>
        /// 磁盘格式化状态；type 含 -1 时返回全部槽位
        /// </summary>
        private object FormatProcess(JsonNode json)
        {
            JsonArray disks = ReadJson("disks.json") as JsonArray ?? new JsonArray(new JsonObject { ["slot"] = 0, ["formatState"] = 0 });
            List<int> slots = json?["type"]?.AsArray().Select(item => (int)item).ToList() ?? new List<int> { -1 };
            List<JsonNode> process = disks.Where(disk => slots.Contains(-1) || slots.Contains((int)disk["slot"])).Select(disk => disk.DeepClone()).ToList();
            return new { code = 0, data = new { formatProcess = process } };
        }

        private static JsonObject ThisMachine()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(item => item.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return new JsonObject
            {
                ["SerialNumber"] = string.Empty,
                ["MacAddress"] = nic == null ? string.Empty : nic.GetPhysicalAddress().ToString(),
                ["FriendlyName"] = Environment.MachineName,
                ["DeviceName"] = Environment.MachineName,
                ["CpuCores"] = Environment.ProcessorCount.ToString(),
            };
        }

        #endregion

        #region helpers

        private JsonNode ReadJson(string name)
        {
            string file = Path.Combine(folder, name);
            return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
        }

        private void WriteJson(string name, object value)
        {
            File.WriteAllText(Path.Combine(folder, name), JsonSerializer.Serialize(value, Options));
        }

        private static void Move(string from, string to)
        {
            if (Directory.Exists(from))
            {
                Directory.Move(from, to);
            }
            else
            {
                File.Move(from, to);
            }
        }

        private static long Size(string local)
        {
            if (File.Exists(local))
            {
                return new FileInfo(local).Length;
            }

            return Directory.Exists(local) ? new DirectoryInfo(local).GetFiles("*", SearchOption.AllDirectories).Sum(file => file.Length) : 0;
        }

        private static long ToLong(string value)
        {
            long result;
            return long.TryParse(value, out result) ? result : 0;
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        #endregion
    }
}
