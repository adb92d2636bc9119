using DeviceStandIn;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using Recreation.CommonLibrary.SDK;
using Recreation.EntitiesLibrary.Setting;
using Recreation.ServiceClientLibrary;
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Recreation.Tests
{
    /// <summary>
    /// The update service (device update offer, package download) and the device's capacity,
    /// as the app asks for them, against the device stand-in.
    /// </summary>
    [Collection("Database")]
    public class UpdateServiceTests : IDisposable
    {
        private readonly string folder;

        private readonly DeviceServer device;

        public UpdateServiceTests()
        {
            device = TestEnvironment.StartDevice(out folder);
            CommonContext.Current.CommunicationType = CommunicationType.LocalNetwork;
            CommonContext.Current.HDCConnectInfo = new HDCConnectInfoModel { HttpUrl = device.Url, DataHttpUrl = device.Url, Session = device.Session, Token = device.Token, DataSession = device.DataSession, DataToken = device.DataToken };
            Directory.CreateDirectory(CommonContext.CommonPathItem.DBAppSettingPath);
            WindowsAPIHelper.WriteIniString("server", "cloudUrl", device.Url, Path.Combine(CommonContext.CommonPathItem.DBAppSettingPath, "memosystem.ini"));
        }

        public void Dispose()
        {
            device.Dispose();
        }

        [Fact]
        public async Task DeviceUpdateIsOfferedForTheDefaultVersionZero()
        {
            File.WriteAllText(Path.Combine(folder, "versions.json"), "{\"GetHDCUpdateVersion\":{\"updateVersion\":\"2.1.0\",\"updateSize\":1024,\"updateDetails\":\"fixes\",\"updatePath\":\"http://127.0.0.1/hdc.bin\"}}");

            // As HDCUpgradeHandler asks with the settings table's default hdcVersion.
            VersionDataEntify offer = await SetHDCService.Instance.GetHDCVersionAsync("0");
            Assert.Equal(0, offer.Code);
            Assert.Equal("2.1.0", offer.Data.UpdateVersion);
        }

        [Fact]
        public void AppUpdatePackageIsDownloadedWithoutADeviceSession()
        {
            Directory.CreateDirectory(Path.Combine(folder, "update"));
            File.WriteAllBytes(Path.Combine(folder, "update", "MemoSpaceSetup.exe"), new byte[] { 77, 90, 1, 2, 3 });
            string target = Path.Combine(TestEnvironment.Root, "updata-" + Guid.NewGuid().ToString("N"));

            // As AppUpdateInfoViewModel downloads the offer into its folder.
            Assert.Equal(0, DllUpdateMemospace.UpgradeDownLoad(device.Url + "update/MemoSpaceSetup.exe", target + "\\", "11.2.0.100"));
            Assert.Equal(new byte[] { 77, 90, 1, 2, 3 }, File.ReadAllBytes(Path.Combine(target, "MemoSpaceSetup.exe")));
            Assert.False(File.Exists(Path.Combine(target, "MemoSpaceSetup.crdownload")));
        }

        [Fact]
        public async Task DeviceInfoReportsTheCapacity()
        {
            // As DeviceServer fills MainContext.Current.DeviceInfo.
            var info = await DeviceHDCService.Instance.DiskBasicDeviceInfo();
            Assert.True(info.TotalSize > 0);
        }
    }
}
