using System.Runtime.InteropServices;
using static Recreation.CommonLibrary.SDK.DllUpdateMemospace;

namespace Recreation.CommonLibrary.SDK
{
    public class DllAccountImportCore
    {
        /// <summary>
        /// initialize account ctx
        /// 初始化帐号组件，成功返回0
        /// </summary>
        [DllImport("HWACCOUNT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitCtx();

        /// <summary>
        /// Uninitialize account ctx
        /// 反初始化帐号组件，成功返回0
        /// </summary>
        [DllImport("HWACCOUNT.dll", CharSet = CharSet.Ansi)]
        public static extern int UnintCtx();

        /// <summary>
        /// startup login process
        /// loop msg may be needed
        /// 启动帐号登录流程
        /// 成功返回0
        /// </summary>
        [DllImport("HWACCOUNT.dll", CharSet = CharSet.Ansi)]
        public static extern int Login();

        /// <summary>
        /// get user account information  
        /// 获取用户帐号信息 
        /// 成功返回0
        /// </summary>          
        [DllImport("HWACCOUNT.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAccountInfo(ref UserAccount info);

        /// <summary>
        /// return account logout with callback
        /// windows上后端帐号登出，独立调用接口 
        /// 成功返回0
        /// </summary>       
        [DllImport("HWACCOUNT.dll", EntryPoint = "LoginWithCallback", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LoginCallback(LoginWithCallback pfun);

        /// <summary>
        /// pull up account center
        /// 拉起帐号中心 
        /// 成功返回0
        /// </summary>          
        [DllImport("HWACCOUNT.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PullUpAccountCenter();

        /// <summary>
        /// 登出原因传给帐号组件
        /// 成功返回0
        /// </summary>
        /// <param name="infoMessage"></param>
        /// <returns></returns>
        [DllImport("HWACCOUNT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetLogoutDescription(string infoMessage);

    }

}
