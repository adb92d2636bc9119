using Newtonsoft.Json;
using System;

namespace Recreation.EntitiesLibrary.Transmit.Down
{
    public class DownRequest
    {
        /// <summary>
        /// 文件路径即filejson中path
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        ///文件版本
        /// </summary>
        public string FileVer { get; set; }
        /// <summary>
        /// service协议路径
        /// </summary>
        public string Service { get; set; }

        public string Type { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long Range { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public string Cookie { get; set; }
        /// <summary>
        /// 设备token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 相册标示
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// USB协议路径
        /// </summary>
        public string Usb { get; set; }
    }
}
