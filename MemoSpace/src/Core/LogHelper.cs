/*
 * Builds the JSON feedback payload for a QuestionModel. When the user agrees to share logs, it
 * first starts a device log upload and puts the diagnose tag from that step into the payload. A
 * failed upload is logged and leaves the tag empty, so the feedback is still built.
 */
using Newtonsoft.Json;
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.EnumFile;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using Recreation.CommonLibrary.SDK;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Management;
using System.Net.NetworkInformation;
using MemoSpace.Model;

namespace MemoSpace.Core
{
	public class LogHelper
	{
		/// <summary>
		/// Returns an empty string for a null question; otherwise the JSON holds fixed category,
		/// user and detail values plus the question's time, frequency, contact and content.
		/// </summary>
		public static async Task<string> BuildFeedbackLogAsync(QuestionModel question)
		{
			string result;
			if (question == null)
			{
				result = string.Empty;
			}
			else
			{
				Dictionary<string, object> data = new Dictionary<string, object>();
				string diagnoseTag = "";
				try
				{
					// UploadHDCLog is only awaited when IsShareLog is set, so no tag is made or
					// sent otherwise.
					diagnoseTag = question.IsShareLog ? await LogHelper.UploadHDCLog() : "";
				}
				catch (Exception)
				{
					SystemLogHelper.WriteErrorInfo("upload hdc log failed.");
				}
				data["SelectDate"] = question.OccurTime;
				data["current_sub_uuid"] = "000000001";
				data["diagnoseTag"] = diagnoseTag;
				data["DetailInfo"] = "--";
				// Sent as the strings "1"/"0", not as a boolean.
				data["isSharedLog"] = (question.IsShareLog ? "1" : "0");
				data["currentLv2Type"] = "1";
				data["Lv1IssuType"] = "1";
				data["UserId"] = "memo-pc";
				data["currentFrequency"] = question.Frequency;
				data["ContactEmail"] = question.Contact;
				data["FeedbackContent"] = question.Content;
				result = JsonConvert.SerializeObject(data);
			}
			return result;
		}

		private static async Task<string> UploadHDCLog()
		{
			// GUID format "N" gives 32 hex digits with no dashes, and the first 15 of them become
			// both the fault number and the diagnose tag.
			string diagnoseTag = Guid.NewGuid().ToString("N").Substring(0, DIAGNOSE_TAG_LEN);
			GetDeviceInfo deviceInfo = await HttpHelper.HttpGetRequestAsync<GetDeviceInfo>("cfg/system/device_info", RequestDataType.LocalConnectUrlAuth);
			// If the device info request returns null, no upload starts, but the tag is still
			// returned and ends up in the feedback.
			if (deviceInfo != null)
			{
				SystemLogHelper.WriteLogInfo("start upload hdc log with quesNo : " + diagnoseTag);
				string hdcDevId = CommonContext.Current.HDCConnectInfo.HDCDevId;
				HdcUploadLogInfo hdcUploadLogInfo = new HdcUploadLogInfo
				{
					faultNumber = diagnoseTag,
					faultType = "",
					diagnoseTag = diagnoseTag,
					diagnoseMac = LogHelper.FormatMacAddress(deviceInfo.DeviceInfoBody.MacAddress),
					crashAction = "BetaClubFeedBack",
					deviceId = hdcDevId
				};
				DllHilinkSvcImportCore.TriggerHdcUploadLog(ref hdcUploadLogInfo);
			}
			return diagnoseTag;
		}

		/// <summary>
		/// Inserts a colon after every pair of characters, working from the right so that earlier
		/// indexes stay valid: "a1b2c3d4e5f6" (length 12) gets colons at 10, 8, 6, 4 and 2 and
		/// becomes "A1:B2:C3:D4:E5:F6".
		/// </summary>
		private static string FormatMacAddress(string macAddress)
		{
			string result = macAddress.ToUpper();
			for (int i = result.Length - SPAN; i > 0; i--)
			{
				if (i % SPAN == 0)
				{
					result = result.Insert(i, ":");
				}
			}
			return result;
		}

		private const int SPAN = 2;

		private const int ZERO = 0;

		private const int DIAGNOSE_TAG_LEN = 15;
	}
}
