using System;
using System.Runtime.InteropServices;

/// <summary>
/// 
/// CSNSSystem : C# wrapper class for SNS
/// 
/// </summary>


public sealed class CSNSSystem
{
	//SLAPI
	private const string PluginName = "PlatformSystem";
	public const int SNS_SUCCESS = 0;	// what UpdateGS answers when a request has ended well
	public const int SYSTEM_KAKAO = 0;	// the SNS index the callers pass (0)
	public static class DEFINE { public static class SNS { public const int KAKAO = SYSTEM_KAKAO; } }

	//SNS Initialize, 얘만 꼭 부르면 됨(Unity 시작 시 Start()에서 한번만)
	[DllImport (PluginName)] public static extern bool SNS_Init();

	/// <summary>
	/// Login, logout and unregister return nothing; their outcome is read by polling IsLoginOK,
	/// IsLogoutOK, IsUnregiOK and the matching Failed checks.
	/// </summary>
	[DllImport (PluginName)] public static extern void SNS_Login();
	[DllImport (PluginName)] public static extern void SNS_GuestLogin();
	[DllImport (PluginName)] public static extern void SNS_Logout();
	[DllImport (PluginName)] public static extern void SNS_Unregister();


	[DllImport (PluginName)] public static extern void SNS_loadLocalUsr();
	[DllImport (PluginName)] public static extern void SNS_loadFriends();

	//SNS 포스트 기능 사용 예시(페이스북, string값에 전달하는 것에 따라 타입이 바뀌는데 패치하는 로직에 따라 달라지는 것으로 보임)
	[DllImport (PluginName)] public static extern void SNS_post(int iSNSIdx, string strURI);
	[DllImport (PluginName)] public static extern void SNS_sendMsg(int iSNSIdx, string pszUserID);
	[DllImport (PluginName)] public static extern void SNS_sendItem(int iSNSIdx, string pszUserID, string msg);

	//Extra SNS Information(we have not use them yet. Will be debugged if we need)
	[DllImport (PluginName)] public static extern IntPtr GetNickName(int iSNSIdx);
	[DllImport (PluginName)] public static extern IntPtr GetUserImgUrl(int iSNSIdx);
	public static IntPtr GetNickName() { return GetNickName(SYSTEM_KAKAO); }
	public static IntPtr GetUserImgUrl() { return GetUserImgUrl(SYSTEM_KAKAO); }
	[DllImport (PluginName)] public static extern IntPtr GetUserID(int iSNSIdx);


	[DllImport (PluginName)] public static extern void ToseUserID(int iSNSIdx);
	[DllImport (PluginName)] public static extern bool IsBlockMsg(int iSNSIdx);
	[DllImport (PluginName)] public static extern bool IsSignOut(int iSNSIdx);


	[DllImport (PluginName)] public static extern bool IsLoginOK();
	[DllImport (PluginName)] public static extern bool IsLogoutOK();
	[DllImport (PluginName)] public static extern bool IsUnregiOK();

	[DllImport (PluginName)] public static extern bool IsLoginFailed();
	[DllImport (PluginName)] public static extern bool IsLogoutFailed();
	[DllImport (PluginName)] public static extern bool IsUnregiFailed();

}
