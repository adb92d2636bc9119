/*
 * Crypto helpers for the log upload. They produce random key material, HMAC-SHA256 request
 * signatures, and lowercase hex SHA-256 and hex encodings.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace MemoSpace.Core
{
	public class SecretHelper
	{
		/// <summary>
		/// HMAC-SHA256 of the current millisecond count as text, keyed with a fresh random string,
		/// returned as 64 lowercase hex characters.
		/// </summary>
		public static string RandomKey()
		{
			TimeSpan timestamp = DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
			string val = Convert.ToString((long)timestamp.TotalMilliseconds);
			string key = SecretHelper.RandomBase64String();
			HMACSHA256 hmac = new HMACSHA256
			{
				Key = Encoding.UTF8.GetBytes(key)
			};
			return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(val))).Replace("-", string.Empty).ToLower();
		}

		/// <summary>
		/// 48 random bytes give exactly 64 Base64 characters with no padding.
		/// </summary>
		public static string RandomBase64String()
		{
			byte[] buffer = new byte[LEN];
			RandomNumberGenerator.Create().GetBytes(buffer);
			return Convert.ToBase64String(buffer);
		}

		/// <summary>
		/// Signs "POST&amp;url&amp;appID=id&amp;body&amp;appID=id" with HMAC-SHA256 under key and
		/// returns it as an Authorization header value holding the Base64 signature.
		/// </summary>
		public static string GetAuthorication(string appId, string url, string body, string key)
		{
			List<string> list = new List<string>();
			list.Add("POST");
			list.Add(url);
			list.Add("appID=" + appId);
			list.Add(body);
			list.Add("appID=" + appId);
			string result;
			using (HMACSHA256 hmac = new HMACSHA256())
			{
				hmac.Key = Encoding.UTF8.GetBytes(key);
				byte[] plainBytes = Encoding.UTF8.GetBytes(string.Join("&", list));
				string cipher = Convert.ToBase64String(hmac.ComputeHash(plainBytes));
				result = string.Format("HMAC-SHA256 appID={0}, signature=\"{1}\"", appId, cipher);
			}
			return result;
		}

		public static string SHA256Encrypt(string plain)
		{
			string result;
			using (SHA256Managed sha256 = new SHA256Managed())
			{
				result = SecretHelper.ByteToHexString(sha256.ComputeHash(Encoding.UTF8.GetBytes(plain)));
			}
			return result;
		}

		/// <summary>
		/// {0x0A, 0xFF} becomes "0aff".
		/// </summary>
		public static string ByteToHexString(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLower();
		}

		private const int LEN = 48;
	}
}
