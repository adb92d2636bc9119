/*
 * Calls FileService and the service singletons as the app does, then checks their answers and
 * often the files left on disk. Each test writes the device's data with Put first. The constructor
 * starts a DeviceServer and points the global connect info and the ini's cloud URL at it; Dispose
 * stops it. Several tests stop it early to check what a call returns when nothing answers. Connect
 * info and the business database are process-wide, so the class shares the collection of
 * CommonLibraryTests.
 */
using DeviceStandIn;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using Recreation.CommonLibrary.SDK;
using Recreation.EntitiesLibrary.Files;
using Recreation.EntitiesLibrary.Setting;
using Recreation.EntitiesLibrary.Transmit;
using Recreation.EntitiesLibrary.Transmit.Down;
using Recreation.EntitiesLibrary.Transmit.Upload;
using Recreation.HDCServiceLibrary;
using Recreation.Service;
using Recreation.ServiceClientLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Recreation.Tests
{
    /// <summary>
    /// The jobs that talk to the device and the cloud, through 005/006 as the app calls them,
    /// against the device stand-in (one per test, over its own folder).
    /// </summary>
    [Collection("Database")]
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Folder the device serves. Put writes below it: personal/, public/ and members/ hold
        /// files of those spaces, and JSON files such as gallery.json, versions.json and disks.json
        /// shape other answers.
        /// </summary>
        private readonly string folder;

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own server
        /// with a fresh session and token.
        /// </summary>
        private readonly DeviceServer device;

        private readonly FileService files = new FileService();

        public DeviceTests()
        {
            device = TestEnvironment.StartDevice(out folder);
            // Connection type and connect info are global, so they are set again before every test
            // instead of being kept from an earlier one.
            CommonContext.Current.CommunicationType = CommunicationType.LocalNetwork;
            // Control and data URLs both point at the same server, each with its own session and
            // token.
            CommonContext.Current.HDCConnectInfo = new HDCConnectInfoModel { HttpUrl = device.Url, DataHttpUrl = device.Url, Session = device.Session, Token = device.Token, DataSession = device.DataSession, DataToken = device.DataToken };
            Directory.CreateDirectory(CommonContext.CommonPathItem.DBAppSettingPath);
            // Services that read the cloud URL from this ini file reach the same server as the
            // device calls.
            WindowsAPIHelper.WriteIniString("server", "cloudUrl", device.Url, Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, "memosystem.ini"));
        }

        public void Dispose()
        {
            // Runs after every test, including tests that already stopped the device themselves.
            device.Dispose();
        }

        private void Put(string relative, string text)
        {
            // The relative paths use forward slashes; Path.Combine keeps them, and Windows file
            // calls accept both separators.
            string path = Path.Combine(folder, relative);
            // Creates missing parent folders, so nested paths such as personal/d/b.bin need no
            // other setup.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private async Task<int> RecycleCount(DiskSpaceType space)
        {
            // Limit 5 is above every count these tests expect, so Count equals the number of
            // entries in that space's bin.
            return (await files.GetRecycleBinFileAsync(new FileBrowRequestEntity { Limit = 5, Offset = 0, Category = space })).Data.Count;
        }

        [Fact]
        public async Task SyncFolderChoiceConnectsAndListsBothSpaces()
        {
            Put("personal/Docs/a.txt", "a");
            Put("personal/My_Document/b.txt", "b");
            Put("public/Family/c.txt", "c");
            // The connect call must give a session id before the listing calls.
            Assert.False(string.IsNullOrEmpty((await files.PostConnectHdcAsync("11")).Sessionid));

            FileBrowRequestEntity request = new FileBrowRequestEntity { Offset = 0, Limit = 200, Filter = FilterType.All, Category = DiskSpaceType.Personal };
            FileBrowResponseEntity<FileDataEntity> personal = await files.GetMyFileAsync("/file/", request);
            Assert.Equal("/file/", personal.Data.ParentPath);
            // Each item is name, type and count. Docs is a plain folder with one file, and
            // My_Document comes back typed DocBackup.
            Assert.Equal(new[] { "Docs Folder 1", "My_Document DocBackup 1" }, personal.Data.Files.Select(item => item.Name + " " + item.Type + " " + item.Count));

            request.Category = DiskSpaceType.Public;
            Assert.Equal("Family", Assert.Single((await files.GetMyFileAsync("/file/", request)).Data.Files).Name);
            // An unknown folder gives a nonzero code and null Data, not an empty list.
            FileBrowResponseEntity<FileDataEntity> missing = await files.GetMyFileAsync("/file/Nothing/", request);
            Assert.NotEqual(0, missing.Code);
            Assert.Null(missing.Data);
        }

        [Fact]
        public async Task RecycleBinsAreCountedDeletedAndClearedPerSpace()
        {
            Put("personal/a.txt", "a");
            Put("personal/b.txt", "b");
            Put("public/p.txt", "p");
            // Without a space argument, removal goes to the personal bin. PrimaryPublic sends
            // p.txt to the bin that the Public category then counts.
            Assert.Equal(0, await files.RemoveFiles(new[] { "/file/a.txt", "/file/b.txt" }));
            Assert.Equal(0, await files.RemoveFiles(new[] { "/file/p.txt" }, DiskSpaceType.PrimaryPublic));
            Assert.Equal(2, await RecycleCount(DiskSpaceType.Personal));
            Assert.Equal(1, await RecycleCount(DiskSpaceType.Public));

            // SPACE_0_TYPE and Personal reach the same bin: after deleting one rid under
            // SPACE_0_TYPE, Personal counts 1.
            long rid = (await files.GetRecycleBinFileAsync(new FileBrowRequestEntity { Limit = 200, Category = DiskSpaceType.SPACE_0_TYPE })).Data.Files[0].Rid;
            Assert.Equal(0, await files.RecycleActionAsync(RecycleActionType.DELETE_ACTION, new[] { rid }, DiskSpaceType.SPACE_0_TYPE));
            // The same rid deleted again gives a nonzero code, since the entry is already gone.
            Assert.NotEqual(0, await files.RecycleActionAsync(RecycleActionType.DELETE_ACTION, new[] { rid }, DiskSpaceType.SPACE_0_TYPE));
            Assert.Equal(1, await RecycleCount(DiskSpaceType.Personal));

            // Clearing under Public empties only that bin; the personal bin keeps its one entry.
            Assert.Equal(0, await files.RecycleActionAsync(RecycleActionType.ClearAllRecycleBin, new long[0], DiskSpaceType.Public));
            Assert.Equal(0, await RecycleCount(DiskSpaceType.Public));
            Assert.Equal(1, await RecycleCount(DiskSpaceType.Personal));

            device.Dispose();
            // With the device stopped, the action returns -1 instead of throwing.
            Assert.Equal(-1, await files.RecycleActionAsync(RecycleActionType.CLEAR_ACTION, new long[0], DiskSpaceType.SPACE_0_TYPE));
        }

        [Fact]
        public async Task RestoreReportsItsProgressAndNeedsASession()
        {
            Put("personal/Docs/a.txt", "a");
            Put("personal/b.txt", "b");
            // The trailing slash marks Docs as a folder. b.txt is then written again, so its
            // restore meets a file of the same name.
            await files.RemoveFiles(new[] { "/file/Docs/", "/file/b.txt" });
            Put("personal/b.txt", "a new b");
            long[] rids = (await files.GetRecycleBinFileAsync(new FileBrowRequestEntity { Limit = 200, Category = DiskSpaceType.SPACE_0_TYPE })).Data.Files.Select(item => item.Rid).ToArray();

            // Restore gives an id to poll. With two rids, the progress shows one success and one
            // failure, and Docs/a.txt comes back with its old content.
            string progressId = await files.RestoreRecycleBinFiles(rids, DiskSpaceType.SPACE_0_TYPE);
            RecoverProgressData progress = await files.GetRecoverProgess(progressId, DiskSpaceType.SPACE_0_TYPE);
            Assert.Equal(1, progress.ProSuccess);
            Assert.Equal(1, progress.ProFailure);
            Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "personal/Docs/a.txt")));
            // An unknown progress id gives null.
            Assert.Null(await files.GetRecoverProgess("unknown", DiskSpaceType.SPACE_0_TYPE));

            CommonContext.Current.HDCConnectInfo.Session = "expired";
            // After the session is spoiled, restore returns an empty id rather than throwing.
            Assert.Equal(string.Empty, await files.RestoreRecycleBinFiles(rids, DiskSpaceType.SPACE_0_TYPE));
        }

        [Fact]
        public async Task DeviceUsageIsReadPerSpace()
        {
            // Usage counts bytes per space, subfolders included: personal 100 + 50 = 150, public
            // 30, members 7.
            Put("personal/a.bin", new string('a', 100));
            Put("personal/d/b.bin", new string('b', 50));
            Put("public/c.bin", new string('c', 30));
            Put("members/m1/x.bin", new string('x', 7));

            var usage = await DeviceHDCService.Instance.DiskBasicDeviceInfo();

            Assert.Equal(150, usage.UserUsage);
            Assert.Equal(30, usage.PublicUsage);
            Assert.Equal(7, usage.MembersUsage);
        }

        [Fact]
        public async Task DiskFormatStateShowsADiskNotReady()
        {
            // Two slots with format states 0 and 8; the test checks the states come back per slot,
            // in order.
            Put("disks.json", "[{\"slot\":0,\"formatState\":0},{\"slot\":1,\"formatState\":8}]");

            // The request goes as JSON text with the fields type and timeOut.
            var result = await DeviceHDCService.Instance.DiskFormatProcess(StringHelper.ToJSON(new { type = new List<int> { -1 }, timeOut = 0 }));

            Assert.Equal(0, result.Code);
            Assert.Equal(new[] { 0, 8 }, result.Data.FormatProcess.Select(item => item.FormatState));
        }

        [Fact]
        public void HeartbeatSucceedsAndAnExpiredSessionIsReported()
        {
            bool expired = false;
            // A valid session gives true and leaves the expired flag false.
            Assert.True(ServiceClientLibrary.HDCService.HeartBeat(device.Token, device.Session, new List<string>(), ref expired));
            Assert.False(expired);

            List<string> expiredMessages = new List<string> { "The remote server returned an error: (401) Unauthorized." };
            // A bad session, with the 401 text in the message list, gives false and sets the flag
            // through ref.
            Assert.False(ServiceClientLibrary.HDCService.HeartBeat(device.Token, "expired", expiredMessages, ref expired));
            Assert.True(expired);
        }

        [Fact]
        public async Task AlbumsAreListedRenamedAndDeleted()
        {
            // Albums 1 and 2 have type 1 and album 3 has type 2. MyAlbum lists the first two and
            // SharedAlbum the third.
            Put("gallery.json", "{\"albums\":[{\"albumId\":1,\"albumType\":1,\"albumName\":\"Trip\"},{\"albumId\":2,\"albumType\":1,\"albumName\":\"Home\"},{\"albumId\":3,\"albumType\":2,\"albumName\":\"Family\"}]}");
            AlbumHDCService albums = AlbumHDCService.Instance;
            Assert.Equal(new[] { "Trip", "Home" }, (await albums.GetAlbumList(Albumtypes.MyAlbum, 0)).Albumlist.Select(item => item.AlbumName));
            Assert.Equal("Family", Assert.Single((await albums.GetAlbumList(Albumtypes.SharedAlbum, 0)).Albumlist).AlbumName);

            // Renaming album 1 to Home, the name album 2 holds, gives code 30111. An unused name
            // gives 0.
            Assert.Equal(30111, (await albums.PostAlbumCfg(new GetAlbumInfo { AlbumId = 1, AlbumName = "Home" })).Code);
            Assert.Equal(0, (await albums.PostAlbumCfg(new GetAlbumInfo { AlbumId = 1, AlbumName = "Trip 2024" })).Code);
            Assert.Equal(0, (await albums.PostDeleteAlbum(new GetAlbumInfo { AlbumId = 2, AlbumName = "Home", AlbumType = (int)AlbumType.COMMON_ALBUM })).Code);
            // A second delete of album 2, now gone and sent with only its id, gives a nonzero
            // code.
            Assert.NotEqual(0, (await albums.PostDeleteAlbum(new GetAlbumInfo { AlbumId = 2 })).Code);

            // After the rename and the delete, only the renamed album is left.
            Assert.Equal("Trip 2024", Assert.Single((await albums.GetAlbumList(Albumtypes.MyAlbum, 0)).Albumlist).AlbumName);
        }

        [Fact]
        public async Task IncrementalPhotoSyncAppliesTheChangesToTheAssetTable()
        {
            // A new GUID folder before InitBusinessDB gives this test an empty business database.
            SystemSetting.FileDefaultPath = Path.Combine(CommonContext.CommonPathItem.DBServicePath, Guid.NewGuid().ToString("N"), "SN1");
            SysInitService.Instance.InitBusinessDB(new List<string>());
            // File 13 exists beforehand, so the change for it has a row to remove.
            SQLiteDBHelper.ExecuteSql("insert into t_AllAsset(fileId, fileName) values(@fileId, @fileName)", new SQLiteParameter("@fileId", 13), new SQLiteParameter("@fileName", "c.jpg"));
            // Changes touch files 11 and 12, then file 13, then file 12 again. The later asserts
            // show the end state: 11 and 12 with the photo data, and 13 gone. File 12 has no size
            // in the JSON, so its size ends as 0.
            Put("gallery.json", "{\"photos\":[{\"fileId\":11,\"fileName\":\"a.jpg\",\"size\":10},{\"fileId\":12,\"fileName\":\"b2.jpg\"}],"
                + "\"changes\":[{\"rowId\":1,\"fileId\":11,\"operation\":1},{\"rowId\":2,\"fileId\":12,\"operation\":1},{\"rowId\":3,\"fileId\":13,\"operation\":3},{\"rowId\":4,\"fileId\":12,\"operation\":2}]}");

            InclPhoto<List<Recreation.EntitiesLibrary.Photo.AllAssetEntity>> result = await new SyncService().IncPhotosSync();

            // All four changes come back, including both changes for file 12.
            Assert.Equal(4, result.IncPhotos.Count);
            Assert.Equal("11 a.jpg 10,12 b2.jpg 0", SQLiteDBHelper.GetSingle("select group_concat(fileId || ' ' || fileName || ' ' || size) from (select * from t_AllAsset order by fileId)"));
            // t_IncConfig keeps the last rowId handled, 4.
            Assert.Equal("4", SQLiteDBHelper.GetSingle("select RowId from t_IncConfig where Name='RowId'"));
        }

        [Fact]
        public async Task SharedAlbumsAreKeptWhenTheDeviceDoesNotAnswer()
        {
            SystemSetting.FileDefaultPath = Path.Combine(CommonContext.CommonPathItem.DBServicePath, Guid.NewGuid().ToString("N"), "SN1");
            SysInitService.Instance.InitBusinessDB(new List<string>());
            // The shared album is stored before the device is stopped, so the sync below gets no
            // answer.
            SQLiteDBHelper.ExecuteSql("insert into t_Album(albumId, albumName, albumType) values(7, 'Family', 6)");
            device.Dispose();

            await new SyncService().GetShareAlbumsAsync();

            // The stored row survives a sync that got no answer.
            Assert.Equal("Family", SQLiteDBHelper.GetSingle("select albumName from t_Album where albumType = 6"));
        }

        [Fact]
        public async Task PrivacyAgreementsNeedSigningUntilSignedAndAgainAfterRevoking()
        {
            QueryAgreementRequest query = new QueryAgreementRequest { AgrInfo = new List<ConsumerAgreementQueryCondition> { new ConsumerAgreementQueryCondition { AgrType = 930, Country = "CN" }, new ConsumerAgreementQueryCondition { AgrType = 10429, Country = "CN" } } };
            PrivacyService privacy = PrivacyService.Instance;
            // Before signing, each agreement needs signing and is not agreed.
            Assert.All(privacy.PostQueryAgreement(query).SignInfo, item => Assert.True(item.NeedSign && !item.IsAgree));

            SignAgreementRequest sign = new SignAgreementRequest { SignInfo = new List<SignatureInfo> { new SignatureInfo { AgrType = 930, Country = "CN", IsAgree = true }, new SignatureInfo { AgrType = 10429, Country = "CN", IsAgree = true } } };
            Assert.Equal(0, privacy.PostSignAgreement(sign).ErrorCode);
            // After signing, no agreement needs signing and both are agreed.
            Assert.All(privacy.PostQueryAgreement(query).SignInfo, item => Assert.True(!item.NeedSign && item.IsAgree));

            // Revoking takes only the agreement types.
            WithdrawalAgreementRequest revoke = new WithdrawalAgreementRequest { RevokeInfo = new List<ConsumerAgreementRevokeInformation> { new ConsumerAgreementRevokeInformation { AgrType = 930 }, new ConsumerAgreementRevokeInformation { AgrType = 10429 } } };
            Assert.Equal(0, (await privacy.PostWithdrawalAgreement(revoke)).ErrorCode);
            // After revoking, both agreements need signing again.
            Assert.All(privacy.PostQueryAgreement(query).SignInfo, item => Assert.True(item.NeedSign));
        }

        /// <summary>
        /// A UI thread's context: what is posted to it waits while the thread is blocked in a call.
        /// </summary>
        private sealed class BlockedUiContext : System.Threading.SynchronizationContext
        {
            /// <summary>
            /// Dropping each posted callback means a continuation captured on this context never
            /// runs. A blocking wait on such a continuation would hang.
            /// </summary>
            public override void Post(System.Threading.SendOrPostCallback d, object state)
            {
            }
        }

        [Fact]
        public void PrivacyPostCalledOnTheUiThreadCompletes()
        {
            QueryAgreementRequest query = new QueryAgreementRequest { AgrInfo = new List<ConsumerAgreementQueryCondition> { new ConsumerAgreementQueryCondition { AgrType = 930, Country = "CN" } } };
            QueryAgreementResponse answer = null;
            System.Threading.Thread ui = new System.Threading.Thread(() =>
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new BlockedUiContext());
                answer = PrivacyService.Instance.PostQueryAgreement(query);
            }) { IsBackground = true };
            ui.Start();

            // The 20-second Join turns a hang into a failed test instead of a stalled run.
            Assert.True(ui.Join(TimeSpan.FromSeconds(20)));
            Assert.True(answer.SignInfo.Single().NeedSign);
        }

        [Fact]
        public async Task DeviceUpdateIsOfferedForAnOlderVersionOnly()
        {
            // versions.json gives the device's answer: version 2.1.0 of 1024 bytes.
            Put("versions.json", "{\"GetHDCUpdateVersion\":{\"updateVersion\":\"2.1.0\",\"updateSize\":1024,\"updateDetails\":\"fixes\",\"updatePath\":\"http://127.0.0.1/hdc.bin\"}}");

            // An older version (2.0.5) gets the offer with code 0.
            VersionDataEntify offer = await SetHDCService.Instance.GetHDCVersionAsync("2.0.5");
            Assert.Equal(0, offer.Code);
            Assert.Equal("2.1.0", offer.Data.UpdateVersion);
            Assert.Equal(1024, offer.Data.UpdateSize);
            // The offered version itself gives code 1 and no offer.
            Assert.Equal(1, (await SetHDCService.Instance.GetHDCVersionAsync("2.1.0")).Code);
            // As HDCUpgradeHandler asks with the settings table's default hdcVersion.
            Assert.Equal("2.1.0", (await SetHDCService.Instance.GetHDCVersionAsync("0")).Data.UpdateVersion);

            device.Dispose();
            // With the device stopped, the code is 2.
            Assert.Equal(2, (await SetHDCService.Instance.GetHDCVersionAsync("2.0.5")).Code);
        }

        [Fact]
        public void DeviceAgreementPageIsDownloaded()
        {
            Put("html/copyright.html", "<html>terms</html>");

            // Data is the web response, and its stream holds the page.
            var page = DownHDCService.Instance.HDCDownLoadAgreement();
            Assert.Equal(0, page.Code);
            using (StreamReader reader = new StreamReader(page.Data.GetResponseStream()))
            {
                Assert.Equal("<html>terms</html>", reader.ReadToEnd());
            }

            File.Delete(Path.Combine(folder, "html/copyright.html"));
            // Once the page is removed, the HTTP status 404 comes back as the code.
            Assert.Equal(404, DownHDCService.Instance.HDCDownLoadAgreement().Code);
        }

        [Fact]
        public void FileWithBracesInItsNameIsDownloaded()
        {
            // The braces must reach the device unchanged; /file/ maps to the personal folder.
            Put("personal/notes {v2}.txt", "draft");

            // The download uses the data session and token, not the control pair.
            var file = DownHDCService.Instance.HDCDownLoad(new DownRequest { FilePath = "/file/notes {v2}.txt", Cookie = device.DataSession, Token = device.DataToken });
            Assert.Equal(0, file.Code);
            using (StreamReader reader = new StreamReader(file.Data.GetResponseStream()))
            {
                Assert.Equal("draft", reader.ReadToEnd());
            }
        }

        [Fact]
        public async Task UploadSendsTheCommentWhole()
        {
            // Port 0 takes any free port. A raw listener instead of the device captures the exact
            // request line.
            TcpListener upload = new TcpListener(IPAddress.Loopback, 0);
            upload.Start();
            CommonContext.Current.HDCConnectInfo.DataHttpUrl = "http://127.0.0.1:" + ((IPEndPoint)upload.LocalEndpoint).Port + "/";
            // The upload is not awaited yet, since the listener has to accept its connection
            // first.
            Task<UploadResponse> sent = UploadHDCService.Instance.Upload(new UploadRequest { Comment = "sea & sun = summer", SrcPath = "/a.jpg" }, new byte[] { 1 }, new TranUploadEntify { Size = 1, FileName = "a.jpg", FilePath = "/file/" });

            string requestLine;
            using (TcpClient client = await upload.AcceptTcpClientAsync())
            {
                // Only the first line, method then target then protocol, is read. Closing the
                // client ends the exchange, and the task's result is never checked.
                requestLine = await new StreamReader(client.GetStream()).ReadLineAsync();
            }

            upload.Stop();
            await sent;
            // The target is resolved against a base URI so its query can be parsed. Getting the
            // comment back whole shows & and = were percent-encoded, not taken as separators.
            Assert.Equal("sea & sun = summer", System.Web.HttpUtility.ParseQueryString(new Uri(new Uri("http://127.0.0.1"), requestLine.Split(' ')[1]).Query)["comment"]);
        }

        [Fact]
        public void AppUpdatePackageIsDownloadedWithoutADeviceSession()
        {
            Directory.CreateDirectory(Path.Combine(folder, "update"));
            // The server serves this file from the device folder under update/.
            File.WriteAllBytes(Path.Combine(folder, "update", "MemoSpaceSetup.exe"), new byte[] { 77, 90, 1, 2, 3 });
            string target = Path.Combine(TestEnvironment.Root, "updata-" + Guid.NewGuid().ToString("N"));

            // As AppUpdateInfoViewModel downloads the offer into its folder.
            Assert.Equal(0, DllUpdateMemospace.UpgradeDownLoad(device.Url + "update/MemoSpaceSetup.exe", target + "\\", "11.2.0.100"));
            Assert.Equal(new byte[] { 77, 90, 1, 2, 3 }, File.ReadAllBytes(Path.Combine(target, "MemoSpaceSetup.exe")));
            // After a complete download only the file under its URL's name remains; the partial
            // .crdownload name is gone.
            Assert.False(File.Exists(Path.Combine(target, "MemoSpaceSetup.crdownload")));
        }

        [Fact]
        public async Task DeviceInfoReportsTheCapacity()
        {
            // As DeviceServer fills MainContext.Current.DeviceInfo.
            var info = await DeviceHDCService.Instance.DiskBasicDeviceInfo();
            // Checks only that some capacity is reported.
            Assert.True(info.TotalSize > 0);
        }
    }
}
