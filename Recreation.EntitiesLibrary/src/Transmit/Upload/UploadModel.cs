using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Recreation.CommonLibrary.EnumFile;
using Newtonsoft.Json.Converters;

namespace Recreation.EntitiesLibrary.Transmit.Upload
{
    /// <summary>
    /// 预上传请求实体类
    /// </summary>
    public class PreUploadRequest
    {
        /// <summary>
        /// 上传类型
        /// </summary>
        [JsonProperty("uploadType")]
        public int UploadType { get; set; } = 1;
        /// <summary>
        /// 上传设备ID
        /// </summary>
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }
        /// <summary>
        /// 文件列表
        /// </summary>
        [JsonProperty("files")]
        public List<PreUploadRequestInfo> Files { get; set; } = new List<PreUploadRequestInfo>();
    }

    /// <summary>
    /// 预上传文件实体
    /// </summary>
    public class PreUploadRequestInfo
    {
        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("fileSize")]
        public long FileSize { get; set; }
        /// <summary>
        /// 文件id
        /// </summary>
        [JsonProperty("fileId")]
        public long FileId { get; set; }
        /// <summary>
        /// 本地侧文件路径
        /// </summary>
        [JsonProperty("srcPath")]
        public string SrcPath { get; set; }
        /// <summary>
        /// 上传端文件路径
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }
        [JsonProperty("hdcPath")]
        public string HDCPath { get; set; }
        /// <summary>
        /// 文件版本，用于区分编辑后的文件
        /// </summary>
        [JsonProperty("fileVer")]
        public string FileVer { get; set; }
        /// <summary>
        /// 预览
        /// </summary>
        [JsonProperty("viewPath")]
        public string ViewPath { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        [JsonProperty("orientation")]
        public int Orientation { get; set; }
        /// <summary>
        /// 上传会话
        /// </summary>
        [JsonProperty("sessionId")]
        public string SessionId { get; set; }
        /// <summary>
        /// 哈希值
        /// </summary>
        [JsonProperty("hash")]
        public string Hash { get; set; }
        /// <summary>
        /// 上传条目的任务Id
        /// </summary>
        [JsonProperty("taskId")]
        public long TaskId { get; set; }
    }
    /// <summary>
    /// 预上传返回结果实体类
    /// </summary>
    public class PreUploadResponse
    {
        public string Version { get; set; }
        public UploadData Data { get; set; }
        public int Code { get; set; }
        public string Desc { get; set; }
    }
    /// <summary>
    /// 上传返回结果实体
    /// </summary>
    public class UploadData
    {
        public List<PreUploadInfo> FileList { get; set; } = new List<PreUploadInfo>();

    }
    /// <summary>
    /// 预上传呢信息
    /// </summary>
    public class PreUploadInfo
    {
        public string Path { get; set; }
        /// <summary>
        /// 上传条目任务Id
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 文件id
        /// </summary>
        public long FileId { get; set; }
        /// <summary>
        /// 会话id
        /// </summary>
        public string SessionId { get; set; }
        /// <summary>
        /// 偏移 //无需处理，后续可能会使用
        /// </summary>
        public long Offset { get; set; }
        /// <summary>
        /// 上传结果
        /// </summary>
        public UploadOutStatus Status { get; set; }
    }

    /// <summary>
    /// 正式开始上传
    /// </summary>
    public class UploadRequest
    {
        /// <summary>
        /// 文件创建时间
        /// </summary>
        [JsonProperty("ctime")]
        public long CTime { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }
        /// <summary>
        /// 文件最后修改时间
        /// </summary>
        [JsonProperty("mtime")]
        public long MTime { get; set; }
        /// <summary>
        /// 上传端文件路径
        /// </summary>
        [JsonProperty("service")]
        public string Service { get; set; }
        /// <summary>
        /// HarmonyOS USB协议路径
        /// </summary>
        [JsonProperty("usb")]
        public string Usb { get; set; }
        /// <summary>
        /// 编辑文件后的版本，一期对端原图不支持编辑，不需要处理
        /// </summary>
        [JsonProperty("fileVer")]
        public string FileVer { get; set; }
        /// <summary>
        /// 浏览器展示路径
        /// </summary>
        [JsonProperty("category")]
        public string category { get; set; }
        /// <summary>
        /// 文件ID
        /// </summary>
        [JsonProperty("fileId")]
        public long FileId { get; set; }
        /// <summary>
        /// 上传设备ID
        /// </summary>
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }
        /// <summary>
        /// 文件备注
        /// </summary>
        [JsonProperty("comment")]
        public string Comment { get; set; }
        /// <summary>
        /// 客户端类型
        /// </summary>
        [JsonProperty("clientType")]
        public int ClientType { get; set; } = 3;//默认电脑端
        /// <summary>
        /// 上传类型
        /// </summary>
        [JsonProperty("uploadType")]
        public int UploadType { get; set; } = 1;//默认都是正式上传
        /// <summary>
        /// 上传文件源相册
        /// </summary>
        [JsonProperty("sourceAlbum")]
        public int SourceAlbum { get; set; }

        /// <summary>
        /// 本地文件路径
        /// </summary>
        [JsonProperty("srcPath")]
        public string SrcPath { get; set; }
    }

    public class UploadResponse
    {
        public string Version { get; set; }
        public int Code { get; set; }
        public string Desc { get; set; }
        public UploadResponseData Data { get; set; }
    }

    public class UploadResponseData
    {
        /// <summary>
        /// 对应上传请求的path
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 对应上传请求的size
        /// </summary>
        public long Size { get; set; }
    }
}
