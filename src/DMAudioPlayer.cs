//
// @file DMAudioPlayerNative.h
// @version 3.00
//
// @date 2011/02/04	Original implementation.
// @date 2013/11/29	Ver 3.00.00.	完全な独自実装へ対応.

//----------------------------------------------------------------------------
// Include Files
//----------------------------------------------------------------------------
using System;
using System.Runtime.InteropServices;
using UnityEngine;


/// <summary>
/// 再生周りのネイティブ関数群.
/// </summary>
public static class DMAudioPlayer
{
    //----------------------------------------------------------------------------
    // Native Interface Methods
    //----------------------------------------------------------------------------
    #region Native Interface Methods
    [DllImport("PlatformSystem", EntryPoint = "dmaudioplay")]
    static extern int dmaudioplay(int method, int i);

    /// <summary>
    /// Every native entry point takes an int method selector, one of the DMAUDIOPLAYER_METHOD_
    /// codes below, plus a single argument whose type names the variant: int, float, pointer,
    /// callback or pointer array. Each binds to an export of the PlatformSystem library, so a
    /// missing library or export surfaces as an exception at the first call rather than at load.
    /// </summary>
    [DllImport("PlatformSystem", EntryPoint = "dmaudioplay_f")]
    static extern float dmaudioplay_f(int method, float f);

    [DllImport("PlatformSystem", EntryPoint = "dmaudioplay_p")]
    static extern IntPtr dmaudioplay_p(int method, IntPtr p);

	/// <summary>
	/// Native code calls this with three int values. The Cdecl convention declared here has to
	/// match the way the native side invokes the pointer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void StateCallback(int focus, int focusId, int state);
	
	/// <summary>
	/// The delegate is marshaled as a raw function pointer. The caller has to keep its own
	/// reference to it for as long as native code may call it, because marshaling alone does not
	/// stop the delegate from being garbage-collected.
	/// </summary>
	[DllImport("PlatformSystem", EntryPoint = "dmaudioplay_fn1")]
	static extern IntPtr dmaudioplay_fn1(int method, [MarshalAs(UnmanagedType.FunctionPtr)] StateCallback fn);
	
	/// <summary>
	/// The IntPtr array is passed as a native array of pointers, which lets one call carry several
	/// arguments.
	/// </summary>
	[DllImport("PlatformSystem", EntryPoint = "dmaudioplay_arr")]
    static extern IntPtr dmaudioplay_arr(int method, IntPtr[] params_);

	/// <summary>
	/// Global logging switch. A wrapper logs only when both this flag and its own log argument are
	/// true, so setting it false silences every wrapper at once.
	/// </summary>
	public static bool log_on = true;
	/// <summary>
	/// Each cs_ wrapper calls its native twin with the same arguments, optionally logs the method
	/// code, argument and result, and returns the result unchanged. For example,
	/// cs_dmaudioplay(DMAUDIOPLAYER_METHOD_GETSIZE, 0, true) logs dmaudioplay(10, 0) = followed by
	/// the result.
	/// </summary>
	public static int cs_dmaudioplay(int method, int i, bool log)
	{
		int ret = dmaudioplay(method, i);
		if (log_on && log) Debug.Log("dmaudioplay("+method+", "+i+") = "+ret);
		return ret;
	}
	
	public static float cs_dmaudioplay_f(int method, float f, bool log)
	{
		float ret = dmaudioplay_f(method, f);
		if (log_on && log) Debug.Log("dmaudioplay_f("+method+", "+f+") = "+ret);
		return ret;
	}

	public static IntPtr cs_dmaudioplay_p(int method, IntPtr p, bool log)
	{
		IntPtr ret = dmaudioplay_p(method, p);
		if (log_on && log) Debug.Log("dmaudioplay_p("+method+", "+p+") = "+ret);
		return ret;
	}
	
	public static StateCallback cs_dmaudioplay_fn1(int method, [MarshalAs(UnmanagedType.FunctionPtr)] StateCallback fn, bool log)
	{	
		IntPtr ret = dmaudioplay_fn1(method, fn);
		if (log_on && log) Debug.Log("dmaudioplay_fn1("+method+", "+fn+") = "+ret);
		// A non-zero pointer from native code is turned back into a callable StateCallback, and a
		// zero pointer yields null instead of throwing.
		if (IntPtr.Zero != ret)
		{
			return Marshal.GetDelegateForFunctionPointer(ret, typeof(StateCallback)) as StateCallback;
		}
		
		return null;
	}

	public static IntPtr cs_dmaudioplay_arr(int method, IntPtr[] params_, bool log)
	{	
		IntPtr ret = dmaudioplay_arr(method, params_);
		// Concatenating params_ logs the array's type name, not its elements.
		if (log_on && log) Debug.Log("dmaudioplay_arr("+method+", "+params_+") = "+ret);
		return ret;
	}
	#endregion //Native Interface Methods


    //----------------------------------------------------------------------------
    // Constants
    //----------------------------------------------------------------------------
    #region Constants
    public const int DMAUDIOPLAYER_METHOD_GETDATA						= 1;
    /// <summary>
    /// Selector codes are grouped by hundreds. Only the number crosses into native code, so each
    /// value must equal what the native library expects for that operation.
    /// </summary>
    public const int DMAUDIOPLAYER_METHOD_SETDATA						= 2;
    public const int DMAUDIOPLAYER_METHOD_FINDIDX						= 3;
    public const int DMAUDIOPLAYER_METHOD_GETDATABYORDERINDEX			= 4;
    public const int DMAUDIOPLAYER_METHOD_ORDERINDEXTOINDEX				= 5;
    public const int DMAUDIOPLAYER_METHOD_FINDORDERINDEX				= 6;
    public const int DMAUDIOPLAYER_METHOD_GETCURRENTINDEX				= 7;
    public const int DMAUDIOPLAYER_METHOD_GETCURRENTORDERINDEX			= 8;
    public const int DMAUDIOPLAYER_METHOD_GETCURRENTID					= 9;
    public const int DMAUDIOPLAYER_METHOD_GETSIZE						= 10;
    public const int DMAUDIOPLAYER_METHOD_GETENABLE						= 11;
    public const int DMAUDIOPLAYER_METHOD_SETENABLE						= 12;

    public const int DMAUDIOPLAYER_METHOD_ISINITIAL						= 101;
    public const int DMAUDIOPLAYER_METHOD_ISLAST						= 102;
    public const int DMAUDIOPLAYER_METHOD_ISACTIVATE					= 103;
    public const int DMAUDIOPLAYER_METHOD_CURRENT						= 104;
    public const int DMAUDIOPLAYER_METHOD_SETFIRSTORDERINDEX			= 105;
    public const int DMAUDIOPLAYER_METHOD_SETNEXTORDERINDEX				= 106;
    public const int DMAUDIOPLAYER_METHOD_SETPREVORDERINDEX				= 107;
    public const int DMAUDIOPLAYER_METHOD_SETCURRENTORDERINDEX			= 108;
    
	public const int DMAUDIOPLAYER_METHOD_CLEAR							= 201;
    public const int DMAUDIOPLAYER_METHOD_ADD							= 202;
    public const int DMAUDIOPLAYER_METHOD_REMOVESLOW					= 203;
    public const int DMAUDIOPLAYER_METHOD_BEGINCUSTOMORDERLIST			= 204;
    public const int DMAUDIOPLAYER_METHOD_APPENDCUSTOMORDERLIST			= 205;
    public const int DMAUDIOPLAYER_METHOD_ENDCUSTOMORDERLIST			= 206;
    public const int DMAUDIOPLAYER_METHOD_RESETDEFAULTORDERLIST			= 207;
    public const int DMAUDIOPLAYER_METHOD_RESETCURRENTORDERINDEX		= 208;
    
	public const int DMAUDIOPLAYER_METHOD_REPEAT						= 301;
    public const int DMAUDIOPLAYER_METHOD_ISREPEAT						= 302;
    public const int DMAUDIOPLAYER_METHOD_SHUFFLE						= 303;
    public const int DMAUDIOPLAYER_METHOD_ISSHUFFLE						= 304;
    
	public const int DMAUDIOPLAYER_METHOD_OPEN							= 401;
    public const int DMAUDIOPLAYER_METHOD_PLAY							= 402;
    public const int DMAUDIOPLAYER_METHOD_STOP							= 403;
    public const int DMAUDIOPLAYER_METHOD_PAUSE							= 404;
    public const int DMAUDIOPLAYER_METHOD_ISVALID						= 405;
    public const int DMAUDIOPLAYER_METHOD_ISPLAYING						= 406;
    public const int DMAUDIOPLAYER_METHOD_ISPAUSED						= 407;
    public const int DMAUDIOPLAYER_METHOD_ISSTOPED						= 408;
    public const int DMAUDIOPLAYER_METHOD_ISOPENED						= 409;
    public const int DMAUDIOPLAYER_METHOD_ISEND							= 410;
    
	public const int DMAUDIOPLAYER_METHOD_SETVOLUME						= 501;
    public const int DMAUDIOPLAYER_METHOD_GETVOLUME						= 502;
    public const int DMAUDIOPLAYER_METHOD_SETSECTIME					= 503;
    public const int DMAUDIOPLAYER_METHOD_GETSECTIME					= 504;
    public const int DMAUDIOPLAYER_METHOD_GETSECTIMETOTAL				= 505;
    public const int DMAUDIOPLAYER_METHOD_SETNORMALIZETIME				= 506;
    public const int DMAUDIOPLAYER_METHOD_GETNORMALIZETIME				= 507;

    public const int DMAUDIOPLAYER_METHOD_UPDATE						= 601;

    public const int DMAUDIOPLAYER_METHOD_SETCALLBACK					= 701;
    public const int DMAUDIOPLAYER_METHOD_GETCALLBACK					= 702;
    public const int DMAUDIOPLAYER_METHOD_POPSTATE						= 703;
    public const int DMAUDIOPLAYER_METHOD_CLEARSTATE					= 704;
    public const int DMAUDIOPLAYER_METHOD_STATEFRONTSTATE				= 705;
    public const int DMAUDIOPLAYER_METHOD_STATEFRONTIDX					= 706;
    public const int DMAUDIOPLAYER_METHOD_STATEFRONTID					= 707;

    public const int DMAUDIOPLAYER_METHOD_UNSAFEGETFPACKID				= 801;
    public const int DMAUDIOPLAYER_METHOD_UNSAFEGETSIMPLEALID			= 802;

    /// <summary>
    /// This is 12 bytes, the size of StateData's three 4-byte ints packed with Pack = 1 and no
    /// padding. The struct's Size attribute uses this constant, so the constant and the fields must
    /// change together.
    /// </summary>
    public const int StateDataSize										= 12;

    public const int DMAUDIOPLAYER_MAX_URI								= 512;
    #endregion //Constants


    //----------------------------------------------------------------------------
    // Structs
    //----------------------------------------------------------------------------
    #region Structs
    //	dmAudioPlayer.h
    // dmAudioPlayer_State_T	return struct.
    [Serializable]
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1, Size = StateDataSize )]
	public struct StateData
	{
		/// <summary>
		/// Sequential layout places orderIdx at byte 0, focusId at byte 4 and state at byte 8.
		/// Reordering these fields changes which native value lands in which field.
		/// </summary>
		public int orderIdx;
		public int focusId;
		public int state;
	}
	#endregion //Structs
}
