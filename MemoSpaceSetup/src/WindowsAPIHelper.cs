/*
 * Wraps Win32 calls for the setup program. INI values are read and written through the kernel32
 * private-profile functions, MoveFileEx queues a file for deletion at the next restart, and Reboot
 * forces a restart. The restart path enables the shutdown privilege on the current process token
 * before calling ExitWindowsEx, since that call needs it. Both WriteIniString overloads make sure
 * the INI file's folder exists first, and errors are logged through SystemLogHelper.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;


namespace MemoSpace_Setup
{
	public class WindowsAPIHelper
	{

		#region ini

		/// <summary>
		/// 自动分区内存分区字符串(以","间隔)
		/// </summary>
		public const string Key_AutoDisk = "autoDisk";

		/// <summary>
		/// Beta客户端传入参数键值
		/// </summary>
		public const string Key_BetaClub = "BetaClub";
		/// <summary>
		/// 获取加密salt状态
		/// </summary>
		public const string Key_Sign = "Sign";

		/// <summary>
		/// 函数WritePrivateProfileString() 它可以在指定的 INI 文件的指定的小节(section)中写入一个字符串。  
		/// </summary>
		/// <param name="section">INI文件中的小节名称</param>
		/// <param name="key">INI文件中的键</param>
		/// <param name="val">你要写的值</param>
		/// <param name="filePath">INI文件的完整路径和文件名</param>
		/// <returns>返回值为非零表示成功，零表示失败（可通过API GetLastError 取得其扩充错误信息）</returns>
		[DllImport("kernel32")] //返回0表示失败，非0为成功
		internal static extern bool WritePrivateProfileString(string section, string key, string val, String filePath);

		/// <summary>
		/// 获取ini文件
		/// </summary>
		/// <param name="section">INI文件中的小节名称</param>
		/// <param name="key">INI文件中的键</param>
		/// <param name="def">默认值</param>
		/// <param name="retVal">接收读取结果的缓冲区</param>
		/// <param name="size">缓冲区大小</param>
		/// <param name="filePath">INI文件的完整路径和文件名</param>
		/// <returns>取得字符串的长度</returns>
		[DllImport("kernel32")]//返回取得字符串缓冲区的长度
		internal static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
		/// <summary>
		/// 读取INI
		/// </summary>
		/// <param name="section">INI文件中的小节名称</param>
		/// <param name="key">INI文件中的键</param>
		/// <param name="filePath">INI文件的完整路径和文件名</param>
		/// <returns></returns>
		public static string ReadIniString(string section, string key, String filePath)
		{
			// The buffer holds 6000 characters, so a longer value comes back cut short to fit. A
			// missing section or key yields the empty default. The length the call returns is not
			// used; the text is read from the builder.
			int RowLength = 6000;
			StringBuilder sb = new StringBuilder(RowLength);
			GetPrivateProfileString(section, key, "", sb, RowLength, filePath);
			return sb.ToString();
		}

		/// <summary>
		/// 写入INI
		/// </summary>
		/// <param name="section">INI文件中的小节名称</param>
		/// <param name="key">INI文件中的键</param>
		/// <param name="val">你要写的值</param>
		/// <param name="filePath">INI文件的完整路径和文件名</param>
		/// <returns>返回值</returns>
		public static bool WriteIniString(string section, string key, string val, String filePath)
		{
			// A null or empty path returns false at once, before Path.GetDirectoryName is reached.
			// A missing folder is then created, because WritePrivateProfileString creates the file
			// but not its folder. A creation failure is logged and reported as false.
			if (string.IsNullOrEmpty(filePath))
			{
				return false;
			}
			if (!Directory.Exists(System.IO.Path.GetDirectoryName(filePath)))
			{
				try
				{
					Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
				}
				catch (Exception)
				{
					SystemLogHelper.WriteErrorInfo("ini file create failed");
					return false;
				}
			}
			return WritePrivateProfileString(section, key, val, filePath);
		}
		/// <summary>
		/// 写入INI
		/// </summary>
		/// <param name="section">INI文件中的小节名称</param>
		/// <param name="key">INI文件中的键</param>
		/// <param name="val">你要写的值</param>
		/// <param name="filePath">INI文件的完整路径和文件名</param>
		/// <returns>返回值</returns>
		public static bool WriteIniString(string section, string key, int val, String filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return false;
			}
			if (!Directory.Exists(System.IO.Path.GetDirectoryName(filePath)))
			{
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
			}
			// The integer is stored as its decimal text, so 42 is written as "42", and
			// ReadIniString returns it as that string.
			return WritePrivateProfileString(section, key, val.ToString(), filePath);
		}

		#endregion

		#region 开机重启
		/// <summary>
		/// These are bit flags for MoveFileEx and may be combined with |.
		/// </summary>
		[Flags]
		internal enum MoveFileFlags
		{
			MOVEFILE_REPLACE_EXISTING = 0x00000001,
			MOVEFILE_COPY_ALLOWED = 0x00000002,
			MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004,
			MOVEFILE_WRITE_THROUGH = 0x00000008
		}
		[DllImport("kernel32.dll")]
		internal static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

		/// <summary>
		/// Token access and privilege values used by DoExitWin. TOKEN_ADJUST_PRIVILEGES |
		/// TOKEN_QUERY = 0x20 | 0x08 = 0x28, which is the access the token is opened with.
		/// </summary>
		const int SE_PRIVILEGE_ENABLED = 0x00000002;
		const int TOKEN_QUERY = 0x00000008;
		const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
		const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
		const int EWX_LOGOFF = 0x00000000;
		const int EWX_SHUTDOWN = 0x00000001;
		const int EWX_REBOOT = 0x00000002;
		const int EWX_FORCE = 0x00000004;
		const int EWX_POWEROFF = 0x00000008;

		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

		[DllImport("advapi32.dll", SetLastError = true)]
		internal static extern bool LookupPrivilegeValueA(string host, string name, ref long pluid);

		/// <summary>
		/// Mirrors a TOKEN_PRIVILEGES block holding one privilege: the count, the 64-bit LUID and
		/// its attributes. Pack = 1 keeps the long right after the count with no padding, matching
		/// the native layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TokPriv1Luid
		{
			public int Count;
			public long Luid;
			public int Attr;
		}


		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall,
		ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);




		[DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool ExitWindowsEx(int flg, int rea);

		/// <summary>
		/// 删除文件
		/// </summary>
		/// <param name="lpExistingFileName"></param>
		/// <returns></returns>
		public static bool DelteMoveFileEx(string lpExistingFileName)
		{
			// A null new name with MOVEFILE_DELAY_UNTIL_REBOOT asks Windows to delete the file at
			// the next restart. The file stays in place until then, and the result only says
			// whether the request was recorded.
			return MoveFileEx(lpExistingFileName, null, MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
		}

		/// <summary>
		/// 是否重启
		/// </summary>
		/// <param name="flg"></param>
		private static void DoExitWin(int flg)
		{
			try
			{
				IntPtr processHandle = GetCurrentProcess();

				TokPriv1Luid tokenPrivileges;
				IntPtr htok = IntPtr.Zero;
				// The order matters: open the token, look up the LUID of SeShutdownPrivilege into
				// the struct, and enable it. ExitWindowsEx runs last because it requires that
				// privilege to be enabled.
				OpenProcessToken(processHandle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
				tokenPrivileges.Count = 1;
				tokenPrivileges.Luid = 0;
				tokenPrivileges.Attr = SE_PRIVILEGE_ENABLED;
				LookupPrivilegeValueA(null, SE_SHUTDOWN_NAME, ref tokenPrivileges.Luid);
				// Passing disall as false applies only the listed privilege instead of disabling
				// all of them. The zero length and null pointers skip returning the previous
				// state.
				AdjustTokenPrivileges(htok, false, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero);
				ExitWindowsEx(flg, 0);
			}
			catch (Exception ex)
			{
				// Only exceptions raised on the managed side reach here, such as a missing DLL
				// entry point. The API calls report failure through their bool results.
				SystemLogHelper.WriteErrorInfo("do exitwin error:" + ex);
			}
		}










		/// <summary>
		/// 机器重启服务
		/// </summary>
		public static void Reboot()
		{
			// EWX_REBOOT | EWX_FORCE = 0x2 | 0x4 = 0x6. Force closes applications without waiting
			// for them, so unsaved work in other programs can be lost.
			DoExitWin(EWX_REBOOT | EWX_FORCE);
		}


		/// <summary>
		///  服务安装失败暗中处理，ini
		/// </summary>
		public const string MemoSystemIni = "memosystem.ini";


		/// <summary>
		/// 安装阶段节点名称
		/// </summary>
		public const string SystemByInstall = "install";
		/// <summary>
		/// 安装阶段节点名称
		/// </summary>
		public const string SystemByInstallHMS = "installhms";
		/// <summary>
		/// 安装阶段节点名称
		/// </summary>
		public const string SystemByInstalVersion = "version";
		/// <summary>
		/// 安装阶段节点名称
		/// </summary>
		public const string SystemByInstalSetupSchedule = "schedule";
		#endregion

	}
}
