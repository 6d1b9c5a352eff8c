using System;
using System.Runtime.InteropServices;
using UnityEngine;

public sealed class SimpleALForCS
{
	#region Error Exceptions
	public const int SAL_OK = 0;

	public const int SAL_INVALID_ID = -1;
	public const int SAL_FINISHED = -2;
	public const int SAL_STREAMING_WAIT = -11;
	public const int SAL_STREAMING_MAX_NUM = 32;

	public const int SAL_ERR_INIT_ALREADY	= -10001;
	public const int SAL_ERR_INIT_INVALID_DEVICE_ID = -10002;
	public const int SAL_ERR_INIT_FAILED_AL = -10003;
	public const int SAL_ERR_INIT_EMPTY = -10004;
	
	public const int SAL_ERR_LOAD_BUFFER_FULL = -10101;
	public const int SAL_ERR_LOAD_INVALID_BUFFER = -10102;
	public const int SAL_ERR_LOAD_ALREADY_RELEASED = -10103;
	public const int SAL_ERR_LOAD_AL_NOT_INIT = -10104;
	
	public const int SAL_ERR_PLAY_FULL = -10201;
	public const int SAL_ERR_PLAY_INVALID_BUFFER = -10202;
	public const int SAL_ERR_PLAY_INVALID_PLAY = -10203;
	public const int SAL_ERR_PLAY_BAD_BUFFER = -10204;
	public const int SAL_ERR_PLAY_NOT_PLAYING = -10205;
	public const int SAL_ERR_PLAY_ALREADY_STOPPED = -10206;
	public const int SAL_ERR_PLAY_TYPE_MISSMATCH = -10207;
	public const int SAL_ERR_PLAY_BAD_CONTEXT = -10208;
	
	public const int SAL_ERR_STREAMING_NO_SUPPORTED_TELL_CALLBACK = -10302;
	public const int SAL_ERR_STREAMING_NO_SUPPORTED_SEEK_CALLBACK = -10303;
	public const int SAL_ERR_STREAMING_NOT_FOUND_BUFFER = -10304;
	public const int SAL_ERR_STREAMING_INVALID_CALLBACK = -10305;
	public const int SAL_ERR_STREAMING_INVALID_COUNT = -10306;
	public const int SAL_ERR_STREAMING_TOO_MANY_COUNT = -10307;
	public const int SAL_ERR_STREAMING_NOT_STREAMING = -10308;
	public const int SAL_ERR_STREAMING_ALREADY_PLAY = -10309;
	public const int SAL_ERR_STREAMING_NOT_PLAYING = -10310;
	
	public const int SAL_ERR_FILE_ALREADY_INIT = -10601;
	public const int SAL_ERR_FILE_NO_INIT = -10602;
	public const int SAL_ERR_FILE_TOO_MANY_BUFFERS = -10603;
	public const int SAL_ERR_FILE_BUFFER_IS_NULL = -10604;
	public const int SAL_ERR_FILE_BUFFER_ALREADY_DESTROYED = -10605;
	public const int SAL_ERR_FILE_NOT_FOUND = -10606;
	public const int SAL_ERR_FILE_OS_FAILED_START = -10650;
#if UNITY_ANDROID
	public const int SAL_ERR_ANDROID_FILE_JNI_IS_NULL         = SAL_ERR_FILE_OS_FAILED_START;
	public const int SAL_ERR_ANDROID_FILE_JNI_IS_BAD          = (SAL_ERR_FILE_OS_FAILED_START-1);
	public const int SAL_ERR_ANDROID_FILE_CLASS_IS_NULL       = (SAL_ERR_FILE_OS_FAILED_START-2);
	public const int SAL_ERR_ANDROID_FILE_METHOD_IS_NULL      = (SAL_ERR_FILE_OS_FAILED_START-3);
	public const int SAL_ERR_ANDROID_FILE_AMOBJ_IS_NULL       = (SAL_ERR_FILE_OS_FAILED_START-4);
	public const int SAL_ERR_ANDROID_FILE_AM_IS_NULL          = (SAL_ERR_FILE_OS_FAILED_START-5);
	public const int SAL_ERR_ANDROID_FILE_FAILED_CONVERT_STR  = (SAL_ERR_FILE_OS_FAILED_START-6);
	public const int SAL_ERR_ANDROID_FILE_FAILED_GETLENGTH    = (SAL_ERR_FILE_OS_FAILED_START-7);
	public const int SAL_ERR_ANDROID_FILE_FAILED_READ         = (SAL_ERR_FILE_OS_FAILED_START-8);
#endif
	public const int SAL_ERR_OV_FAIL = -10701;
	#endregion
	#region Play Constants
	public const int SAL_TYPE_NONE = 0;
	public const int SAL_TYPE_PLAY = 1;
	public const int SAL_TYPE_STREAMING = 2;
	
	public const int SAL_STATE_PLAYING = 101;
	public const int SAL_STATE_PAUSED = 102;
	public const int SAL_STATE_STOPPED = 103;
	public const int SAL_STATE_STREAMING_BUFFER_EMPTY = 104;
	public const int SAL_STATE_STREAMING_PREPARE = 105;
	#endregion
	
	const string PluginName =
#if (UNITY_IPHONE || UNITY_WIIU)
			"__Internal";
#elif UNITY_XBOX360
			"SimplePcmForCS";
#elif UNITY_ANDROID
			"simpleal";
#elif (UNITY_MAC || UNITY_WEBPLAYER || UNITY_DASHBOARD_WIDGET || UNITY_STANDALONE_OSX)
			"simpleal";
#elif UNITY_STANDALONE_WIN
		#if UNITY_64
			"simpleal";
		#else
			"simpleal.x86";
		#endif
#elif UNITY_STANDALONE_LINUX
			"simpleal";
#else
			"simpleal";
#endif

	#region External DLL Functions
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern byte simpleal_is_activated();
	
	//////////////////////////
	// Initialize Functions
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_init(int bufferMax, int playMax, float frameRate);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_init_advanced(int deviceIdx, int bufferMax, int playMax, float frameRate);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern void simpleal_terminate();

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_reset();

	////////////////////
	// Update Functions
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern void simpleal_set_framerate(float frameRate);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_update(float elapsedTime);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern void simpleal_update_lock(byte lock_);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern byte simpleal_is_updating();

	/////////////////////////
	// Device Info Functions
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern void simpleal_device_info_load();
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern void simpleal_device_info_close();
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_device_get_count();
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_device_get_default();
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern IntPtr simpleal_device_get_name(int deviceIdx);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern IntPtr simpleal_device_selected_name();
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_device_selected_play_limit_mono();
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_device_selected_play_limit_stereo();
	
	///////////////////////
	// Buffer Info Functions
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_load([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I1)]sbyte[] pcmBuffer, int pcmSize, int format, int frequency);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_release(int bufferId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_release_all();

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_unique_key(int bufferId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_is_valid(int bufferId, int uniqueKey);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern IntPtr simpleal_buffer_info(int bufferId);

	
	///////////////////////
	// Play Control
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_play(int bufferId, byte loop, float volume);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_play_advanced(int bufferId, byte loop, float volume, float secOffset, float left_right);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_stop(int playId);
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_pause(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_resume(int playId);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_get_state(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_get_play_type(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_get_unique_key(int playId);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_is_valid(int playId, int uniqueKey);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_set_tag(int playId, string tag, int tagSize);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern IntPtr simpleal_get_tag(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_get_tag_size(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_get_play_count();

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_get_play_max();

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_query_idle_count();

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_pcm_playid_to_bufferid(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern void simpleal_volume_master(float masterVolume);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_stop_all();
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_stop_pcm_all();
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern void simpleal_pause_all(byte pause);
	
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern float simpleal_get_volume(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_volume(int playId, float volume);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern float simpleal_get_panning(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_panning(int playId, float left_right);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern float simpleal_get_normalized_time(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_set_normalized_time(int playId, float nt);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern float simpleal_get_sec_time_total(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern float simpleal_get_sec_time(int playId);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_set_sec_time(int playId, float st);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_set_loop(int playId, byte loop);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_is_loop(int playId);

	
	///////////////////////
	// Streaming Play Control
[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_streaming_play(int playId, byte loop, float volume, float secOffset);

[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern IntPtr simpleal_streaming_info(int playId);
	
	
	///////////////////////
	// Vorbis Control
	
	[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_load_from_ov_oneshot([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I1)]sbyte[] ovBuffer, int ovBufferSize);

	// uriはnull終端ではありません!!
	[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_load_from_ov_oneshot_from_uri(string uri, int uriLen);

	
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void SIMPLEAL_OV_STREAMING_RELEASE_OVBUFFER_CALLBACK(int playId, System.IntPtr tag);

	[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_load_from_ov_streaming(

			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_I1)]sbyte[] ovBuffer,
			int ovBufferSize,
			[MarshalAs(UnmanagedType.FunctionPtr)] SIMPLEAL_OV_STREAMING_RELEASE_OVBUFFER_CALLBACK releaseOvBufferCallback,
			System.IntPtr releaseOvBufferTag,
			int streamingBufferCount,
			int streamingBufferForceLoadCount,
			float streamingSecUnitTime
		);


	// uriはnull終端ではありません!!
	[DllImport(PluginName, CallingConvention = CallingConvention.Cdecl)]
	static extern int simpleal_buffer_load_from_ov_streaming_from_uri(string uri, int uriLen,
		int streamingBufferCount,
		int streamingBufferForceLoadCount,
		float streamingSecUnitTime);
	#endregion

	#region External C# Functions.
	public static bool IsActivate()
	{
		return (1 == simpleal_is_activated()) ? true : false;
	}
	
	public static void Init(int bufferMax, int sourceMax, float frameRate)
	{
		int ret = simpleal_init(bufferMax, sourceMax, frameRate);
		if (0 != ret) {
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_init = " + ret);
		}
	}
	
	public static void InitAdvanced(int deviceIdx, int bufferMax, int sourceMax, float frameRate)
	{
		int ret = simpleal_init_advanced(deviceIdx, bufferMax, sourceMax, frameRate);
		if (0 != ret) {
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_init_advanced = " + ret);
		}
	}
	
	public static string[] GetDeviceList(out int defaultIdx)
	{
		simpleal_device_info_load();
		
		int deviceNum = simpleal_device_get_count();
		string[] retList = new string[deviceNum];
		for (int i = 0; i < deviceNum; ++i) {
			retList[i] = ToStrSafe(simpleal_device_get_name(i));
		}
		
		defaultIdx = simpleal_device_get_default();
		
		return retList;
	}
	
	public static void Terminate()
	{
		simpleal_terminate();
	}

	public static bool Reset()
	{
		int ret = simpleal_reset();
		return (0 <= ret);
	}
	
	public static void SetFrameRate(float frameRate)
	{
		simpleal_set_framerate(frameRate);
	}
	
	public static int Update(float deltaTime)
	{
		return simpleal_update(deltaTime);
	}

	public static void UpdateLock(bool lock_)
	{
		simpleal_update_lock( (byte)(lock_ ? 1 : 0) );
	}

	public static bool IsUpdating()
	{
		return (1 == simpleal_is_updating()) ? true : false;
	}

	public static int LoadALBuffer_OVFromUri(string uri)
	{
		int ret = simpleal_buffer_load_from_ov_oneshot_from_uri(uri, uri.Length);
		if (0 > ret) {
			if (ret == SAL_ERR_LOAD_BUFFER_FULL) {
				return SAL_ERR_LOAD_BUFFER_FULL;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_buffer_load_from_ov_oneshot_from_uri(" + uri + ") = " + ret);
		}
		return ret;
	}

	public static int LoadALBuffer_OVStreamingFromUri(
		string uri, int streamingBufferCount, int streamingBufferForceLoadCount, float streamingSecUnitTime)
	{
		int ret = simpleal_buffer_load_from_ov_streaming_from_uri(uri, uri.Length, streamingBufferCount , streamingBufferForceLoadCount, streamingSecUnitTime);
		if (0 > ret) {
			// Play数がいっぱいのためにこのAPIが失敗しているなら、本来エラーではないのでreturnする
			if (ret == SAL_ERR_PLAY_FULL || ret == SAL_ERR_PLAY_BAD_CONTEXT) {
				return ret;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_buffer_load_from_ov_streaming_from_uri(" + uri + ") = " + ret);
		}
		return ret;
	}

#region For Android
	public static void OpenJni(string activityClassPath)
	{
#if UNITY_ANDROID
		// オーディオ再生するにはUnityActivityの参照をネイティブ側に渡さなければならない
		AndroidJavaClass ajc = new AndroidJavaClass(activityClassPath);
		AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass ajs = new AndroidJavaClass("com.simpleal.env");
		ajs.CallStatic("loadAssetManager", currentActivity.Call<AndroidJavaObject>("getAssets"));
#endif
	}

	// JNI動作終了
	public static void CloseJni()
	{
#if UNITY_ANDROID
		AndroidJavaClass ajs = new AndroidJavaClass("com.simpleal.env");
		ajs.CallStatic("unloadAssetManager");
#endif
	}
#endregion

	///////////////////////
	// Buffer Manage Functions
	
	/** バッファの解放 */
	public static bool ReleaseALBuffer(int bufferId)
	{
		int ret = simpleal_buffer_release(bufferId);
		return (0 == ret); 
	}
	
	public static int ReleaseALBufferAll()
	{
		return simpleal_buffer_release_all();
	}
	
	/** バッファの一意キーの取得、失敗なら0が返ってくる */
	public static int GetALBufferUniqueKey(int bufferId)
	{
		int ukey = simpleal_buffer_unique_key(bufferId);
		if (0 > ukey) { return 0; }
		return ukey;
	}
	
	/** 
	 * バッファが有効かを判定する
	 * @param bufferId バッファID
	 * @param uniqueKey GetALBufferUniqueKeyで取得したキー
	 * @return 記録された時点でのバッファである場合はtrue、そうでなければfalse
	 */
	public static bool IsALBufferValid(int bufferId, int uniqueKey)
	{
		return (0 == simpleal_buffer_is_valid(bufferId, uniqueKey)) ? true : false;
	}
	
	/** 
	 * バッファ情報の読み込を行う
	 * @param bufferId LoadALBufferで取得したID
	 * @returns {SIMPLEAL_BUFFER_INFO} 成功時はバッファ情報、失敗ならnull
	 */
	static public SIMPLEAL_BUFFER_INFO LoadInfo(int bufferId)
	{
		System.IntPtr ip = simpleal_buffer_info(bufferId);
		if (ip == IntPtr.Zero) { return null; }
		
		SIMPLEAL_BUFFER_INFO ret = new SIMPLEAL_BUFFER_INFO();
		System.Runtime.InteropServices.Marshal.PtrToStructure(ip, ret);

		return ret;
	}

	/** 
	 * ストリーミングのバッファ情報の読み込を行う
	 * @param playId ストリーミングの実行ID
	 * @returns {SIMPLEAL_BUFFER_INFO} 成功時はバッファ情報、失敗ならnull
	 */
	static public SIMPLEAL_BUFFER_INFO LoadStreamingInfo(int playId)
	{
		System.IntPtr ip = simpleal_streaming_info(playId);
		if (ip == IntPtr.Zero) { return null; }
		
		SIMPLEAL_BUFFER_INFO ret = new SIMPLEAL_BUFFER_INFO();
		System.Runtime.InteropServices.Marshal.PtrToStructure(ip, ret);

		return ret;
	}

	///////////////////////
	// Play Control Functions

	/** 
	 * バッファから音声を再生
	 * <br/>
	 * 再生数の上限は32と決まっているので、できるだけ多くの音声を再生したい場合は、
	 * {@link Pause}や{@link Resume}を利用し、必要な時だけ再生する
	 * @param bufferId バッファID
	 * @param loop 繰り返し再生するならtrue
	 * @param volume 再生時のボリューム
	 * @returns {int} 再生成功時は実行IDが、失敗ならエラーコードが返る
	 */
	public static int Play(int bufferId, bool loop, float volume)
	{
		// ・現段階ではvolumeの有効範囲は0.0～1.0。
		// しかし、ボリュームを上げて歪ませたいということも出てくるかもしれない。
		// そのため、基本的な再生は下記に界あるPlayAdvanced()で行うが、
		// インターフェースサンプルの都合上Play()も実装しておく。
		int ret = simpleal_play(bufferId, (byte)(loop ? 1 : 0), volume);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_FULL || ret == SAL_ERR_PLAY_BAD_CONTEXT) {
				return ret;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_play(" + bufferId + ", " + loop + ") = " + ret);
		}
		return ret;
	}

	/** 
	 * バッファから音声を再生
	 * <br/>
	 * 再生数の上限は32と決まっているので、できるだけ多くの音声を再生したい場合は、
	 * {@link Pause}や{@link Resume}を利用し、必要な時だけ再生する
	 * @param bufferId バッファID
	 * @param loop 繰り返し再生するならtrue
	 * @param volume 再生時のボリューム（0.0～）
	 * @param secOffset 再生開始時のオフセット（秒数、0.0～）
	 * @param panning パンニング（-1.0f～1.0f）
	 * @returns {int} 再生成功時は実行IDが、失敗ならエラーコードが返る
	 */
	public static int PlayAdvanced(int bufferId, bool loop, float volume, float secOffset, float left_right)
	{
		int ret = simpleal_play_advanced(bufferId, (byte)(loop ? 1 : 0), volume, secOffset, left_right);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_FULL || ret == SAL_ERR_PLAY_BAD_CONTEXT) {
				return ret;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_play_advanced(" + bufferId + ", " + loop + ") = " + ret);
		}
		return ret;
	}

	/** 
	 * ストリーミング再生
	 * @param playId バッファID（実態は実行ID）
	 * @param loop 繰り返し再生するならtrue
	 * @param volume 再生時のボリューム（0.0～）
	 * @param secOffset 再生開始時のオフセット（秒数、0.0～）
	 * @returns {int} 再生成功時は実行IDが、失敗ならエラーコードが返る
	 */
	public static int PlayStreaming(int playId, bool loop, float volume, float secOffset)
	{
		int ret = simpleal_streaming_play(playId, (byte)(loop ? 1 : 0), volume, secOffset);
		if (ret != playId) {
			if (ret == SAL_ERR_PLAY_FULL || ret == SAL_ERR_PLAY_BAD_CONTEXT) {
				return ret;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_streaming_play(" + playId + ") = " + ret);
		}
		return ret;
	}

	public static int Play_NoException(int bufferId, bool loop, float volume)
	{
		// ・現段階ではvolumeの有効範囲は0.0～1.0。
		// しかし、ボリュームを上げて歪ませたいということも出てくるかもしれない。
		// そのため、基本的な再生は下記に界あるPlayAdvanced()で行うが、
		// インターフェースサンプルの都合上Play()も実装しておく。
		return simpleal_play(bufferId, (byte)(loop ? 1 : 0), volume);
	}

	/** 
	 * バッファから音声を再生
	 * <br/>
	 * 再生数の上限は32と決まっているので、できるだけ多くの音声を再生したい場合は、
	 * {@link Pause}や{@link Resume}を利用し、必要な時だけ再生する
	 * @param bufferId バッファID
	 * @param loop 繰り返し再生するならtrue
	 * @param volume 再生時のボリューム（0.0～）
	 * @param secOffset 再生開始時のオフセット（秒数、0.0～）
	 * @param panning パンニング（-1.0f～1.0f）
	 * @returns {int} 再生成功時は実行IDが、失敗ならエラーコードが返る
	 */
	public static int PlayAdvanced_NoException(int bufferId, bool loop, float volume, float secOffset, float left_right)
	{
		return simpleal_play_advanced(bufferId, (byte)(loop ? 1 : 0), volume, secOffset, left_right);
	}

	/** 
	 * ストリーミング再生
	 * @param playId バッファID（実態は実行ID）
	 * @param loop 繰り返し再生するならtrue
	 * @param volume 再生時のボリューム（0.0～）
	 * @param secOffset 再生開始時のオフセット（秒数、0.0～）
	 * @returns {int} 再生成功時は実行IDが、失敗ならエラーコードが返る
	 */
	public static int PlayStreaming_NoException(int playId, bool loop, float volume, float secOffset)
	{
		return simpleal_streaming_play(playId, (byte)(loop ? 1 : 0), volume, secOffset);
	}


	/** 
	 * 再生を停止する
	 * @param playId Playで取得したID
	 * @return 成功時はtrue
	 */
	public static bool Stop(int playId)
	{
		int ret = simpleal_stop(playId);
		return (0 == ret);
	}

	/** 
	 * 再生を一時停止する
	 * @param playId Playで取得したID
	 * @return 成功時はtrue
	 */
	public static bool Pause(int playId)
	{
		int ret = simpleal_pause(playId);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING || ret == SAL_ERR_STREAMING_NOT_PLAYING) {
				return false;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_pause(" + playId + ") = " + ret);
		}
		return (0 == ret);
	}

	/** 
	 * 再生を再開する
	 * @param playId Playで取得したID
	 * @return 成功時はtrue
	 */
	public static bool Resume(int playId)
	{
		int ret = simpleal_resume(playId);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING || ret == SAL_ERR_STREAMING_NOT_PLAYING) {
				return false;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_resume(" + playId + ") = " + ret);
		}
		return (0 == ret);
	}

	/** 
	 * 再生状態を取得する
	 * @param playId Playで取得したID
	 * @return SAL_STATE_PLAYING、SAL_STATE_PAUSED、SAL_STATE_STOPPED のいずれか、不正であれば負数が返る（SAL_ERR_PLAY_NOT_PLAYING、SAL_ERR_PLAY_INVALID_PLAYなど）
	 */
	public static int GetState(int playId)
	{
		int ret = simpleal_get_state(playId);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING || ret == SAL_ERR_PLAY_INVALID_PLAY || ret == SAL_ERR_STREAMING_NOT_PLAYING) {
				return ret;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_get_state(" + playId + ") = " + ret);
		}
		return ret;
	}
	
	/** 
	 * 再生タイプを取得する
	 * @param playId Playで取得したID
	 * @return SAL_TYPE_NONE、SAL_TYPE_PLAY、SAL_TYPE_STREAMING のいずれか
	 */
	public static int GetPlayType(int playId)
	{
		int ret = simpleal_get_play_type(playId);
		if (0 > ret) {
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_get_play_type(" + playId + ") = " + ret);
		}
		return ret;
	}

	/** 
	 * 再生用のユニークキーを取得する
	 * @param playId Playで取得したID
	 * @return 失敗時は0を返す
	 */
	public static int GetUniqueKey(int playId)
	{
		int ukey = simpleal_get_unique_key(playId);
		if (0 > ukey) {
			Debug.LogError(ukey);
			return 0;
		}
		return ukey;
	}
	
	/** 
	 * 再生が有効かを判定する
	 * @param playId Playで取得したID
	 * @param uniqueKey GetUniqueKeyで取得したキー
	 * @return 記録された時点での再生である場合はtrue、そうでなければfalse
	 */
	public static bool IsValid(int playId, int uniqueKey)
	{
		return (0 == simpleal_is_valid(playId, uniqueKey)) ? true : false;
	}
	
	/** 
	 * 再生タグを設定する
	 * <br/>
	 * アプリケーション側でトラッキングそたいプレイヤーにタグを設定する（最大256文字の可変長）
	 * @param playId Playで取得したID
	 * @param tag 文字列
	 * @return 成功時はtrue
	 */
	public static bool SetTextTag(int playId, string tag)
	{
		return 0 == simpleal_set_tag(playId, tag, tag.Length);
	}
	
	/** 
	 * プレイヤーのタグを取得する
	 * @param playId Playで取得したID
	 * @return タグ（文字列）、失敗時はnullが返る
	 */
	public static string GetTextTag(int playId)
	{
		IntPtr p = simpleal_get_tag(playId);
		int size = simpleal_get_tag_size(playId);
		if (IntPtr.Zero == p) { return null; }
		return ToStr(p, size);
	}
	
	/** 
	 * 全ての再生を停止する
	 * @return {@link SAL_OK}
	 */
	public static int StopAll()
	{
		return simpleal_stop_all();
	}
	
	/** 
	 * 音声PCM再生中の全ての再生を停止する
	 * @return {@link SAL_OK}
	 */
	public static int StopPCMAll()
	{
		return simpleal_stop_pcm_all();
	}

	/** 
	 * 音声PCM再生中の全てを一時停止、または一時停止を解除する
	 * @param pause 停止するならtrue、停止解除ならfalse
	 */
	public static void PauseAll(bool pause)
	{
		simpleal_pause_all((byte)(pause ? 1 : 0));
	}
	
	
	/** 
	 * 再生中の数を取得する
	 * @return 再生中の数
	 */
	public static int GetPlayCount()
	{
		return simpleal_get_play_count();
	}
	
	/** 
	 * 同時に存在出来る最大数を取得する
	 * <br/>
	 * 同時に存在出来る数は、厳密な音声再生数でなく、ポーズされた状態なども含む
	 * @return 最大数
	 */
	public static int GetPlayMax()
	{
		return simpleal_get_play_max();
	}
	
	/** 
	 * 再生中ではない待機数を取得する
	 * @return 待機数
	 */
	public static int QueryIdleCount()
	{
		return simpleal_query_idle_count();
	}
	
	/** 
	 * 再生IDからバッファIDに変換する
	 * @param playId Playで取得したID
	 * @return バッファID、失敗時は例外
	 */
	public static int GetPlayIdToBufferId(int playId)
	{
		int ret = simpleal_pcm_playid_to_bufferid(playId);
		if (0 > ret) {
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_pcm_playid_to_bufferid(" + playId + ") = " + ret);
		}
		return ret;
	}

	/** 
	 * 設定されている再生数制限を取得する
	 */
	 public static int GetPlayLimit()
	 {
	 	int ret = simpleal_device_selected_play_limit_mono();
		if (0 > ret) { return 0; }
		return ret;
	 }

	/** 
	 * マスターのボリュームを設定する
	 * @param volume 現状0.0～1.0
	 */
	public static void SetMasterVolume(float volume)
	{
		simpleal_volume_master(volume);
	}
	
	/** 
	 * ボリュームを設定する
	 * @param playId Playで取得したId
	 * @param volume 0.0～1.0
	 * @return 成功時はtrue、失敗時はfalseに見えて例外
	 */
	public static bool SetVolume(int playId, float volume)
	{
		int ret = simpleal_volume(playId, volume);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING) {
				return false;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_volume(" + playId + ") = " + ret);
		}
		return (0 == ret);
	}

	/** 
	 * ボリュームを取得する
	 * @param playId Playで取得したId
	 * @return 0.0～1.0、失敗時も負数に見えて例外
	 */
	public static float GetVolume(int playId)
	{
		float ret = simpleal_get_volume(playId);
		if (0.0f > ret) {
			int iret = (int)(ret);
			if (iret == SAL_ERR_PLAY_NOT_PLAYING) { return (int)(ret); }
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_get_volume(" + playId + ") = " + iret);
		}
		return ret;
	}

	/** 
	 * パンニングを設定する
	 * @param playId Playで取得したId
	 * @param left_right -1.0～1.0
	 * @return 成功時はtrue、失敗時はfalseに見えて例外
	 */
	public static bool SetPanning(int playId, float left_right)
	{
		int ret = simpleal_panning(playId, left_right);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING) {
				return false;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_panning(" + playId + ") = " + ret);
		}
		return (0 == ret);
	}

	/** 
	 * パンニングを取得する
	 * @param playId Playで取得したId
	 * @return -1.0～1.0、失敗時も負数に見えて例外
	 */
	public static float GetPanning(int playId)
	{
		float ret = simpleal_get_panning(playId);
		if (-1.0f > ret) {
			int iret = (int)(ret);
			if (iret == SAL_ERR_PLAY_NOT_PLAYING) { return (int)(ret); }
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_volume(" + playId + ") = " + iret);
		}
		return ret;
	}
	
	/** 
	 * 再生の正規化時間（%的なもの）を取得する
	 * @param playId Playで取得したId
	 * @return 0.0～1.0が正常値、失敗時も負数に見えて例外
	 */
	public static float GetNormalizedTime(int playId)
	{
		float ret = simpleal_get_normalized_time(playId);
		if (0.0f > ret) {
			int iret = (int)(ret);
			if (iret == SAL_ERR_PLAY_NOT_PLAYING) { return 0.0f; }
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_get_normalized_time(" + playId + ") = " + iret);
		}
		return ret;

	}
	
	/** 
	 * 再生の正規化時間（%的なもの）を設定する
	 * @param playId Playで取得したId
	 * @param nt 0.0～1.0
	 * @return 成功時はtrue、失敗時はfalseに見えて例外
	 */
	public static bool SetNormalizedTime(int playId, float nt)
	{
		int ret = simpleal_set_normalized_time(playId, nt);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING) {
				return false;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_set_normalized_time(" + playId + ") = " + ret);
		}
		return (0 == ret);
	}
	
	/** 
	 * 再生時間（秒数）を取得する
	 * @param playId Playで取得したId
	 * @return 再生時間（秒数）、失敗時も負数に見えて例外
	 */
	public static float GetSecTimeTotal(int playId)
	{
		float ret = simpleal_get_sec_time_total(playId);
		if (0.0f > ret) {
			int iret = (int)(ret);
			if (iret == SAL_ERR_PLAY_NOT_PLAYING) { return 0.0f; }
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_get_sec_time_total(" + playId + ") = " + iret);
		}
		return ret;
	}
	
	/** 
	 * 再生時間（秒数OffSet）を取得する
	 * @param playId Playで取得したId
	 * @return 再生時間（秒数）、失敗時も負数に見えて例外
	 */
	public static float GetSecTime(int playId)
	{
		float ret = simpleal_get_sec_time(playId);
		if (0.0f > ret) {
			int iret = (int)(ret);
			if (iret == SAL_ERR_PLAY_NOT_PLAYING) { return 0.0f; }
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_get_sec_time(" + playId + ") = " + iret);
		}
		return ret;
	}
	
	/** 
	 * 再生時間（秒数OffSet）を設定する
	 * @param playId Playで取得したId
	 * @oaran st 秒数
	 * @return 成功時はtrue、失敗時はfalseに見えて例外
	 */
	public static bool SetSecTime(int playId, float st)
	{
		int ret = simpleal_set_sec_time(playId, st);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING) {
				return false;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_set_sec_time(" + playId + ") = " + ret);
		}
		return (0 == ret);
	}
	
	/** 
	 * ループ再生を設定する
	 * @param playId Playで取得したId
	 * @oaran loop trueなら再生
	 * @return 成功時はtrue、失敗時はfalseに見えて例外
	 */
	public static bool SetLoop(int playId, bool loop)
	{
		int ret = simpleal_set_loop(playId, (byte)(loop ? 1 : 0));
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING || ret == SAL_ERR_PLAY_ALREADY_STOPPED) {
				return false;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_set_loop(" + playId + ") = " + ret);
		}
		return (0 == ret);
	}
	
	/** 
	 * ループ再生かを取得する
	 * @param playId Playで取得したId
	 * @return 成功時はtrue、失敗時はfalseに見えて例外
	 */
	public static bool IsLoop(int playId)
	{
		int ret = simpleal_is_loop(playId);
		if (0 > ret) {
			if (ret == SAL_ERR_PLAY_NOT_PLAYING) {
				return false;
			}
			throw new System.Exception("ERROR: SimpleALForCS.simpleal_is_loop(" + playId + ") = " + ret);
		}
		return (0 == ret);
	}
	
	/** 
	 * プリミティブ型のポインタを文字列に変換する
	 */
	public static string ToStr(IntPtr p)
	{
		return Marshal.PtrToStringAnsi(p);
	}

	/** 
	 * プリミティブ型のポインタを文字列に変換する
	 */
	public static string ToStrSafe(IntPtr p)
	{
		string ret = Marshal.PtrToStringAnsi(p);
		return (ret != null) ? ret : string.Empty;
	}
	
	/** 
	 * プリミティブ型のポインタを文字列に変換する
	 */
	public static string ToStr(IntPtr p, int len)
	{
		return Marshal.PtrToStringAnsi(p, len);
	}

	/** 
	 * プリミティブ型のポインタを文字列に変換する
	 */
	public static string ToStrSafe(IntPtr p, int len)
	{
		string ret = Marshal.PtrToStringAnsi(p, len);
		return (ret != null) ? ret : string.Empty;
	}
	
	#endregion

	#region Internal Data Structs
	// ---------------
	// External Struct
	[Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class SIMPLEAL_BUFFER_INFO {
		public int pcmSize;
		public int frequency;
		public int channelCount;
		public int bitrate;
		public float secTimeLength;
		public int pcmSizePerSec;
	};
	#endregion
}
