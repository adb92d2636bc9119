/*
 * String conversions used across the program: JSON to and from objects, hex text (the link
 * service and the updater hand their JSON over hex-encoded, and paths go to the sync program the
 * same way), SHA-256 ids, numbers and dates that fall back to 0 or MinValue when they don't parse,
 * and re-decoding of SDK strings whose bytes are UTF-8.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Recreation.CommonLibrary
{
    /// <summary>
    /// 字符串帮助类
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 设备在线状态
        /// </summary>
        public const string HdcStatus = "ONLINE";

        #region json

        public static string ToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string ToJson(this object obj)
        {
            return ToJSON(obj);
        }

        public static T FromJSON<T>(this string json)
        {
            // Null or empty input yields default(T): null for reference types and 0 for numeric
            // types, without calling Json.NET.
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T ToObject<T>(this string json)
        {
            return FromJSON<T>(json);
        }

        #endregion

        #region hex

        /// <summary>
        /// 十六进制文本转为UTF-8字符串
        /// </summary>
        public static string UnHex(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return string.Empty;
            }

            // Two hex digits make one byte, so a trailing odd character is dropped: "414" gives
            // one byte, 0x41, which decodes to "A".
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Upper- and lowercase digits both parse. A non-hex pair such as "zz" throws
                // FormatException out of this method.
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// UTF-8字符串转为十六进制文本
        /// </summary>
        public static string ToStringHex(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            StringBuilder hex = new StringBuilder();
            // Each UTF-8 byte becomes two lowercase digits, e.g. "é" is bytes C3 A9 and becomes
            // "c3a9"; UnHex reverses this.
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                hex.Append(b.ToString("x2"));
            }

            return hex.ToString();
        }

        #endregion

        #region number and date

        public static int ToInt(this object value)
        {
            // A null object becomes a null string, which fails to parse and gives 0.
            return ToInt32(value?.ToString());
        }

        public static int ToInt32(this string value)
        {
            int result;
            // Parsing uses the current culture. Any failure, such as "12a", "" or a value above
            // int.MaxValue, gives 0, so 0 cannot be told apart from a bad input.
            return int.TryParse(value, out result) ? result : 0;
        }

        public static long ToInt64(this string value)
        {
            long result;
            return long.TryParse(value, out result) ? result : 0;
        }

        public static DateTime ToDateTime(this string value)
        {
            DateTime result;
            // DateTime.MinValue marks input that did not parse under the current culture.
            return DateTime.TryParse(value, out result) ? result : DateTime.MinValue;
        }

        /// <summary>
        /// 毫秒时间戳
        /// </summary>
        public static long TimeStamp(DateTime time)
        {
            // A Utc time uses offset zero; Local and Unspecified times are taken as local time
            // before conversion to milliseconds since 1970-01-01 UTC.
            return new DateTimeOffset(time).ToUnixTimeMilliseconds();
        }

        public static T ToEnum<T>(this string value) where T : struct
        {
            T result;
            // Matching ignores case, and numeric strings parse too, e.g. "2" as KcpStatus gives
            // Connected. Failure gives the zero value, e.g. KcpStatus.Init.
            return Enum.TryParse(value, true, out result) ? result : default(T);
        }

        #endregion

        #region encoding

        /// <summary>
        /// SHA-256摘要(小写十六进制)
        /// </summary>
        public static string GetSHA256HashFromString(this string value)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Null hashes like the empty string. The result is always 64 lowercase hex
                // characters.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                StringBuilder hex = new StringBuilder();
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }

                return hex.ToString();
            }
        }

        /// <summary>
        /// SDK以ANSI读出的UTF-8字节重新按UTF-8解码
        /// </summary>
        public static string ConvertUTF8(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Null or empty input is returned unchanged. Otherwise the string is turned back into
            // bytes with the system ANSI code page, and those bytes are decoded as UTF-8.
            return Encoding.UTF8.GetString(Encoding.Default.GetBytes(value));
        }

        /// <summary>
        /// UTF-8字节(以0结尾)转为字符串
        /// </summary>
        public static string ConvertUTF8(this byte[] value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Decoding stops at the first zero byte: {0x41, 0x42, 0, 0x43} gives "AB". An array
            // with no zero byte is decoded whole.
            int length = Array.IndexOf(value, (byte)0);
            return Encoding.UTF8.GetString(value, 0, length < 0 ? value.Length : length);
        }

        public static string Convertbase64ToUTF8(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(value));
            }
            catch (FormatException)
            {
                // Input that is not valid Base64 is returned as it came in rather than throwing.
                return value;
            }
        }

        /// <summary>
        /// 以ISO-8859-1读出的文本还原为原始字节(按系统默认编码)
        /// </summary>
        public static string ConvertISO88591ToEncoding(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // ISO-8859-1 maps characters U+0000 to U+00FF one-to-one onto bytes, so text read that
            // way yields its original bytes; the system default code page then decodes them.
            // Characters above U+00FF become '?'.
            return Encoding.Default.GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(value));
        }

        #endregion

        public static ObservableCollection<T> ConvertCollection<T>(this List<T> source)
        {
            return DataSourceHelper.ConvertCollection(source);
        }
    }
}
