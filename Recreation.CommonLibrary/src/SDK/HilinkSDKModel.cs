/*
 * JSON data models that Newtonsoft.Json binds to the payloads HilinkSDK gets from native
 * callbacks. Each JsonProperty attribute names the exact key a member reads from or writes to.
 * PushGeneralInfoModel nests ServicesData, then UserServiceData, then UserInfoData to reach the
 * user of a file-change push. BodyModel carries device-status pushes, and PushHdcConnectInfo with
 * its Encrypted part carries the connect-info reply. HdcDeviceInfo is not parsed directly:
 * HilinkSDK builds it from HdcDeviceInfoSDK, transforming several values on the way.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// Groups service-id strings as compile-time constants; because they are const, their values
    /// are copied into calling assemblies when those compile, so changing one requires rebuilding
    /// those callers.
    /// </summary>
    public class ServiceId
    {
        public const string DiskChange = "diskChange";

        public const string RepairMode = "repairModeSwitch";

        public const string Restore = "restore";

        public const string Format = "format";
    }

    /// <summary>
    /// Innermost level of a file-change push; PushFileChangeServiceFun compares User, ignoring
    /// case, with the connected HDC user and with "public_user".
    /// </summary>
    public class UserInfoData
    {
        [JsonProperty("user")]
        public string User { get; set; }

    }

    /// <summary>
    /// Middle level of a file-change push; the file-change handler reads only Data and skips the
    /// entry when Data is null.
    /// </summary>
    public class UserServiceData
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("data")]
        public UserInfoData Data { get; set; }

        [JsonProperty("requestId")]
        public string RequestId { get; set; }

    }

    /// <summary>
    /// One entry of a push's "services" array; entries whose Data or Data.Data is null are skipped
    /// rather than failing the whole push.
    /// </summary>
    public class ServicesData
    {
        [JsonProperty("data")]
        public UserServiceData Data { get; set; }

        [JsonProperty("sid")]
        public string Sid { get; set; }

        [JsonProperty("ts")]
        public string Ts { get; set; }

    }

    /// <summary>
    /// Top-level fileChange payload; it is rejected with Fail when Services is null or empty or
    /// DevId is empty, and ignored with Success when DevId differs, case-insensitively, from the
    /// connected HDC device.
    /// </summary>
    public class PushGeneralInfoModel
    {
        [JsonProperty("devId")]
        public string DevId { get; set; }

        [JsonProperty("gatewayId")]
        public string GatewayId { get; set; }

        [JsonProperty("services")]
        public List<ServicesData> Services { get; set; }
    }

    /// <summary>
    /// Disk-change payload whose keys are PascalCase, unlike the camelCase keys of the other models
    /// here.
    /// </summary>
    public class DiskStatusModel
    {
        [JsonProperty("ErrorCode")]
        public int ErrorCode { get; set; }

        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("DiskChangeInfo")]
        public List<DiskStatusInfo> DiskChangeInfo { get; set; }
    }

    /// <summary>
    /// Per-slot disk entry; IsExist and EventType arrive as plain integers, and UsedSize and
    /// TotalSize are int, so they cannot hold values above 2,147,483,647.
    /// </summary>
    public class DiskStatusInfo
    {
        [JsonProperty("Slot")]
        public int Slot { get; set; }

        [JsonProperty("Sn")]
        public string Sn { get; set; }

        [JsonProperty("IsExist")]
        public int IsExist { get; set; }

        [JsonProperty("EventType")]
        public int EventType { get; set; }

        [JsonProperty("UsedSize")]
        public int UsedSize { get; set; }

        [JsonProperty("TotalSize")]
        public int TotalSize { get; set; }
    }

    /// <summary>
    /// Newtonsoft fills private members marked with JsonProperty, so deserialization populates
    /// header and body even though they are readable only inside this class.
    /// </summary>
    public class DeviceStatusInfoModel
    {
        [JsonProperty("header")]
        private HeaderModel HeaderModel { get; set; }

        [JsonProperty("body")]
        private BodyModel BodyModel { get; set; }
    }

    public class HeaderModel
    {
        [JsonProperty("notifyType")]
        public string NotifyType { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("timestamp")]
        public string Timestamp { get; set; }
    }

    /// <summary>
    /// Body of device-status and deletion pushes; PushDeviceStatusFun parses the decoded message
    /// straight into this type and then overwrites Sid with the callback's sid before raising
    /// HDCRemoveEventChanged.
    /// </summary>
    public class BodyModel
    {
        [JsonProperty("sid")]
        public string Sid { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        [JsonProperty("devId")]
        public string DevId { get; set; }

        [JsonProperty("gatewayId")]
        public string GatewayId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("homeName")]
        public string HomeName { get; set; }

        [JsonProperty("devices")]
        public List<DevicesModel> Devices { get; set; }

        /// <summary>
        /// "devIds" binds to a single DevicesModel object, whereas "devices" binds to a list.
        /// </summary>
        [JsonProperty("devIds")]
        public DevicesModel DevIds { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("homeId")]
        public string HomeId { get; set; }
    }

    public class DevicesModel
    {
        [JsonProperty("devId")]
        public string DevId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("homeId")]
        public string HomeId { get; set; }

        [JsonProperty("memberId")]
        public string MemberId { get; set; }

        [JsonProperty("devInfo")]
        public DevInfoModel DevInfo { get; set; }
    }

    public class DevInfoModel
    {
        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }

        [JsonProperty("sn")]
        public string Sn { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }
    }

    /// <summary>
    /// Connect-info reply parsed in DeviceInfoCallback; GetHdcConnectInfo counts an attempt as
    /// successful only when MatchId is non-empty. Public fields marked with JsonProperty bind the
    /// same way properties do.
    /// </summary>
    public class PushHdcConnectInfo
    {
        [JsonProperty("algorithm")]
        public string Algorithm;

        [JsonProperty("chain")]
        public string Chain;

        [JsonProperty("curve")]
        public string Curve;

        [JsonProperty("code")]
        public int Code;

        [JsonProperty("encrypted")]
        public PushHdcConnectInfoEncrypted Encrypted;

        [JsonProperty("keyId")]
        public string KeyId;

        [JsonProperty("matchId")]
        public string MatchId;
    }

    /// <summary>
    /// When this part is present, DeviceInfoCallback overwrites Sid with the callback's sid after
    /// parsing. Similarly named keys such as "https_url" and "httpsUrlData" are distinct and fill
    /// separate members.
    /// </summary>
    public class PushHdcConnectInfoEncrypted
    {
        [JsonProperty("sid")]
        public string Sid;

        [JsonProperty("certchallenge")]
        public string CertChallenge;

        [JsonProperty("certIssuer")]
        public string CertIssuer;

        [JsonProperty("devId")]
        public string DevId { get; set; }

        [JsonProperty("httpsUrlData")]
        public string DataHttpsUrl;

        [JsonProperty("httpUrlData")]
        public string DataHttpUrl;

        [JsonProperty("session_data")]
        public string DataSession;

        [JsonProperty("token_data")]
        public string DataToken;

        [JsonProperty("diskCode")]
        public int DiskCode { get; set; }

        [JsonProperty("fileDir")]
        public string FileDir { get; set; }

        [JsonProperty("https_url")]
        public string HttpsUrl;

        [JsonProperty("http_url")]
        public string HttpUrl;

        [JsonProperty("pinCodeStatus")]
        public int PinCodeStatus { get; set; }

        [JsonProperty("RepairMode")]
        public int RepairMode { get; set; }

        [JsonProperty("safeMode")]
        public int SafeMode;

        [JsonProperty("session")]
        public string Session;

        [JsonProperty("status")]
        public int Status;

        [JsonProperty("sysCode")]
        public int SysCode;

        [JsonProperty("token")]
        public string Token;

        [JsonProperty("tunlId")]
        public string TunlId;

        [JsonProperty("user")]
        public string User;

    }

    /// <summary>
    /// Built by GetHDCInfoFun from HdcDeviceInfoSDK rather than parsed directly: DeviceSN receives
    /// the output of GetSHA256HashFromString instead of the raw serial, and DeviceName is decoded
    /// with Convertbase64ToUTF8.
    /// </summary>
    public class HdcDeviceInfo
    {
        [JsonProperty("productType")]
        public string ProductType { get; set; }

        [JsonProperty("productid")]
        public string Productid { get; set; }

        [JsonProperty("productName")]
        public string ProductName { get; set; }

        [JsonProperty("deviceSN")]
        public string DeviceSN { get; set; }

        [JsonProperty("deviceid")]
        public string Deviceid { get; set; }

        /// <summary>
        /// Has no JsonProperty, so it serializes under its own name; GetHDCInfoFun fills it by
        /// passing Deviceid through GetSHA256HashFromString, which keeps both the raw and the
        /// derived id.
        /// </summary>
        public string Deviceid_SHA { get; set; }

        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }

        /// <summary>
        /// GetHDCInfoFun sorts the device list by this string in descending order; for example,
        /// entries with "1" would come before entries with "0".
        /// </summary>
        [JsonProperty("deviceStatus")]
        public string DeviceStatus { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        [JsonProperty("memberGroupStatus")]
        public string MemberGroupStatus { get; set; }

        [JsonProperty("homeType")]
        public string HomeType { get; set; }

        /// <summary>
        /// 是否为当前使用的设备
        /// </summary>
        public bool IsStart { get; set; }
    }
}
