/*
 * Runs the app's service classes against real SQLite files. Each business-database test first
 * calls NewBusinessDb, which points the shared static SystemSetting.FileDefaultPath at a new
 * folder and has SysInitService create the tables there, so later service calls and SQLiteDBHelper
 * queries use that database. The status, agreement and device-binding tests work through
 * SQLiteDbHelperThis and ThisSettingService instead, and they use new GUID account names so their
 * rows stay apart. The URL test changes shared CommonContext state and puts it back in finally.
 * Because the tests are in the "Database" xUnit collection, they do not run in parallel with other
 * tests that touch the same statics.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.EntitiesLibrary.App.dto;
using Recreation.EntitiesLibrary.Setting;
using Recreation.EntitiesLibrary.Transmit;
using Recreation.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Recreation.Tests
{
    /// <summary>
    /// The services over the two local databases, as the app calls them.
    /// </summary>
    [Collection("Database")]
    public class ServiceDatabaseTests
    {
        /// <summary>
        /// The rows LoadWindowViewModel.GetTransferMenuSQL writes into t_menu.
        /// </summary>
        private static readonly List<string> MenuRows = new List<string>
        {
            "INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES('e71140aa-3279-41f1-b1e9-fd29c01d3ee8', '', 'Transfer', -3, 'false', 'false', 4)",
            "INSERT INTO t_menu(id, pid, name, menuType, allowAdd, allowContextMenu, sort) VALUES('aec0bf79-b649-4040-8c1f-c1f4c0d36353', 'e71140aa-3279-41f1-b1e9-fd29c01d3ee8', 'Transfer list', -301, 'false', 'false', 15)",
        };

        /// <summary>
        /// Points the business database at a new account/device folder and creates its tables,
        /// as LoadWindowViewModel.InitDBSetting does.
        /// </summary>
        private static string NewBusinessDb()
        {
            // A new GUID folder for each call gives every test an empty database, so tests do not
            // see each other's rows; the test class uses no teardown, so old folders stay in
            // place.
            SystemSetting.FileDefaultPath = Path.Combine(CommonContext.CommonPathItem.DBServicePath, Guid.NewGuid().ToString("N"), "SN1");
            // The two MenuRows are the only rows written into t_menu, which is why the menu test
            // expects exactly one root with one child.
            SysInitService.Instance.InitBusinessDB(MenuRows);
            // The folder is returned so the encryption test can find MemoSpace.db on disk.
            return SystemSetting.FileDefaultPath;
        }

        [Fact]
        public void BusinessTablesAreCreatedWithTheirSeedRows()
        {
            NewBusinessDb();

            foreach (string table in new[] { "t_Album", "t_AlbumBackup", "t_AllAsset", "t_DownInfo", "t_HDCData", "t_IncConfig", "t_menu", "t_SystemSettingConfig", "t_UploadInfo" })
            {
                // GetSingle returns the first cell as a string, so each table that exists gives
                // "1" from sqlite_master, and a missing table gives "0".
                Assert.Equal("1", SQLiteDBHelper.GetSingle("select count(0) from sqlite_master where type='table' and name='" + table + "'"));
            }

            // Initialisation seeds t_IncConfig with a row named RowId whose counter starts at 0.
            Assert.Equal("0", SQLiteDBHelper.GetSingle("select RowId from t_IncConfig where Name='RowId'"));
            // A new database starts with exactly one settings row, which the settings service
            // reads and updates.
            Assert.Equal("1", SQLiteDBHelper.GetSingle("select count(0) from t_SystemSettingConfig"));
        }

        [Fact]
        public async Task SettingsAreReadAndUpdated()
        {
            NewBusinessDb();
            SettingService service = new SettingService();

            // The call is synchronous despite its Async suffix. The asserts check the defaults of
            // a new database: update detection on, sync off, and a default path filled in.
            SetDataEntify settings = service.GetSetDatasAsync();
            Assert.True(settings.IsAutoDetectUpdate);
            Assert.False(settings.IsOpenSync);
            Assert.False(string.IsNullOrEmpty(settings.DefaultPath));

            settings.SyncPath = "/home/user/Home Storage";
            settings.IsOpenSync = true;
            // Each update returns the number of rows changed, which is 1 because the table holds a
            // single settings row.
            Assert.Equal(1, await service.UpdateSetDataAsync(settings));
            // This call passes only sync flags and a null SyncPath. The later read still returns
            // the SyncPath saved just before, so this update leaves that column unchanged.
            Assert.Equal(1, await service.UpdateBySyncInitAsync(new SetDataEntify { IsOpenSync = true, SyncIsInit = true, SyncIsAutoBoot = false }));

            SetDataEntify again = service.GetSetDatasAsync();
            Assert.Equal("/home/user/Home Storage", again.SyncPath);
            Assert.True(again.IsOpenSync);
            Assert.True(again.SyncIsInit);
        }

        [Fact]
        public void MenuTreeIsAssembledFromTheMenuRows()
        {
            NewBusinessDb();

            // Assert.Single fails unless QueryMenus nests the child under the root. The root row
            // has an empty pid, so it is the only top-level entry.
            TreeModel root = Assert.Single(new MenuService().QueryMenus());

            Assert.Equal("Transfer", root.Name);
            Assert.Equal(-3, (int)root.MenuType);
            TreeModel child = Assert.Single(root.Children);
            Assert.Equal("Transfer list", child.Name);
            Assert.Equal(-301, (int)child.MenuType);
            // The child is linked to the root because its pid equals the root's id.
            Assert.Equal(root.Id, child.Pid);
        }

        [Fact]
        public async Task TransferListsKeepLargeSizesAndDropCancelledItemsUntilRestored()
        {
            NewBusinessDb();
            TranDownService downloads = new TranDownService();
            // Size is 5 GiB (5368709120) and DownSize is 3 GiB (3221225472), both above
            // int.MaxValue (2147483647). The round trip therefore only passes if both are stored
            // and read back as 64-bit values. MTime is a millisecond timestamp.
            TranDownEntify big = new TranDownEntify { Id = "d1", FileName = "movie.mkv", Size = 5L * 1024 * 1024 * 1024, DownSize = 3L * 1024 * 1024 * 1024, MTime = 1700000000000 };

            Assert.Equal(1, await downloads.InSqlDataAsync(big));
            TranDownEntify stored = Assert.Single(await downloads.GetFtpDatasAsync());
            Assert.Equal(big.Size, stored.Size);
            Assert.Equal(big.DownSize, stored.DownSize);
            Assert.Equal(1700000000000, stored.MTime);

            // After cancelling, the item disappears from GetFtpDatasAsync, and restoring it brings
            // it back.
            Assert.Equal(1, await downloads.CancelDataAsync(stored));
            Assert.Empty(await downloads.GetFtpDatasAsync());
            Assert.Equal(1, await downloads.RestoresDataAsync(stored));
            Assert.Single(await downloads.GetFtpDatasAsync());

            TranUploadService uploads = new TranUploadService();
            Assert.Equal(1, await uploads.InSqlDataAsync(new TranUploadEntify { Id = "u1", FileName = "photo.jpg", Size = 4096, UploadSize = 1024 }));
            TranUploadEntify upload = Assert.Single(await uploads.GetSqlDatasAsync());
            Assert.Equal(1024, upload.UploadSize);
        }

        [Fact]
        public void TheBoundDeviceIsKeptPerAccountAndPerBusinessDb()
        {
            NewBusinessDb();
            // The device-binding table is created before ThisSettingService is used.
            SysInitService.Instance.InitThisSettingDB();
            ThisSettingService devices = new ThisSettingService();
            string account = Guid.NewGuid().ToString("N");

            Assert.Equal(1, devices.UpdateInfo(new ThisSettingServiceEntify { Name = account, DeviceSN = "SN-A", DevId = "dev-a", FilePath = "/data/a", IsStart = true }));
            // A second device for the same account is accepted, and GetInfo without a serial
            // number then returns the most recently bound one, SN-B.
            Assert.Equal(1, devices.UpdateInfo(new ThisSettingServiceEntify { Name = account, DeviceSN = "SN-B", DevId = "dev-b", FilePath = "/data/b", IsStart = true }));
            Assert.Equal("SN-B", devices.GetInfo(account).DeviceSN);
            // Here CreateTime must be larger than int.MaxValue, so it is kept at a scale (such as
            // milliseconds) that needs a 64-bit field.
            Assert.True(devices.GetInfo(account).CreateTime > int.MaxValue);

            // Saving SN-A again for the same account updates its row, so the new DevId can be
            // found both by account and by DevId.
            Assert.True(devices.UpdateInfo(new ThisSettingServiceEntify { Name = account, DeviceSN = "SN-A", DevId = "dev-a2", FilePath = "/data/a", IsStart = true }) > 0);
            Assert.Equal("dev-a2", devices.GetInfo(account).DevId);
            Assert.Equal("SN-A", devices.GetInfoByDevId("dev-a2").DeviceSN);
            Assert.True(devices.Delete("SN-B", account));
            Assert.Null(devices.GetInfo(account, "SN-B"));

            HDCService hdc = new HDCService();
            // Both devices are added as started, and GetStartInfo reports the last one added.
            // StartHDC then moves the started mark to SN-A.
            Assert.Equal(1, hdc.AddHDCAsync(new HDCDataEntify { DevId = "dev-a", DeviceSN = "SN-A", IsStart = true, Status = "online" }));
            Assert.Equal(1, hdc.AddHDCAsync(new HDCDataEntify { DevId = "dev-b", DeviceSN = "SN-B", IsStart = true, Status = "online" }));
            Assert.Equal("SN-B", hdc.GetStartInfo().DeviceSN);
            Assert.True(hdc.StartHDC("SN-A") > 0);
            Assert.Equal("SN-A", hdc.GetStartInfo().DeviceSN);
            Assert.Equal("dev-b", hdc.GetInfo("dev-b").DevId);
        }

        [Fact]
        public void StartingADeviceIsReportedAndLeavesOnlyItStartedInItsAccount()
        {
            NewBusinessDb();
            HDCService hdc = new HDCService();
            Assert.Equal(1, hdc.AddHDCAsync(new HDCDataEntify { DevId = "dev-a", DeviceSN = "SN-A", IsStart = true }));
            // Adding the same DevId twice still reports one affected row each time.
            Assert.Equal(1, hdc.AddHDCAsync(new HDCDataEntify { DevId = "dev-a", DeviceSN = "SN-A", IsStart = true }));
            Assert.Equal(1, hdc.AddHDCAsync(new HDCDataEntify { DevId = "dev-b", DeviceSN = "SN-B", IsStart = true }));
            // StartHDC with false stops SN-B. GetStartInfo then returns null, so no other device
            // was still marked started after the later add.
            Assert.Equal(1, hdc.StartHDC("SN-B", false));
            Assert.Null(hdc.GetStartInfo());

            SysInitService.Instance.InitThisSettingDB();
            ThisSettingService devices = new ThisSettingService();
            string first = Guid.NewGuid().ToString("N");
            string second = Guid.NewGuid().ToString("N");
            devices.UpdateInfo(new ThisSettingServiceEntify { Name = first, DeviceSN = first + "A", DevId = "a", IsStart = true });
            devices.UpdateInfo(new ThisSettingServiceEntify { Name = first, DeviceSN = first + "B", DevId = "b", IsStart = true });
            devices.UpdateInfo(new ThisSettingServiceEntify { Name = second, DeviceSN = second + "C", DevId = "c", IsStart = true });
            // Within one account, binding B as started replaced A as the account's device. The
            // second account is not affected.
            Assert.Equal(first + "B", devices.GetInfo(first).DeviceSN);
            Assert.Equal(1, devices.UpdateInfo(new ThisSettingServiceEntify { Name = second, DeviceSN = second + "C", DevId = "c", IsStart = true }));
            Assert.Equal(1, devices.UpdateInfo(new ThisSettingServiceEntify { Name = first, DeviceSN = first + "B", DevId = "b", IsStart = false }));
            // Clearing IsStart on the account's only started device leaves GetInfo with nothing to
            // return, while the second account keeps its device.
            Assert.Null(devices.GetInfo(first));
            Assert.Equal(second + "C", devices.GetInfo(second).DeviceSN);
        }

        [Fact]
        public async Task UploadsAreSavedInTheirOwnTableAndCancelledOnesRestored()
        {
            NewBusinessDb();
            // Dropping the table that InitBusinessDB made lets CreateSqlUploadTable be checked
            // creating it from nothing.
            SQLiteDBHelper.ExecuteSql("drop table t_UploadInfo");
            TranUploadService uploads = new TranUploadService();
            Assert.True(uploads.CreateSqlUploadTable());
            TranUploadEntify upload = new TranUploadEntify { Id = "u1", FileName = "photo.jpg", Size = 4096 };
            Assert.Equal(1, await uploads.InSqlDataAsync(upload));
            upload.UploadSize = 1024;
            Assert.Equal(1, await uploads.UploadSizeAsync(upload));

            Assert.Equal(1, await uploads.CancelUpDataAsync(upload));
            Assert.Empty(await uploads.GetSqlDatasAsync());
            Assert.Equal(1, await uploads.RestoresUpDataAsync(upload));
            // The batch cancel and restore count one affected row for the single item in the
            // collection.
            Assert.Equal(1, await uploads.CancelUpDatasAsync(new ObservableCollection<TranUploadEntify> { upload }));
            Assert.Equal(1, await uploads.RestoresUpDatasAsync(new ObservableCollection<TranUploadEntify> { upload }));
            // The UploadSize saved by UploadSizeAsync survives the cancel and restore cycle.
            Assert.Equal(1024, Assert.Single(await uploads.GetSqlDatasAsync()).UploadSize);
        }

        [Fact]
        public void AppStatusIsWrittenOnceAndUpdated()
        {
            StatusService status = new StatusService();

            // The arguments map to IsStart, ViewType and ProHwnd. The second call overwrites the
            // first, so t_StatusConfig holds one row with the later values.
            Assert.Equal(1, status.UpdateStatus(true, 2, 4242));
            Assert.Equal(1, status.UpdateStatus(false, 1, 77));

            StatusConfigEntify info = status.GetInfo();
            Assert.False(info.IsStart);
            Assert.Equal(1, info.ViewType);
            Assert.Equal(77, info.ProHwnd);
            Assert.Single(SQLiteDbHelperThis.QueryList("select * from t_StatusConfig"));
        }

        [Fact]
        public void PrivacyConsentAndImprovementPlanAreRecorded()
        {
            ClientAgreementService agreements = new ClientAgreementService();
            // Both agreement tables are created before they are written; the test relies on that
            // call being repeatable.
            agreements.CreateTableForClientArgeement();
            agreements.CreateTableForClientImprovement();
            long signedAt = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            Assert.Equal(1, agreements.UpdateInfo(new ClientAgreementEntity { IsAgree = true, ClientSignTime = signedAt, UserAgreementUrl = "u", PrivacyAgreementUrl = "p" }));
            // A second consent replaces the first rather than adding a row, so GetInfo returns the
            // later flag and sign time.
            Assert.Equal(1, agreements.UpdateInfo(new ClientAgreementEntity { IsAgree = false, ClientSignTime = signedAt + 1, UserAgreementUrl = "u", PrivacyAgreementUrl = "p" }));
            Assert.Single(SQLiteDbHelperThis.QueryList("select * from t_ClientAgreement"));
            Assert.False(agreements.GetInfo().IsAgree);
            Assert.Equal(signedAt + 1, agreements.GetInfo().ClientSignTime);

            string user = Guid.NewGuid().ToString("N");
            // A user who never signed the improvement plan reads as false. Each later sign
            // overwrites that user's answer.
            Assert.False(agreements.ClientImprovementResult(user));
            agreements.SignClientImprovement(user, true);
            Assert.True(agreements.ClientImprovementResult(user));
            agreements.SignClientImprovement(user, false);
            Assert.False(agreements.ClientImprovementResult(user));
        }

        [Fact]
        public void NamedParametersBindByNameWhateverTheirCaseOrPrefix()
        {
            NewBusinessDb();

            // The parameter "isstart" binds to @IsStart without its prefix and whatever its case.
            // "@DevId" fills both @devid and @DEVID. The quoted '@x' is a literal and stays text.
            Assert.Equal(1, SQLiteDBHelper.ExecuteSql("insert into t_HDCData(IsStart,DevId,Status,DeviceSN) values (@IsStart,@devid,'@x',@DEVID)",
                new SQLiteParameter("isstart", true), new SQLiteParameter("@DevId", "d1")));

            Dictionary<string, string> row = Assert.Single(SQLiteDBHelper.QueryList("select * from t_HDCData"));
            // A boolean true is stored and read back as "1".
            Assert.Equal("1", row["IsStart"]);
            Assert.Equal("d1", row["DevId"]);
            Assert.Equal("@x", row["Status"]);
            Assert.Equal("d1", row["DeviceSN"]);
        }

        [Fact]
        public void RequestsGoToTheControlOrDataAddressOfTheLinkInUse()
        {
            // CommonContext.Current is shared, so the connection info is saved here and put back
            // in finally.
            HDCConnectInfoModel saved = CommonContext.Current.HDCConnectInfo;
            CommonContext.Current.HDCConnectInfo = new HDCConnectInfoModel { HttpUrl = "http://device.test", HttpsUrl = "https://device.test/", DataHttpUrl = "http://device.test:81/", DataHttpsUrl = "https://device.test:444/" };
            CommonContext.Current.LocalHttpUrl = "http://localhost:7001/";
            CommonContext.Current.LocalDataUrl = "http://localhost:7002/";
            try
            {
                CommonContext.Current.CommunicationType = CommunicationType.LocalNetwork;
                // On the local network the path is joined to the device's own address with a
                // single slash, whether or not the base ends in one or the path starts with one.
                // File and StreamData requests go to the data address instead.
                Assert.Equal("http://device.test/filesvc/files", HttpHelper.GetApiUrl("filesvc/files"));
                Assert.Equal("http://device.test:81/download", HttpHelper.GetApiUrl("download", RequestDataType.File));
                // In safe mode the https control and data addresses are used in place of the http
                // ones.
                CommonContext.Current.HDCConnectInfo.SafeMode = (int)SafeMode.Safe;
                Assert.Equal("https://device.test/access/heartBeat", HttpHelper.GetApiUrl("/access/heartBeat", RequestDataType.JSON));
                Assert.Equal("https://device.test:444/download", HttpHelper.GetApiUrl("download", RequestDataType.StreamData));

                CommonContext.Current.CommunicationType = CommunicationType.RemoteInternet;
                // On a remote link the requests go to the local addresses, the control one for
                // plain calls and the data one for ImagePath.
                Assert.Equal("http://localhost:7001/filesvc/files", HttpHelper.GetApiUrl("filesvc/files"));
                Assert.Equal("http://localhost:7002/download", HttpHelper.GetApiUrl("download", RequestDataType.ImagePath));
            }
            finally
            {
                CommonContext.Current.CommunicationType = CommunicationType.LocalNetwork;
                CommonContext.Current.HDCConnectInfo = saved;
            }
        }

        [Fact]
        public void TheEncryptedDatabaseOpensAgainWithItsStoredKeyOnly()
        {
            string folder = NewBusinessDb();
            Assert.Equal(1, SQLiteDBHelper.ExecuteSql("update t_SystemSettingConfig set syncPath=@syncPath", new SQLiteParameter("@syncPath", "kept")));
            // A plain SQLite file starts with the 15 ASCII bytes "SQLite format 3", so a different
            // header shows the file is encrypted.
            byte[] header = File.ReadAllBytes(Path.Combine(folder, "MemoSpace.db")).Take(15).ToArray();
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(header));

            // Releasing the pool closes the open connections, so the next read has to open the
            // file again with its stored key.
            DBPool.Release();
            Assert.Equal("kept", new SettingService().GetSetDatasAsync().SyncPath);

            // This deletes the file named by DBHelper.MemoName from the folder before the database
            // is opened again.
            File.Delete(string.Format("{0}\\{1}", folder, DBHelper.MemoName));
            DBPool.Release();
            DBHelper withNewKey = new DBHelper(Path.Combine(folder, "MemoSpace.db"), "MemoSpace");
            // The new helper first fails Check, then Recovery makes the file usable, and Check
            // passes afterwards.
            Assert.False(withNewKey.Check());
            Assert.True(withNewKey.Recovery());
            Assert.True(withNewKey.Check());
            withNewKey.Close();
        }
    }
}
