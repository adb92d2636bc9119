/*
 * Declares two calls into AppUpGradeSDK.dll: one queries for an upgrade through a callback, and
 * one downloads a package given a URL, a target path and a version name. Both return an int
 * status. The classes below hold upgrade data read from JSON with Newtonsoft.
 */
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    public class DllUpdateMemospace
    {

        /// <summary>
        /// 查询升级
        /// </summary>
        /// <param name="pfun"></param>
        /// <returns></returns>
        [DllImport("AppUpGradeSDK.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetUpgradeInfo(GetUpgradeWithCallback pfun);

        /// <summary>
        /// 下载安装包
        /// </summary>
        [DllImport("AppUpGradeSDK.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UpgradeDownLoad(string downloadUrl, string path, string versionName);
    }

    /// <summary>
    /// Each property is bound to its JSON key by JsonProperty, so the C# names can differ from the
    /// keys, as with "downurl" and "emergencychannel".
    /// </summary>
    public class UpdateAppInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("appid")]
        public string Appid { get; set; }
        [JsonProperty("releaseDate")]
        public string ReleaseDate { get; set; }
        [JsonProperty("versionCode")]
        public string VersionCode { get; set; }
        [JsonProperty("pkgName")]
        public string PkgName { get; set; }
        [JsonProperty("icon")]
        public string Icon { get; set; }
        [JsonProperty("downurl")]
        public string DownUrl { get; set; }
        /// <summary>
        /// Unlike the other fields, this is read as a number, so the JSON value must be numeric.
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }
        [JsonProperty("hash")]
        public string Hash { get; set; }
        [JsonProperty("versionName")]
        public string VersionName { get; set; }
        [JsonProperty("newFeatures")]
        public string NewFeatures { get; set; }
        [JsonProperty("detailId")]
        public string DetailId { get; set; }

        [JsonProperty("emergencychannel")]
        public string EmergencyChannel { get; set; }

    }

    /// <summary>
    /// Its properties have no JsonProperty, so Newtonsoft matches JSON keys to the property names
    /// themselves, ignoring case when reading.
    /// </summary>
    public class ReturnUpdate
    {
        public int RtnCode { get; set; }
        public UpdateAppInfo UpdateAppInfo { get; set; }
    }

}
