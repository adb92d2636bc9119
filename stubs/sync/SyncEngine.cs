/*
 * Stand-in for the sync engine (MemoSpaceSync.exe), the separate program that keeps the sync folder
 * in step with the device. Plain: it keeps its state in memory and transfers nothing. It serves the
 * pipe MemoSpaceSyncPipe framed as IPCHelper.IPCClientSend frames it (uint32 msgType, uint32
 * command, int32 length, UTF-8 text; the reply: int32 length, UTF-8 text). Its tasks are the files
 * in the sync folder: uploads waiting in priority order, the first one syncing unless paused or
 * offline; a file it cannot read is a failed task, with the error. Messages (data -> reply; ""
 * where the callers read nothing):
 *   msgType 1, the app's commands:
 *     0 files changed: rescan the folder
 *     3 {"paths":[{"path"}]} -> {"Success":0,"Info":[{"Path","Visible"}]} (folders are visible
 *       until set otherwise)
 *     4 {"paths":[{"path","visible"}]} sets the folders' visibility
 *     5 / 6 "-1": start / pause syncing
 *     8 task id, "-1" all: retry the failed task (it stays failed while still unreadable)
 *     11 task id: sync that task first
 *     12 "1" / "0": smart disk space saving on / off -> {"code":"0"} (nothing to free here)
 *     13 network offline;  14 network online, with the configuration -> {"Code":"0"}
 *     15 configuration changed -> {"Code":"0"}
 *     16 task type -> {"count":n}
 *     18 {"taskType","sortType" (0 newest first, 1 sync order),"beginIndex","count"}
 *        -> {"Info":[{Id, Path, Name, Size, Transferredsize, Rate, Status (1 syncing, 0 waiting),
 *        CreatedTime, CompletedTime, Optype, Err, Priority, type (20 file)}],"Status":0}
 *     19 task type -> {"TotalSize","TotalTransSize","IncrementDownSize","IncrementUpSize"}
 *   msgType 2, set configuration (SyncNetInfo; the folder is SyncDiskConfig.UserDataDir in hex)
 *     -> {"Code":"0"}
 *   msgType 3, client exit: the engine stops.
 * Task types: 0 all, 1 unfinished, 2 failed, 3 downloads (none: it fetches nothing).
 * It pushes to the app's pipe MemoSpaceSyncTran, as a client with the same framing (msgType 1,
 * command as CommandStaus, text; the reply is read and dropped), one push after another:
 *   1 InitSuccess, "": once it runs and after each configuration it takes;
 *   6 full sync status {"MetaSyncStatus":"Done"} once it has gone through its folder, "Failed"
 *     when the folder is missing (after the start with a folder and after each configuration);
 *   2 PauseOrCloseSyncTask, "": on the client exit, before it stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace SyncStandIn
{
    /// <summary>
    /// 同步程序替身
    /// </summary>
    public class SyncEngine : IDisposable
    {
        public const string PipeName = "MemoSpaceSyncPipe";

        private const string AppPipeName = "MemoSpaceSyncTran";

        private const uint InitSuccess = 1;

        private const uint PauseOrCloseSyncTask = 2;

        private const uint GetFullSynchronizationStatusCommand = 6;

        private const int PushTimeout = 3000;

        private const int Unfinished = 1;

        private const int Failed = 2;

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        private readonly object objLock = new object();

        private readonly object pushLock = new object();

        private readonly Dictionary<string, SyncTask> tasks = new Dictionary<string, SyncTask>();

        private readonly Dictionary<string, int> visibility = new Dictionary<string, int>();

        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        private string folder;

        private long lastId;

        private bool paused;

        private bool online = true;

        private Task serveTask;

        private Task pushTask = Task.CompletedTask;

        public SyncEngine(string folder)
        {
            this.folder = folder;
        }

        public SyncEngine Start()
        {
            bool scanned;
            lock (objLock)
            {
                scanned = this.Scan();
            }

            this.serveTask = Task.Run(this.Serve);
            this.Push(InitSuccess, string.Empty);
            if (this.folder != null)
            {
                this.PushFullStatus(scanned);
            }

            return this;
        }

        public void WaitForExit()
        {
            this.serveTask.Wait();
        }

        public void Dispose()
        {
            this.stop.Cancel();
            this.serveTask?.Wait();
            this.pushTask.Wait();
        }

        private async Task Serve()
        {
            while (!this.stop.IsCancellationRequested)
            {
                NamedPipeServerStream pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await pipe.WaitForConnectionAsync(this.stop.Token);
                }
                catch (OperationCanceledException)
                {
                    pipe.Dispose();
                    break;
                }

                _ = Task.Run(() => this.Answer(pipe));
            }
        }

        private void Answer(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                try
                {
                    BinaryReader reader = new BinaryReader(pipe);
                    uint msgType = reader.ReadUInt32();
                    uint command = reader.ReadUInt32();
                    string data = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                    string reply;
                    lock (objLock)
                    {
                        reply = this.Handle(msgType, command, data);
                    }

                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    BinaryWriter writer = new BinaryWriter(pipe);
                    writer.Write(body.Length);
                    writer.Write(body);
                    writer.Flush();
                    if (msgType == 3)
                    {
                        this.Push(PauseOrCloseSyncTask, string.Empty).ContinueWith(done => this.stop.Cancel());
                    }
                }
                catch (IOException ex)
                {
                    Console.Error.WriteLine("sync pipe: " + ex.Message);
                }
            }
        }

        private string Handle(uint msgType, uint command, string data)
        {
            if (msgType == 2)
            {
                return this.Configure(data);
            }

            if (msgType != 1)
            {
                return string.Empty;
            }

            switch (command)
            {
                case 0:
                    this.Scan();
                    break;
                case 3:
                    JsonArray info = new JsonArray();
                    foreach (JsonNode item in JsonNode.Parse(data)["paths"].AsArray())
                    {
                        string path = (string)item["path"];
                        info.Add(new JsonObject { ["Path"] = path, ["Visible"] = this.visibility.TryGetValue(path, out int visible) ? visible : 1 });
                    }

                    return new JsonObject { ["Success"] = 0, ["Info"] = info }.ToJsonString();
                case 4:
                    foreach (JsonNode item in JsonNode.Parse(data)["paths"].AsArray())
                    {
                        this.visibility[(string)item["path"]] = (int)item["visible"];
                    }

                    break;
                case 5:
                case 6:
                    this.paused = command == 6;
                    break;
                case 8:
                    foreach (var entry in this.tasks.Where(entry => entry.Value.Err.Length > 0 && (data == "-1" || entry.Value.Id.ToString() == data)))
                    {
                        Check(entry.Key, entry.Value);
                    }

                    break;
                case 11:
                    SyncTask first = this.tasks.Values.FirstOrDefault(task => task.Id.ToString() == data);
                    if (first != null)
                    {
                        first.Priority = this.tasks.Values.Min(task => task.Priority) - 1;
                    }

                    break;
                case 12:
                    return new JsonObject { ["code"] = data == "1" || data == "0" ? "0" : "1" }.ToJsonString();
                case 13:
                    this.online = false;
                    break;
                case 14:
                    this.online = true;
                    return this.Configure(data);
                case 15:
                    return this.Configure(data);
                case 16:
                    return new JsonObject { ["count"] = this.Select(ToInt(data)).Count() }.ToJsonString();
                case 18:
                    JsonNode condition = JsonNode.Parse(data);
                    IEnumerable<SyncTask> page = this.Select((int)condition["taskType"]);
                    page = (int)condition["sortType"] == 0 ? page.OrderByDescending(task => task.Id) : this.InSyncOrder(page);
                    return new JsonObject
                    {
                        ["Info"] = new JsonArray(page.Skip((int)condition["beginIndex"]).Take((int)condition["count"]).Select(this.ToJson).ToArray()),
                        ["Status"] = 0
                    }.ToJsonString();
                case 19:
                    List<SyncTask> selected = this.Select(ToInt(data)).ToList();
                    return new JsonObject { ["TotalSize"] = selected.Sum(task => task.Size), ["TotalTransSize"] = 0, ["IncrementDownSize"] = 0, ["IncrementUpSize"] = 0 }.ToJsonString();
            }

            return string.Empty;
        }

        /// <summary>
        /// 同步配置：同步目录为 SyncDiskConfig.UserDataDir(十六进制)
        /// </summary>
        private string Configure(string data)
        {
            try
            {
                string hex = JsonSerializer.Deserialize<SyncNetInfo>(data, Options)?.SyncDiskConfig?.UserDataDir;
                if (!string.IsNullOrEmpty(hex))
                {
                    this.folder = Encoding.UTF8.GetString(Convert.FromHexString(hex));
                    bool scanned = this.Scan();
                    this.Push(InitSuccess, string.Empty);
                    this.PushFullStatus(scanned);
                    return new JsonObject { ["Code"] = "0" }.ToJsonString();
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException)
            {
                Console.Error.WriteLine("sync configuration refused: " + ex.Message);
            }

            return new JsonObject { ["Code"] = "1" }.ToJsonString();
        }

        /// <summary>
        /// 扫描同步目录：目录不存在时为 false
        /// </summary>
        private bool Scan()
        {
            if (string.IsNullOrEmpty(this.folder) || !Directory.Exists(this.folder))
            {
                this.tasks.Clear();
                return false;
            }

            HashSet<string> files = new HashSet<string>(Directory.EnumerateFiles(this.folder, "*", SearchOption.AllDirectories));
            foreach (string gone in this.tasks.Keys.Where(file => !files.Contains(file)).ToList())
            {
                this.tasks.Remove(gone);
            }

            foreach (string file in files)
            {
                if (!this.tasks.TryGetValue(file, out SyncTask task))
                {
                    task = new SyncTask { Id = ++this.lastId, Path = "/" + Path.GetRelativePath(this.folder, file).Replace('\\', '/'), Name = Path.GetFileName(file) };
                    this.tasks[file] = task;
                }

                Check(file, task);
            }

            return true;
        }

        /// <summary>
        /// 推送全量同步状态
        /// </summary>
        private void PushFullStatus(bool scanned)
        {
            this.Push(GetFullSynchronizationStatusCommand, new JsonObject { ["MetaSyncStatus"] = scanned ? "Done" : "Failed" }.ToJsonString());
        }

        /// <summary>
        /// 推送给应用，排在之前的推送之后
        /// </summary>
        private Task Push(uint command, string data)
        {
            lock (this.pushLock)
            {
                return this.pushTask = this.pushTask.ContinueWith(done => this.Send(command, data)).Unwrap();
            }
        }

        private async Task Send(uint command, string data)
        {
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", AppPipeName, PipeDirection.InOut, PipeOptions.Asynchronous))
                {
                    await pipe.ConnectAsync(PushTimeout, this.stop.Token);
                    byte[] body = Encoding.UTF8.GetBytes(data);
                    BinaryWriter writer = new BinaryWriter(pipe);
                    writer.Write(1u);
                    writer.Write(command);
                    writer.Write(body.Length);
                    writer.Write(body);
                    writer.Flush();
                    byte[] length = new byte[4];
                    await pipe.ReadExactlyAsync(length);
                    await pipe.ReadExactlyAsync(new byte[BitConverter.ToInt32(length)]);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is OperationCanceledException)
            {
                Console.Error.WriteLine("sync push " + command + ": " + ex.Message);
            }
        }

        private static void Check(string file, SyncTask task)
        {
            try
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    task.Size = stream.Length;
                }

                task.CreatedTime = new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeMilliseconds();
                task.Err = string.Empty;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                task.Err = ex.Message;
            }
        }

        private IEnumerable<SyncTask> Select(int taskType)
        {
            return this.tasks.Values.Where(task => taskType == 0 || (taskType == Unfinished && task.Err.Length == 0) || (taskType == Failed && task.Err.Length > 0));
        }

        private IEnumerable<SyncTask> InSyncOrder(IEnumerable<SyncTask> tasks)
        {
            return tasks.OrderBy(task => task.Priority).ThenBy(task => task.CreatedTime).ThenBy(task => task.Id);
        }

        private JsonNode ToJson(SyncTask task)
        {
            SyncTask syncing = this.paused || !this.online ? null : this.InSyncOrder(this.Select(Unfinished)).FirstOrDefault();
            return JsonSerializer.SerializeToNode(new
            {
                task.Id,
                task.Path,
                task.Name,
                task.Size,
                Transferredsize = 0,
                Rate = 0,
                Status = task == syncing ? 1 : 0,
                task.CreatedTime,
                CompletedTime = 0,
                Optype = 0,
                task.Err,
                task.Priority,
                type = 20
            });
        }

        private static int ToInt(string value)
        {
            return int.TryParse(value, out int result) ? result : -1;
        }

        private class SyncTask
        {
            public long Id { get; set; }

            public string Path { get; set; }

            public string Name { get; set; }

            public long Size { get; set; }

            public long CreatedTime { get; set; }

            public long Priority { get; set; }

            public string Err { get; set; } = string.Empty;
        }

        private class SyncNetInfo
        {
            public SyncDiskConfig SyncDiskConfig { get; set; }
        }

        private class SyncDiskConfig
        {
            public string UserDataDir { get; set; }
        }
    }
}
