/*
 * Runs the app's SDK wrappers end to end: signing in and out, listing devices, fetching connection
 * details, tunnelling HTTP over KCP, the P2P proxy's sockets, update checks, and the sync
 * program's named pipes. Most tests first write key=value lines into the shared configuration file
 * and only then call the wrapper, since that file decides what each service answers. The
 * singletons (HilinkSDK, KcpServer, CommonContext) keep their state between calls, so tests
 * restore what they change. GcmOpen and GHash decrypt the log cipher's output with AES-ECB block
 * encryption alone, giving an independent check of the tag and the text. PacketStatisticsHelper
 * supplies the counter the KCP and proxy code call; its methods do nothing.
 */
using DeviceStandIn;
using MemoSpace.Core;
using Newtonsoft.Json;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.P2PCommunication;
using Recreation.CommonLibrary.SDK;
using Recreation.EntitiesLibrary.Transmit;
using Recreation.ServiceClientLibrary;
using SyncStandIn;
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Recreation.Tests
{
    /// <summary>
    /// The jobs that run on the maker's native SDKs and the sync program, through the 003 wrappers
    /// as the app calls them, against the stand-ins in stubs/native, stubs/sync and stubs/device
    /// (in the collection of the other tests that set CommonContext).
    /// </summary>
    [Collection("Database")]
    public class NativeSdkTests
    {
        private const string SyncPipe = @"\\.\pipe\MemoSpaceSyncPipe";

        private static readonly string ConfigFile = TestEnvironment.StandInConfig;

        /// <summary>
        /// Writes the stand-ins' configuration (key=value lines).
        /// </summary>
        private static void WriteConfig(params string[] lines)
        {
            // The root may not exist yet on a fresh run, and WriteAllLines does not create
            // directories; called with no lines it leaves an empty file.
            Directory.CreateDirectory(TestEnvironment.Root);
            File.WriteAllLines(ConfigFile, lines);
        }

        [Fact]
        public void SignInOutlastsAFailedInitAndABusyLoginThenReadsTheAccountSignsOutAndInAgain()
        {
            // With no configuration file the first context initialisation fails, which forces
            // Login into its retry path.
            File.Delete(ConfigFile);
            BlockingCollection<int> statuses = new BlockingCollection<int>();
            HilinkSDK.Instance.LoginedStatusChanged = statuses.Add;

            // The account service comes up after the first InitCtx has failed.
            Task.Delay(500).ContinueWith(task => WriteConfig());
            Stopwatch watch = Stopwatch.StartNew();
            Assert.Equal(0, HilinkSDK.Instance.Login());
            // The file appears after 500 ms, yet Login takes at least 3 s, so a failed
            // initialisation is followed by a wait of at least 3 s before it tries again.
            Assert.True(watch.ElapsedMilliseconds >= 3000);

            // The user signs in while a second login is answered 9 and retried 3 s later.
            Task.Delay(1000).ContinueWith(task => WriteConfig("account.token=token-1", "account.userId=user-1", "account.displayName=张三", "account.headPic=http://127.0.0.1/head.png"));
            watch.Restart();
            // This login returns 15 while the account lines appear 1 s in; the status callback
            // below still reports 1 once they are read.
            Assert.Equal(15, HilinkSDK.Instance.Login());
            Assert.True(watch.ElapsedMilliseconds >= 3000);

            Assert.True(statuses.TryTake(out int status, 5000));
            Assert.Equal(1, status);
            Assert.Equal("token-1", CommonContext.Current.UserInfo.Token);
            // The account is kept as the SHA-256 hash of the user id, not the id itself.
            Assert.Equal("user-1".GetSHA256HashFromString(), CommonContext.Current.UserInfo.Account);
            Assert.Equal("张三", CommonContext.Current.UserInfo.UserName);

            Assert.Equal(0, HilinkSDK.Instance.SetLogoutDescription("switch", "signed out by the user"));
            Assert.Equal(0, HilinkSDK.Instance.PullUpAccountCenter());
            Assert.True(statuses.TryTake(out status, 5000));
            Assert.Equal(0, status);
            // Signing out comes through the same status callback, now with 0, and sets
            // IsUserLogOut.
            Assert.True(CommonContext.Current.IsUserLogOut);

            // The context is released, as when the session closes, and the user signs in again.
            HilinkSDK.Instance.UnintCtx();
            // Login after UnintCtx must build a new context and succeed, reporting status 1 again.
            Assert.Equal(0, HilinkSDK.Instance.Login());
            Assert.True(statuses.TryTake(out status, 5000));
            Assert.Equal(1, status);
        }

        [Fact]
        public void TheAccountsDevicesComeFromTheLinkServiceAndMayBeNone()
        {
            // The device name is written Base64-encoded in the configuration, and the assertion
            // below expects it decoded in HdcDeviceInfo.
            string name = Convert.ToBase64String(Encoding.UTF8.GetBytes("家庭存储"));
            WriteConfig("devices=[{\"productType\":\"storage\",\"productid\":\"P1\",\"productName\":\"Box\",\"deviceSN\":\"SN001\",\"deviceid\":\"dev-1\",\"deviceName\":\"" + name + "\",\"deviceStatus\":\"1\",\"role\":\"admin\",\"memberGroupStatus\":\"\",\"homeType\":\"0\"}]");
            Assert.Equal(0, DllHilinkSvcImportCore.PcHilinkSvcStart());

            HdcDeviceInfo device = Assert.Single(HilinkSDK.Instance.GetLoginAccountHdcsWithCallback(out RequestCode requestCode));
            Assert.Equal(RequestCode.Success, requestCode);
            Assert.Equal("dev-1", device.Deviceid);
            Assert.Equal("家庭存储", device.DeviceName);
            // Like the account id, the serial number comes back as its SHA-256 hash.
            Assert.Equal("SN001".GetSHA256HashFromString(), device.DeviceSN);

            WriteConfig();
            // An empty configuration gives an empty list, and the request code is still Success,
            // so an account without devices is not treated as an error.
            Assert.Empty(HilinkSDK.Instance.GetLoginAccountHdcsWithCallback(out requestCode));
            Assert.Equal(RequestCode.Success, requestCode);
        }

        [Fact]
        public void TheLinkServiceHandsOutTheDevicesAddressesOnlyForAKnownDevice()
        {
            WriteConfig("connect.devId=dev-1", "connect.httpUrl=http://127.0.0.1:8090/", "connect.dataHttpUrl=http://127.0.0.1:8091/", "connect.session=s-1", "connect.token=t-1", "connect.dataSession=ds-1", "connect.dataToken=dt-1", "connect.user=u-1");
            Assert.Equal(0, DllHilinkSvcImportCore.PcHilinkSvcStart());

            // Only dev-1 is configured, so this call must return every configured address, session
            // and token in the Encrypted part together with a non-empty MatchId.
            PushHdcConnectInfo info = HilinkSDK.Instance.GetHdcConnectInfo("dev-1", out RequestCode requestCode);
            Assert.Equal(RequestCode.Success, requestCode);
            Assert.NotEmpty(info.MatchId);
            Assert.Equal(HilinkSDK.ServiceIdByStartService, info.Encrypted.Sid);
            Assert.Equal(("http://127.0.0.1:8090/", "http://127.0.0.1:8091/", 0), (info.Encrypted.HttpUrl, info.Encrypted.DataHttpUrl, info.Encrypted.SafeMode));
            Assert.Equal(("s-1", "t-1", "ds-1", "dt-1", "u-1"), (info.Encrypted.Session, info.Encrypted.Token, info.Encrypted.DataSession, info.Encrypted.DataToken, info.Encrypted.User));

            // For an unknown device there is no MatchId, the code is non-zero and the request code
            // is not Success.
            info = HilinkSDK.Instance.GetHdcConnectInfo("dev-2", out requestCode);
            Assert.True(string.IsNullOrEmpty(info.MatchId));
            Assert.NotEqual(0, info.Code);
            Assert.NotEqual(RequestCode.Success, requestCode);
        }

        [Fact]
        public void RequestsThroughTheP2PTunnelReachTheDeviceAndComeBack()
        {
            using (DeviceServer device = TestEnvironment.StartDevice(out string folder))
            {
                // The page is 20013 characters, so a truncated or reordered reply through the
                // tunnel would fail the comparison below.
                string page = "<html>" + new string('x', 20000) + "</html>";
                Directory.CreateDirectory(Path.Combine(folder, "html"));
                File.WriteAllText(Path.Combine(folder, "html", "copyright.html"), page);
                // The connection details point both the control and the data URL at the same local
                // device server.
                CommonContext.Current.HDCConnectInfo = new HDCConnectInfoModel { HDCDevId = "dev-1", HttpUrl = device.Url, DataHttpUrl = device.Url, Session = device.Session, Token = device.Token, DataSession = device.DataSession, DataToken = device.DataToken };

                KcpServer.Instance.Start(ReqMode.BY_HDC);
                // Polls every 100 ms for at most about 10 s; the assertion inside the try reports
                // a tunnel that never connected.
                for (int i = 0; i < 100 && KcpServer.Instance.Status != KcpStatus.Connected; i++)
                {
                    Thread.Sleep(100);
                }

                // Set only after the tunnel is up, so the requests below go the remote way; the
                // finally block restores LocalNetwork for the other tests.
                CommonContext.Current.CommunicationType = CommunicationType.RemoteInternet;
                try
                {
                    Assert.Equal(KcpStatus.Connected, KcpServer.Instance.Status);
                    // LocalHttpUrl differing from the device's own URL shows requests are sent to
                    // the tunnel's local end, not straight to the device.
                    Assert.NotEqual(device.Url, CommonContext.Current.LocalHttpUrl);
                    bool expired = false;
                    Assert.True(HDCService.HeartBeat(device.Token, device.Session, new List<string>(), ref expired));
                    using (StreamReader reader = new StreamReader(DownHDCService.Instance.HDCDownLoadAgreement().Data.GetResponseStream()))
                    {
                        Assert.Equal(page, reader.ReadToEnd());
                    }

                    // After the heartbeat and the download the tunnel's session must still be
                    // accepted.
                    Assert.True(KcpServer.Instance.CheckSessionAccess());
                }
                finally
                {
                    CommonContext.Current.CommunicationType = CommunicationType.LocalNetwork;
                    // Stopped in finally so a failed assertion does not leave the singleton
                    // connected for later tests.
                    KcpServer.Instance.Stop();
                }
            }
        }

        [Fact]
        public async Task TheProxyDeliversALargeReplyWholeAndReportsAClientHangingUpOnEitherChannel()
        {
            P2PCommunicationProxy proxy = new P2PCommunicationProxy(IPAddress.Loopback);
            BlockingCollection<int> requests = new BlockingCollection<int>();
            BlockingCollection<int> closed = new BlockingCollection<int>();
            proxy.DataReceived += (socketId, buffer, length, type) =>
            {
                requests.Add(socketId);
                return true;
            };
            proxy.SocketClosed += closed.Add;
            proxy.Start();
            try
            {
                // 8 << 20 is 8 MiB; a fixed seed makes the payload the same on every run.
                byte[] reply = new byte[8 << 20];
                new Random(1).NextBytes(reply);
                // The same request, reply and close sequence runs once on the control channel and
                // once on the data channel.
                foreach (IPEndPoint endPoint in new[] { proxy.CtrlChannelEndPoint, proxy.DataChannelEndPoint })
                {
                    int socketId;
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(endPoint);
                        client.ReceiveTimeout = 5000;
                        client.GetStream().Write(Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\n\r\n"));
                        // The DataReceived handler records the socket id, which Send needs to
                        // answer this client.
                        Assert.True(requests.TryTake(out socketId, 5000));

                        // The reply is more than the socket buffers hold before the client reads.
                        Task send = Task.Run(() => proxy.Send(socketId, reply, 0, reply.Length));
                        // Waiting up to 500 ms lets Send fill the socket buffers and block before
                        // the client starts reading, which is the case under test.
                        await Task.WhenAny(send, Task.Delay(500));
                        byte[] received = new byte[reply.Length];
                        client.GetStream().ReadExactly(received);
                        Assert.Equal(reply, received);
                        // Send must finish within 5 s once the client has read everything.
                        await send.WaitAsync(TimeSpan.FromSeconds(5));
                        // While the client is still connected, no close may have been reported.
                        Assert.False(closed.TryTake(out _, 0));
                    }

                    // Disposing the client must raise SocketClosed with the same id its request
                    // arrived on.
                    Assert.True(closed.TryTake(out int closedId, 5000));
                    Assert.Equal(socketId, closedId);
                }
            }
            finally
            {
                proxy.Stop();
            }

            // Started again after Stop closed its server sockets, it cannot listen.
            proxy.Start();
            // IsRunning stays false after this second Start.
            Assert.False(proxy.IsRunning);
        }

        [Fact]
        public void AppUpdateIsOfferedForAnOlderVersionOnly()
        {
            using (DeviceServer device = TestEnvironment.StartDevice(out string folder))
            {
                // The device server returns this JSON for the update query: version, size, notes
                // and download path.
                File.WriteAllText(Path.Combine(folder, "versions.json"), "{\"GetAppUpdateVersion\":{\"updateVersion\":\"11.2.0.100\",\"updateSize\":2048,\"updateDetails\":\"修复问题\",\"updatePath\":\"" + device.Url + "update/MemoSpaceSetup.exe\"}}");
                WriteConfig("update.url=" + device.Url, "update.version=11.1.9.303");

                Assert.True(UpGradeSDK.Instance.GetUpGrade());
                UpdateAppInfo offer = UpGradeSDK.Instance.NewAppInfo;
                Assert.Equal(("11.2.0.100", 2048L, "修复问题", device.Url + "update/MemoSpaceSetup.exe"), (offer.VersionName, offer.Size, offer.NewFeatures, offer.DownUrl));

                // With equal versions no update is offered.
                WriteConfig("update.url=" + device.Url, "update.version=11.2.0.100");
                Assert.False(UpGradeSDK.Instance.GetUpGrade());
            }
        }

        [Fact]
        public void SyncProgramAndAppAnswerEachOtherOverTheirPipes()
        {
            // A fresh folder per run keeps files from earlier runs out of the task count.
            string folder = Path.Combine(TestEnvironment.Root, "sync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "docs"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(folder, "docs", "b.txt"), "hello");

            // Disposing what Start returns stops the sync engine before the second half opens its
            // own pipe server.
            using (new SyncEngine(folder).Start())
            {
                // As TransferCountHelper and UCSynchronizingViewModel ask for the count and a page.
                Assert.Equal("{\"count\":2}", IPCHelper.IPCClientSend(SyncPipe, 1u, 16u, ((uint)SyncTaskType.未完成).ToString()));
                SyncTaskCondition condition = new SyncTaskCondition { TaskType = SyncTaskType.未完成, SortType = SyncTaskSortType.TaskIdDesc, BeginIndex = 0, PageSize = 10 };
                // Command 18 takes the serialized condition and returns one page of tasks.
                HDCSynEntify page = JsonConvert.DeserializeObject<HDCSynEntify>(IPCHelper.IPCClientSend(SyncPipe, 1u, 18u, JsonConvert.SerializeObject(condition)));
                // Paths are relative to the folder with forward slashes, and sizes are byte
                // counts: a.txt holds 3 bytes, b.txt holds 5; sorting removes the dependence on
                // task order.
                Assert.Equal(new[] { "/a.txt 3", "/docs/b.txt 5" }, page.Info.Select(task => task.Path + " " + task.Size).OrderBy(text => text));
            }

            List<string> received = new List<string>();
            GetTranSyncCallback callback = (msgType, command, data) =>
            {
                received.Add(msgType + "/" + command + "/" + data);
                // The callback's return value is what the pipe client receives as the reply.
                return "同步目录";
            };
            Assert.True(DllSyncAccountImportCore.StartIpcServer(@"\\.\pipe\MemoSpaceSyncTran", callback));
            Assert.Equal("同步目录", IPCHelper.IPCClientSend(@"\\.\pipe\MemoSpaceSyncTran", 2u, 7u, "{\"path\":\"D:\\\\同步\"}"));
            // The callback receives message type, command and body exactly as the client sent
            // them.
            Assert.Equal(new[] { "2/7/{\"path\":\"D:\\\\同步\"}" }, received);
            // Keeps the delegate reachable until after the exchange, so it cannot be collected
            // while the pipe server may still call it.
            GC.KeepAlive(callback);
        }

        [Fact]
        public void LogPartsAreEncryptedWithAesGcmAsTheUploaderDoes()
        {
            // As LogUploader.GetUploadInfo makes the cipher and EncryptBytes encrypts a part.
            AesCipher aesCipher = new AesCipher { key = "k3Y-0123456789ab", iv = "iV/abcdefghijklm" };
            // Each repeated line is 39 UTF-8 bytes (the two CJK characters take 3 bytes each), so
            // the part is 780 bytes and fits the 1024-byte input buffer.
            byte[] part = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("2024-01-01 12:00:00 [info] 日志 line\n", 20)));
            aesCipher.task = 1;
            aesCipher.input = new byte[1024];
            Array.Copy(part, 0, aesCipher.input, 0, part.Length);
            // dataLen tells the cipher how much of the 1024-byte buffer is real data; the zero
            // bytes after it must not be encrypted.
            aesCipher.dataLen = part.Length;
            DllHiviewReportImportCore.AesGcm(ref aesCipher);

            // GCM output has the length of its input, so outLen must be 780 and no padding is
            // added.
            Assert.Equal(part.Length, aesCipher.outLen);
            byte[] cipherText = aesCipher.output.Take(aesCipher.outLen).ToArray();
            // The key and IV are used as their ASCII bytes; a mismatched tag makes GcmOpen return
            // null and the comparison fails.
            Assert.Equal(part, GcmOpen(Encoding.ASCII.GetBytes(aesCipher.key), Encoding.ASCII.GetBytes(aesCipher.iv), cipherText, aesCipher.tag));
        }

        /// <summary>
        /// AES-GCM decryption for an IV of any length (.NET's AesGcm takes 12-byte nonces only),
        /// after NIST SP 800-38D; null when the tag does not match.
        /// </summary>
        private static byte[] GcmOpen(byte[] key, byte[] iv, byte[] cipherText, byte[] tag)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                Func<UInt128, UInt128> encrypt = block =>
                {
                    byte[] bytes = new byte[16];
                    BinaryPrimitives.WriteUInt128BigEndian(bytes, block);
                    return BinaryPrimitives.ReadUInt128BigEndian(aes.EncryptEcb(bytes, PaddingMode.None));
                };
                // The hash subkey H is the encryption of the all-zero block.
                UInt128 h = encrypt(0);
                // For an IV that is not 12 bytes long, the first counter block J0 is the GHASH of
                // the IV; its length block holds the IV's bit count in its low 64 bits, for
                // example 16 bytes gives 128.
                UInt128 j0 = GHash(h, iv, (UInt128)iv.Length * 8);
                // No additional data is authenticated, so the length block carries only the cipher
                // text's bit count, for example 780 bytes gives 6240.
                UInt128 s = GHash(h, cipherText, (UInt128)cipherText.Length * 8);
                byte[] expected = new byte[16];
                // The expected tag is E(J0) XOR S.
                BinaryPrimitives.WriteUInt128BigEndian(expected, encrypt(j0) ^ s);
                // The tag is checked before any decryption, and a tag whose length differs from 16
                // never matches.
                if (!expected.SequenceEqual(tag))
                {
                    return null;
                }

                byte[] plain = new byte[cipherText.Length];
                for (int i = 0; i < plain.Length; i += 16)
                {
                    // Block n uses J0 with only its low 32 bits increased by n + 1; the uint
                    // arithmetic wraps modulo 2^32 without carrying into the upper 96 bits.
                    UInt128 counter = (j0 & ~(UInt128)uint.MaxValue) | (uint)((uint)j0 + 1 + (uint)(i / 16));
                    byte[] stream = new byte[16];
                    BinaryPrimitives.WriteUInt128BigEndian(stream, encrypt(counter));
                    // The last block may be partial, for example 780 bytes leaves 12, so only that
                    // many key stream bytes are used.
                    for (int j = i; j < Math.Min(i + 16, plain.Length); j++)
                    {
                        plain[j] = (byte)(cipherText[j] ^ stream[j - i]);
                    }
                }

                return plain;
            }
        }

        /// <summary>
        /// GHASH of the zero-padded data followed by the length block.
        /// </summary>
        private static UInt128 GHash(UInt128 h, byte[] data, UInt128 lengthBlock)
        {
            UInt128 y = 0;
            // Rounds up to whole blocks, for example 780 bytes becomes 784, with zero bytes at the
            // end.
            byte[] padded = new byte[(data.Length + 15) / 16 * 16];
            data.CopyTo(padded, 0);
            // The loop runs once past the data so that its final pass folds in the length block;
            // empty data gives just one pass, which multiplies the length block by H.
            for (int i = 0; i <= padded.Length; i += 16)
            {
                y ^= i < padded.Length ? BinaryPrimitives.ReadUInt128BigEndian(padded.AsSpan(i, 16)) : lengthBlock;
                UInt128 z = 0, v = h;
                // Multiplies y by H in GF(2^128) using GCM's bit order: bit 127 of y is the first
                // bit of the block, and V is shifted right, reduced by 0xE1 in its top byte
                // whenever a 1 bit falls off.
                for (int bit = 127; bit >= 0; bit--)
                {
                    z ^= ((y >> bit) & 1) == 1 ? v : 0;
                    v = (v & 1) == 1 ? (v >> 1) ^ ((UInt128)0xE1 << 120) : v >> 1;
                }

                y = z;
            }

            return y;
        }
    }
}

namespace MemoSpace.Helpers
{
    /// <summary>
    /// The app's packet counter for its KcpServer and P2PProxyServer compiled into the tests,
    /// without the heartbeat event it publishes through the app's MainContext.
    /// </summary>
    public class PacketStatisticsHelper
    {
        /// <summary>
        /// The KCP and proxy code reach it through this shared instance; since every method body is
        /// empty, those calls record nothing.
        /// </summary>
        public static PacketStatisticsHelper Instance { get; } = new PacketStatisticsHelper();

        public void IncreaseRecvCount()
        {
        }

        public void IncreaseSendCount()
        {
        }

        public void StartTimer()
        {
        }

        public void StopTimer()
        {
        }
    }
}
