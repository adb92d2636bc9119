using System;

namespace Recreation.IService.Models
{
    /// <summary>
    /// 通用返回实体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ResponseBaseModel<T>
    {
        /// <summary>
        /// 返回状态码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 返回数据
        /// </summary>
        public T Data { get; set; }

        public string Version { get; set; }
    }
}
