using Newtonsoft.Json.Linq;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.SDK;
using SyncStandIn;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Recreation.Tests
{
    /// <summary>
    /// The sync program's pushes to the app's pipe server, as App starts it (in the collection of
    /// the other tests that use the pipes).
    /// </summary>
    [Collection("Database")]
    public class SyncPushTests
    {
        private const string SyncPipe = @"\\.\pipe\MemoSpaceSyncPipe";

        [Fact]
        public async Task SyncProgramPushesInitFullStatusAndCloseToTheApp()
        {
            string folder = Path.Combine(TestEnvironment.Root, "sync-" + Guid.NewGuid().ToString("N"));
            BlockingCollection<string> pushes = new BlockingCollection<string>();
            // As App.GetSyncPushData takes a push, the full status read as OnFullSynchronizationStatusReceived reads it.
            GetTranSyncCallback callback = (msgType, command, data) =>
            {
                string status = command == (int)CommandStaus.GetFullSynchronizationStatusCommand ? " " + Enum.Parse(typeof(FullSynchronizationStatus), JToken.Parse(data).SelectToken("MetaSyncStatus").ToString()) : string.Empty;
                pushes.Add((CommandStaus)command + status);
                return string.Empty;
            };
            Assert.True(DllSyncAccountImportCore.StartIpcServer(@"\\.\pipe\MemoSpaceSyncTran", callback));

            // Started on a folder not there yet, then configured as SendConfigToSyncDisk does once it is, then closed as CloseSync does.
            using (SyncEngine engine = new SyncEngine(folder).Start())
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "a.txt"), "abc");
                string config = StringHelper.ToJSON(new { SyncDiskConfig = new { UserDataDir = folder.ToStringHex() } });
                Assert.Equal("{\"Code\":\"0\"}", IPCHelper.IPCClientSend(SyncPipe, (uint)Constant.ActionType.SetConfig, (uint)Constant.ModuleName.Act, config));
                IPCHelper.IPCClientSend(SyncPipe, (uint)Constant.ActionType.ClientExit, (uint)Constant.ModuleName.Normal, string.Empty);
                await Task.Run(engine.WaitForExit).WaitAsync(TimeSpan.FromSeconds(10));
            }

            Assert.Equal(new[] { "InitSuccess", "GetFullSynchronizationStatusCommand Failed", "InitSuccess", "GetFullSynchronizationStatusCommand Done", "PauseOrCloseSyncTask" }, pushes.ToArray());
            GC.KeepAlive(callback);
        }
    }
}
