/*
 * Wraps the native gpuv video plugin for Unity through P/Invoke and tracks the videos it plays.
 * Native work is split into sources, players and renderers, each named by an integer ID, and a
 * player is opened on a source ID while a renderer is opened on a player ID. Create chains the
 * three: it opens a source from a URI, opens a VPX player on it, and opens a GLES renderer that
 * draws into a new Texture2D's native texture. The resulting Video holds all three IDs and joins
 * the static VideoList. Open must run first; Update is then called repeatedly to advance the
 * plugin and poll each listed Video, and Close shuts the plugin down and unloads the Android asset
 * manager.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

using GPUN = System.Single;
using GPUI = System.Int32;
using GPUCP = System.Int32;
using GPUU = System.UInt32;
using GPUD = System.Double;
using GPub = System.Byte;

/// <summary>
/// Video C# 包装类
/// </summary>
public class GPUVForCS
{
    #region "労 C API Constants 労"
    /// <summary>单元返回成功代码</summary>
    public const GPUI GPUV_OK               = 0;
    /// <summary>单元返回值无效代码</summary>
    public const GPUI GPUV_INVALID_ID       = -1;
    /// <summary>GPUV播放完毕代码</summary>
    public const GPUI GPUV_FINISHED         = -2;
    /// <summary>GPUV Open-已经Open了</summary>
    public const GPUI GPUV_ERR_OPEN_ALREADY             = -10001;
    /// <summary>GPUV Open-无效设备ID</summary>
    public const GPUI GPUV_ERR_OPEN_INVALID_DEVICE_ID   = -10002;
    /// <summary>GPUV Open-设备为空</summary>
    public const GPUI GPUV_ERR_OPEN_NULL                = -10003;
    /// <summary>GPUV Open-系统函数打开失败</summary>
    public const GPUI GPUV_ERR_OPEN_FAILED_SYSTEM       = -10003;
    /// <summary>GPUV Source-add没有空了</summary>
    public const GPUI GPUV_ERR_SOURCE_FULL             = -10101;
    /// <summary>GPUV Source-无效的ID</summary>
    public const GPUI GPUV_ERR_SOURCE_INVALID_ID       = -10102;
    /// <summary>GPUV Source-没有调用过Open方法</summary>
    public const GPUI GPUV_ERR_SOURCE_NOT_OPEN         = -10103;
    /// <summary>GPUV Source-无效的URI</summary>
    public const GPUI GPUV_ERR_SOURCE_BAD_PATH         = -10104;
    /// <summary>GPUV Source-在指定后端无法找到URI对应文件</summary>
    public const GPUI GPUV_ERR_SOURCE_NOT_FOUND        = -10106;
    /// <summary>GPUV Source-逻辑错误</summary>
    public const GPUI GPUV_ERR_SOURCE_BAD_LOGIC        = -10107;
    /// <summary>GPUV Source-不能使用此类型的数据源</summary>
    public const GPUI GPUV_ERR_SOURCE_INVALID_SOURCE_TYPE = -10108;
    /// <summary>GPUV Source-路径过长</summary>
    public const GPUI GPUV_ERR_SOURCE_TOO_BIG_PATH     = -10109;
    /// <summary>GPUV Source-SEEK时失败</summary>
    public const GPUI GPUV_ERR_SOURCE_SEEK_FAILED      = -10110;
    /// <summary>GPUV Source-TELL时失败</summary>
    public const GPUI GPUV_ERR_SOURCE_TELL_FAILED      = -10111;
    /// <summary>GPUV Source-READ时失败</summary>
    public const GPUI GPUV_ERR_SOURCE_READ_FAILED      = -10112;
    /// <summary>GPUV Source-未知URI类型</summary>
    public const GPUI GPUV_ERR_SOURCE_UNKNOWN_URI_TYPE = -10113;
    /// <summary>GPUV Play-添加播放器时没有空位了</summary>
    public const GPUI GPUV_ERR_PLAY_FULL               = -10201;
    /// <summary>GPUV Play-无效播放器ID</summary>
    public const GPUI GPUV_ERR_PLAY_INVALID_ID         = -10202;
    /// <summary>GPUV Play-未调用Open方法</summary>
    public const GPUI GPUV_ERR_PLAY_NOT_OPEN           = -10203;
    /// <summary>GPUV Play-播放器类型与渲染器不匹配</summary>
    public const GPUI GPUV_ERR_PLAY_MISSMATCH_RENDER   = -10204;
    /// <summary>GPUV Play-逻辑错误</summary>
    public const GPUI GPUV_ERR_PLAY_BAD_LOGIC          = -10205;
    /// <summary>GPUV Play-播放器类型不支持</summary>
    public const GPUI GPUV_WARN_PLAY_NOT_SUPPORT_PLAYTYPE = -10206;
    /// <summary>GPUV Play-无效的播放类型</summary>
    public const GPUI GPUV_ERR_PLAY_INVALID_PLAYTYPE      = -10208;
    /// <summary>GPUV Play-已经是播放状态了</summary>
    public const GPUI GPUV_WARN_PLAY_ALREADY_PLAYING   = 10211;
    /// <summary>GPUV Play-当前不是播放状态</summary>
    public const GPUI GPUV_WARN_PLAY_NOT_PLAYING       = 10212;
    /// <summary>GPUV Play-等待播放</summary>
    public const GPUI GPUV_WARN_PLAY_WAIT              = 10213;
    /// <summary>GPUV Play-已经停止了</summary>
    public const GPUI GPUV_WARN_PLAY_ALREADY_STOP      = 10214;
    /// <summary>GPUV Play-播放正在结束</summary>
    public const GPUI GPUV_WARN_PLAY_IS_ENDING         = 10215;
    /// <summary>GPUV Play-播放时间长度为0</summary>
    public const GPUI GPUV_ERR_PLAY_TIMELEN_IS_ZERO    = -10221;
    /// <summary>GPUV 后端不支持多渲染同时使用</summary>
    public const GPUI GPUV_ERR_PLAY_NOT_SUPPORT_PLAY_MULTI  = -10231;
    /// <summary>GPUV 后端播放器不支持音量功能</summary>
    public const GPUI GPUV_ERR_PLAY_NOT_SUPPORT_VOLUME      = -10232;
    /// <summary>GPUV 数据源不支持动态</summary>
    public const GPUI GPUV_ERR_PLAY_NOT_SUPPORT_SRC_DYNAMIC = -10233;
    /// <summary>GPUV 渲染器不支持动态</summary>
    public const GPUI GPUV_ERR_PLAY_NOT_SUPPORT_REND_DYNAMIC= -10234;
    /// <summary>GPUV 渲染器不支持多主显缓冲区</summary>
    public const GPUI GPUV_ERR_PLAY_NOT_SUPPORT_REND_MULTI  = -10235;
    /// <summary>GPUV Play-播放器内部错误（为未知错误）</summary>
    public const GPUI GPUV_ERR_PLAY_INTERNAL           = -10299;
    /// <summary>GPUV Render-渲染器添加时空间已</summary>
    public const GPUI GPUV_ERR_RENDER_FULL               = -10301;
    /// <summary>GPUV Render-无效的渲染器ID</summary>
    public const GPUI GPUV_ERR_RENDER_INVALID_ID         = -10302;
    /// <summary>GPUV Render-无效的播放器ID</summary>
    public const GPUI GPUV_ERR_RENDER_INVALID_PLAY       = -10303;
    /// <summary>GPUV Render-无效的打开状态</summary>
    public const GPUI GPUV_ERR_RENDER_NOT_OPEN           = -10304;
    /// <summary>GPUV Render-不支持的渲染类型（开发人员定义的类型错误！ID）</summary>
    public const GPUI GPUV_ERR_RENDER_NOT_SUPPORT_RENDERTYPE    = -10305;
    /// <summary>GPUV Render-不支持播放类型（渲染器与播放器不匹配）</summary>
    public const GPUI GPUV_ERR_RENDER_NOT_SUPPORT_PLAYTYPE      = -10306;
    /// <summary>GPUV Render-无效的渲染类型（未知类型）</summary>
    public const GPUI GPUV_ERR_RENDER_INVALID_RENDERTYPE        = -10307;
    /// <summary>GPUV Render-逻辑错误</summary>
    public const GPUI GPUV_ERR_RENDER_BAD_LOGIC                 = -10308;
    /// <summary>GPUV Render-不支持后端渲染，让应用程序处理</summary>
    public const GPUI GPUV_ERR_RENDER_IS_EXTERNAL               = -10309;
    /// <summary>GPUV Render-着色器指令错误</summary>
    public const GPUI GPUV_ERR_RENDER_SHADER_ERR                = -10321;
    /// <summary>GPUV Render-着色器ID错误</summary>
    public const GPUI GPUV_ERR_RENDER_SHADER_BAD_ID             = -10322;
    /// <summary>GPUV Render-着色器参数错误</summary>
    public const GPUI GPUV_ERR_RENDER_SHADER_BAD_PARAM          = -10323;
    /// <summary>GPUV Render-着色器未实现功能</summary>
    public const GPUI GPUV_ERR_RENDER_SHADER_NOT_IMPL           = -10324;
    /// <summary>GPUV Update-更新已经被锁了</summary>
    public const GPUI GPUV_WARN_UPDATE_ISLOCK     = 10401;
    /// <summary>GPUV Update-更新正在进行状态下再次更新</summary>
    public const GPUI GPUV_WARN_UPDATE_DUPLICATED = 10402;
    /// <summary>GPUV Backend-Function is not vaild (may not mounted function)</summary>
    public const GPUI GPUV_ERR_BACKEND_FUNC_IS_NULL   = 10501;
    /// <summary>GPUV Backend-Device id is invalid</summary>
    public const GPUI GPUV_ERR_BACKEND_INVALID_DEVICE = 10502;
    /// <summary>GPUV Backend-Loading Dynamic-Library has faild</summary>
    public const GPUI GPUV_ERR_BACKEND_DLL_LOAD_FAILED= 10503;
    #endregion
    #region "労 GPUV Enum Constants 労"
    /// <summary>数据源类型-无</summary>
    public const GPUI GPUV_SOURCE_TYPE_NONE = 0;
    /// <summary>数据源类型-文件流</summary>
    public const GPUI GPUV_SOURCE_TYPE_FILE_STREAMING = 1;
    /// <summary>数据源类型-缓冲区流</summary>
    public const GPUI GPUV_SOURCE_TYPE_MEM_STREAMING = 2;
    /// <summary>数据源类型-APK流(仅支持Android下assets路径)</summary>
    public const GPUI GPUV_SOURCE_TYPE_APK_STREAMING = 3;
    /// <summary>数据源类型-保留</summary>
    public const GPUI GPUV_SOURCE_TYPE_RESERVED_04 = 4;
    /// <summary>数据源类型-保留</summary>
    public const GPUI GPUV_SOURCE_TYPE_RESERVED_05 = 5;
    /// <summary>数据源类型-最大验证数值</summary>
    public const GPUI GPUV_SOURCE_TYPE_MAXNUM = 6;
    /// <summary>播放器播放状态-停止</summary>
    public const GPUI GPUV_PLAY_STATE_STOP = 101;
    /// <summary>播放器播放状态-播放中</summary>
    public const GPUI GPUV_PLAY_STATE_PLAYING = 102;
    /// <summary>播放器播放状态-暂停</summary>
    public const GPUI GPUV_PLAY_STATE_PAUSED = 103;
    /// <summary>播放器播放状态-结束</summary>
    public const GPUI GPUV_PLAY_STATE_END = 104;
    /// <summary>
    /// Its one value equals GPUV_PLAY_STATE_PLAYING (102), so after a cast it can be compared with
    /// the int state that UpdateState passes to an OnStateCallback.
    /// </summary>
    public enum State { READY_TO_PLAY = GPUV_PLAY_STATE_PLAYING, } // the state a Create callback gets once the video shows
    /// <summary>渲染器选项-无</summary>
    public const GPUI GPUV_RENDER_OPTION_NONE = 0;
    /// <summary>渲染器选项-可用</summary>
    public const GPUI GPUV_RENDER_OPTION_ENABLE = 1;
    /// <summary>渲染器选项-使用原生-纹理-显示缓冲区</summary>
    public const GPUI GPUV_RENDER_OPTION_NATIVE_TEXTURE = 16;
    /// <summary>渲染器选项-使用原生-渲染-显示缓冲区</summary>
    public const GPUI GPUV_RENDER_OPTION_NATIVE_RENDERING = 32;
    /// <summary>播放器选项-无</summary>
    public const GPUI GPUV_PLAY_OPTION_NONE = 0;
    /// <summary>播放器选项-启动</summary>
    public const GPUI GPUV_PLAY_OPTION_START = 0x1;
    /// <summary>播放器选项-循环</summary>
    public const GPUI GPUV_PLAY_OPTION_LOOPING = 0x2;
    /// <summary>播放器选项-预处理</summary>
    public const GPUI GPUV_PLAY_OPTION_PREPARE_PLAY = 268435456;
    /// <summary>播放类型-无</summary>
    public const GPUI GPUV_PLAY_TYPE_NONE = 0;
    /// <summary>播放类型-VPX</summary>
    public const GPUI GPUV_PLAY_TYPE_VPX = 1;
    /// <summary>播放类型-MP4</summary>
    public const GPUI GPUV_PLAY_TYPE_MP4 = 2;
    /// <summary>播放类型-OGG</summary>
    public const GPUI GPUV_PLAY_TYPE_OGG = 3;
    /// <summary>播放类型-AVI</summary>
    public const GPUI GPUV_PLAY_TYPE_AVI = 4;
    /// <summary>播放类型-MPG</summary>
    public const GPUI GPUV_PLAY_TYPE_MPG = 5;
    /// <summary>播放类型-ASF</summary>
    public const GPUI GPUV_PLAY_TYPE_ASF = 6;
    /// <summary>播放类型-RM</summary>
    public const GPUI GPUV_PLAY_TYPE_RM = 7;
    /// <summary>播放类型-WMV</summary>
    public const GPUI GPUV_PLAY_TYPE_WMV = 8;
    /// <summary>播放类型-保留</summary>
    public const GPUI GPUV_PLAY_TYPE_RESERVED_09 = 9;
    /// <summary>播放类型-保留</summary>
    public const GPUI GPUV_PLAY_TYPE_RESERVED_10 = 10;
    /// <summary>播放类型-保留</summary>
    public const GPUI GPUV_PLAY_TYPE_RESERVED_11 = 11;
    /// <summary>播放类型-最大验证数值</summary>
    public const GPUI GPUV_PLAY_TYPE_MAXNUM = 12;
    /// <summary>渲染类型-无</summary>
    public const GPUI GPUV_RENDER_TYPE_NONE = 0;
    /// <summary>渲染类型-OpenGL ES</summary>
    public const GPUI GPUV_RENDER_TYPE_GLES = 1;
    /// <summary>渲染类型-软件</summary>
    public const GPUI GPUV_RENDER_TYPE_SOFT = 2;
    /// <summary>渲染类型-保留</summary>
    public const GPUI GPUV_RENDER_TYPE_RESERVED_03 = 3;
    /// <summary>渲染类型-最大验证数值</summary>
    public const GPUI GPUV_RENDER_TYPE_MAXNUM = 4;
    /// <summary>像素格式-无</summary>
    public const GPUI GPUV_PIXEL_FMT_NONE = 0;
    /// <summary>像素格式-RGB 24 Byte</summary>
    public const GPUI GPUV_PIXEL_FMT_RGB24 = 1;
    /// <summary>像素格式-I420</summary>
    public const GPUI GPUV_PIXEL_FMT_I420 = 2;
    /// <summary>数据源最大长度</summary>
    public const GPUI GPUV_SOURCE_PATH_CAPACITY = 512;
    #endregion
    /// <summary>
    /// Library name that every DllImport below binds to; the runtime resolves it to a file name
    /// using the platform's native-library naming rules.
    /// </summary>
    private const string PluginName = "gpuv";
    /// <summary>
    /// Every import uses cdecl, and so does the render callback delegate, so the native exports
    /// must use the same convention.
    /// </summary>
    private const CallingConvention CC = CallingConvention.Cdecl;
    /// <summary>数据源类型-信息大小 540</summary>
    public const GPUI GPUV_SOURCE_INFO_SIZE = 540;
    #region "gpuv.h"
	/// <summary>
	/// Returns a byte rather than a bool; the IsOpened wrapper treats only the value 1 as true.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPub gpuv_is_opened ();
	/// <summary>
	/// Sets the pool sizes for sources, players and renderers; Open passes one capacity for all
	/// three, and a negative result is an error code.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_open (GPUCP sourceMax, GPUCP playMax, GPUCP renderMax);
	/// <summary>
	/// Takes the same three pool sizes as gpuv_open; no wrapper calls it.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_reset (GPUCP sourceMax, GPUCP playMax, GPUCP renderMax);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern void gpuv_close ();
	/// <summary>
	/// Advances every native player by deltaTime. A negative result is an error, and a positive
	/// result is one of the WARN codes, such as GPUV_WARN_UPDATE_ISLOCK.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_update (GPUD deltaTime);
	/// <summary>
	/// The lock flag travels as a byte, so UpdateLock converts its bool to 1 or 0.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern void gpuv_update_lock (GPub lock_);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPub gpuv_is_updating ();
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPub gpuv_source_backend_is_mounted (GPUI sourceType);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPub gpuv_play_backend_is_mounted (GPUI playType);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPub gpuv_render_backend_is_mounted (GPUI renderType);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_source_is_opened (GPUI sourceId);
	/// <summary>
	/// The path is passed together with an explicit length; extraParam is an opaque pointer, and
	/// for memory sources the info struct documents it as an address.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_source_open (GPUI soruceType, string path, GPUI pathLen, GPUI sourceStart, GPUI sourceSize, IntPtr extraParam);
	/// <summary>
	/// Returns a non-negative source ID or a negative error code. The string is marshaled as a
	/// null-terminated ANSI buffer, which is the DllImport default.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_source_open_from_uri (string uri, GPUI uriLen, GPUI sourceStart, GPUI sourceSize);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_source_close (GPUI sourceId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_source_close_all ();
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_source_close_type_all (GPUI sourceType);
	/// <summary>
	/// Returns a pointer into native memory that is laid out like GPUV_SOURCE_INFO; it must be
	/// copied out with Marshal.PtrToStructure before the fields can be read.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern IntPtr gpuv_source_info (GPUI sourceId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_is_opened (GPUI playId);
	/// <summary>
	/// The start and loop flags are bytes, 1 or 0. The advanced variant below also takes a play
	/// type and a start time.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_open (GPUI sourceId, GPub start, GPub loop);
	/// <summary>
	/// Create calls this with GPUV_PLAY_TYPE_VPX, and its offset becomes the time argument; the
	/// result is a player ID, or negative on failure.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_open_advanced (GPUI sourceId, GPUI playType, GPub start, GPub loop, GPUD time);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_play (GPUI playId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_pause (GPUI playId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_pause_all ();
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_resume_all ();
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_stop (GPUI playId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_stop_all ();
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_close (GPUI playId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_close_all ();
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_close_type_all (GPUI playType);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_close_by_source (GPUI sourceId);
	/// <summary>
	/// Seeks the player to an absolute time; the Time setter calls it and ignores the result.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_time (GPUI playId, GPUD time);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUD gpuv_play_get_time (GPUI playId);
	/// <summary>
	/// Seeks by a normalized position; the wrapper's doc gives the range as 0.0 to 1.0.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_normalize_time (GPUI playId, GPUD normal);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUD gpuv_play_get_normalize_time (GPUI playId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_get_option (GPUI playId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_set_loop (GPUI playId, GPub loop);
	/// <summary>
	/// Returns a pointer to a native block laid out like GPUV_PLAY_INFO, or IntPtr.Zero; Create
	/// checks for zero before copying it.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern IntPtr gpuv_play_info (GPUI playId);
	/// <summary>
	/// Returns one of the GPUV_PLAY_STATE_* values (101 to 104); every state getter on Video
	/// compares its result against them.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_state (GPUI playId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPub gpuv_play_is_prepare (GPUI playId);
	/// <summary>
	/// Each buffer query takes a buffer index, so a player can expose several frame buffers, and
	/// width, height, stride and size are reported per index.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern IntPtr gpuv_play_get_buffer (GPUI playId, GPUI bufferIdx);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern IntPtr gpuv_play_get_buffer_line (GPUI playId, GPUI bufferIdx, GPUU y);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUU gpuv_play_get_buffer_stride (GPUI playId, GPUI bufferIdx);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUU gpuv_play_get_buffer_width (GPUI playId, GPUI bufferIdx);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUU gpuv_play_get_buffer_height (GPUI playId, GPUI bufferIdx);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUU gpuv_play_get_buffer_size (GPUI playId, GPUI bufferIdx);
	/// <summary>
	/// Copies the player's buffer into caller-owned memory at externalBuff, which must be large
	/// enough for gpuv_play_get_buffer_size bytes.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_play_fill_external_buffer (GPUI playId, GPUI bufferIdx, IntPtr externalBuff);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_render_is_opened (GPUI renderId);
	/// <summary>
	/// The callback is marshaled as a function pointer, so a managed delegate passed here must stay
	/// referenced for as long as the renderer may call it, or the GC can collect it; Create passes
	/// null.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_render_open (GPUI playId, [MarshalAs (UnmanagedType.FunctionPtr)] GPUV_RENDER_SYNC_CALLBACK callback);
	/// <summary>
	/// The param array is marshaled as a pointer to paramCount ints. Create sends one entry, the
	/// native texture ID, with render type GLES and option NONE.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_render_open_advanced (GPUI playId, [MarshalAs (UnmanagedType.FunctionPtr)] GPUV_RENDER_SYNC_CALLBACK callback, GPUI renderType, GPUU option, GPUI paramCount, GPUI[] param);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_render_close (GPUI renderId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_render_close_all ();
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_render_close_type_all (GPUI renderType);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_render_close_by_play(GPUI playId);
	[DllImport (PluginName, CallingConvention = CC)]
    static extern IntPtr gpuv_render_info (GPUI renderId);
	/// <summary>
	/// Returns the renderer's current frame counter; UpdateState compares it against the last value
	/// it saw to detect a new frame.
	/// </summary>
	[DllImport (PluginName, CallingConvention = CC)]
    static extern GPUI gpuv_render_get_frame (GPUI renderId);
    #endregion
    /// <summary>
    /// Mirrors the native source record with byte packing and a fixed total size. The path is an
    /// inline 512-byte array, so the struct has no pointer to a string. With 4-byte pointers the
    /// fields sum to 4+4+512+4+4+4+4+4 = 540.
    /// </summary>
    [Serializable]
    [StructLayout (LayoutKind.Sequential, Pack = 1,Size = GPUV_SOURCE_INFO_SIZE)]
    public struct GPUV_SOURCE_INFO
    {
        /// <summary>数据源ID</summary>
        public GPUI sourceId;
        /// <summary>数据源类型</summary>
        public GPUI sourceType;
        /// <summary>数据源Path-用于各种Load</summary>
        [MarshalAs (UnmanagedType.ByValArray, SizeConst = GPUV_SOURCE_PATH_CAPACITY)]
        public SByte[] path;
        /// <summary>数据源Path长度</summary>
        public GPUI pathLen;
        /// <summary>附件信息-MEMORY时，此字段为内存地址</summary>
        public IntPtr extraParam;
        /// <summary>播放起始</summary>
        public GPUI sourceStart;
        /// <summary>播放块大小</summary>
        public GPUI sourceSize;
        /// <summary>实现指针</summary>
        IntPtr sourceImpl;
    }
    /// <summary>
    /// Mirrors the native player record with byte packing, so field order and types must match the
    /// native header exactly. Create copies one of these out of native memory and hands it to the
    /// Video constructor, which keeps a snapshot of its size and timing fields. The private
    /// advanced pointer is kept only so that the layout stays aligned.
    /// </summary>
    [Serializable]
    [StructLayout (LayoutKind.Sequential, Pack = 1)]
    public struct GPUV_PLAY_INFO
    {
        /// <summary>播放器ID</summary>
        public GPUI playId;
        /// <summary>播放器类型</summary>
        public GPUI playType;
        /// <summary>源ID</summary>
        public GPUI sourceId;
        /// <summary>状态</summary>
        public GPUI state;
        /// <summary>当前时间</summary>
        public GPUD time;
        /// <summary>时间长度</summary>
        public GPUD timeLength;
        /// <summary>FPS</summary>
        public GPUD timeFps;
        /// <summary>单帧显示时间</summary>
        public GPUD timeOneFrameDur;
        /// <summary>四帧显示时间</summary>
        public GPUD time4FrameDur;
        /// <summary>十帧显示时间</summary>
        public GPUD time10FrameDur;
        /// <summary>选项</summary>
        public GPUI option;
        /// <summary>像素格式</summary>
        public GPUI pixelFmt;
        /// <summary>宽度</summary>
        public GPUU width;
        /// <summary>宽度平方</summary>
        public GPUU widthPow2;
        /// <summary>实际宽度增益</summary>
        public GPUN widthTexCoord;
        /// <summary>高度</summary>
        public GPUU height;
        /// <summary>高度平方</summary>
        public GPUU heightPow2;
        /// <summary>实际高度增益</summary>
        public GPUN heightTexCoord;
        /// <summary>高级数据区</summary>
        IntPtr advanced;
    }
    /// <summary>
    /// Mirrors the native renderer record with byte packing. The trailing private pointer exists to
    /// keep the layout in step with the native side.
    /// </summary>
    [Serializable]
    [StructLayout (LayoutKind.Sequential, Pack = 1)]
    public struct GPUV_RENDER_INFO
    {
        /// <summary>渲染器ID</summary>
        public GPUI renderId;
        /// <summary>渲染器类型</summary>
        public GPUI renderType;
        /// <summary>渲染器子类型（播放器类型）</summary>
        public GPUI renderSubType;
        /// <summary>播放器ID</summary>
        public GPUI playId;
        /// <summary>捕捉帧（仅用于调试）</summary>
        public GPUI captureFrame;
        /// <summary>选项</summary>
        public GPUI option;
        /// <summary>实现接口</summary>
        IntPtr renderImpl;
    }
	/// <param name="playId">Play identifier.</param>
	/// <param name="renderId">Render identifier.</param>
	/// <param name="bufferIdx">Buffer index.</param>
	/// <param name="buffer">Buffer.</param>
	/// <param name="bufferSize">Buffer size.</param>
	/// <param name="w">The width component.</param>
	/// <param name="h">The height component.</param>
	/// <param name="stride">Stride.</param>
	/// <param name="fmt">Fmt.</param>
    [UnmanagedFunctionPointer(CC)]
    public delegate void GPUV_RENDER_SYNC_CALLBACK (GPUI playId, GPUI renderId, GPUI bufferIdx, IntPtr buffer, GPUU bufferSize, GPUU w, GPUU h, GPUU stride, GPUI fmt);
    /// <summary>
    /// Invoked by UpdateState, inside the static Update call, whenever the polled player state
    /// differs from the last one recorded; state is one of the GPUV_PLAY_STATE_* values.
    /// </summary>
    public delegate void OnStateCallback (Video video, GPUI state);
    /// <summary>查询后端状态</summary>
    public static bool IsOpened
    {
        // Any byte other than 1 counts as not opened.
        get { return 1 == gpuv_is_opened (); }
    }
    /// <summary>@brief 指定数据源的后端已经挂载（有效）</summary>
    /// <returns><c>true</c>, if backend source is mounted, <c>false</c> otherwise.</returns>
    /// <param name="sourceType">Source type.</param>
    public static bool IsMountedSourceBackend (GPUI sourceType)
    {
        // The source type is one of the GPUV_SOURCE_TYPE_* values; for example, APK streaming
        // reads assets through the asset manager that OpenJni registers.
        return 1 == gpuv_source_backend_is_mounted(sourceType);
    }
    /// <summary>指定播放的后端已挂载（有效）</summary>
    /// <returns><c>true</c>, if backend play is mounted, <c>false</c> otherwise.</returns>
    /// <param name="playType">Play type.</param>
    public static bool IsMountedPlayBackend (GPUI playType)
    {
        // Create always opens VPX players, so checking GPUV_PLAY_TYPE_VPX here tells a caller
        // whether Create can succeed on this build.
        return 1 == gpuv_play_backend_is_mounted (playType);
    }
    /// <summary>指定渲染的后端已挂载（有效）</summary>
    /// <returns><c>true</c>, if backend render is mounted, <c>false</c> otherwise.</returns>
    /// <param name="renderType">Render type.</param>
    public static bool IsMountedRenderBackend (GPUI renderType)
    {
        // Create always requests GPUV_RENDER_TYPE_GLES, so that is the type worth checking before
        // calling it.
        return 1 == gpuv_render_backend_is_mounted (renderType);
    }
    /// <summary>Loads the java android.</summary>
    /// <param name="activityClassPath">Activity class path.</param>
    static public void OpenJni (string activityClassPath)
    {
        // Reads the static currentActivity field of the given Java class; Open passes the Unity
        // player class.
        AndroidJavaClass unityClass = new AndroidJavaClass (activityClassPath);
        AndroidJavaObject activity = unityClass.GetStatic<AndroidJavaObject> ("currentActivity");
        AndroidJavaClass envClass = new AndroidJavaClass ("com.gpuv.env");
        // Hands the activity's AssetManager to the com.gpuv.env Java class, which gives the native
        // side a way to read files packed in the APK.
        envClass.CallStatic ("loadAssetManager", activity.Call<AndroidJavaObject> ("getAssets"));
    }
    ///<summary>卸载Java</summary>
    static public void CloseJni ()
    {
        // Calls unloadAssetManager, the counterpart of OpenJni; Close calls this after the native
        // library has shut down.
        AndroidJavaObject envClass = new AndroidJavaClass ("com.gpuv.env");
        envClass.CallStatic ("unloadAssetManager");
    }
    /// <summary>初始化库</summary>
    /// <returns><c>true</c>, if was opened, <c>false</c> otherwise.</returns>
    /// <param name="capacity">.</param>
    public static bool Open (GPUI capacity)
    {
        // The asset manager is registered before the native library opens. If gpuv_open then
        // fails, this method returns without undoing that registration.
        OpenJni("com.unity3d.player.UnityPlayer");
        GPUI ret;
        // The same capacity is passed for all three pools, and each Video from Create takes one
        // source, one player and one renderer. For example, Open(4) sizes each pool at four.
        if (0 > (ret = gpuv_open (capacity, capacity, capacity))) {
            Debug.LogWarning("gpuv_open("+capacity+") = "+ret);
            return false;
        }
        return true;
    }
    /// <summary>关闭库</summary>
    public static void Close ()
    {
        // The native side closes first, and only then is the Java asset manager released, which is
        // the reverse of the order used by Open.
        gpuv_close ();
        CloseJni();
    }
    ///<summary>更新</summary>
    ///<param name="deltaTime">时间差值</param>
    public static bool Update (GPUD deltaTime)
    {
        GPUI ret;
        // Only negative results stop the update. A positive warning such as
        // GPUV_WARN_UPDATE_DUPLICATED (10402) still falls through to the polling loop, and the
        // method returns true.
        if (0 > (ret = gpuv_update (deltaTime))) {
            Debug.LogWarning("gpuv_update("+deltaTime+") = "+ret);
            return false;
        }
        // Polling runs after the native update, so each Video sees the frame and state produced by
        // this tick. The Count is read once into e before the loop starts.
        for (int i = 0, e = VideoList.Count; i < e; i++) {
            VideoList [i].UpdateState ();
        }
        return true;
    }
    /// <summary>锁定更新</summary>
    ///<param name="lock_">1 锁定   0 解锁</param>
    public static void UpdateLock (bool lock_)
    {
        // The native flag is a byte, so true becomes 1 and false becomes 0.
        gpuv_update_lock ((byte)(lock_ ? 1 : 0));
    }
    /// <summary>当前是否正在更新（Update调用内）</summary>
    public static bool IsUpdating
    {
        get { return 1 == gpuv_is_updating (); }
    }
    /// <summary>
    /// Shared registry of live Video objects. The constructor adds each new Video, Dispose removes
    /// entries, and Update and StopAll walk the list; 4 is only the starting capacity.
    /// </summary>
    static FastArray<Video> VideoList = new FastArray<Video> (4);
    /// <summary>
    /// One playing video, made up of the three native IDs it owns plus a Texture2D that the
    /// renderer draws into. Its size and timing properties are a snapshot taken at creation, while
    /// the state getters query the native player on every read.
    /// </summary>
    public class Video : IDisposable
    {
        /// <summary>
        /// Copies the play-info snapshot into read-only properties and records the renderer ID and
        /// texture that Create made. It then registers the object for polling.
        /// </summary>
        public Video (ref GPUV_PLAY_INFO pi, GPUI rId, string  uri, Texture2D texture, OnStateCallback callback)
        {
            SourceId = pi.sourceId;
            PlayId = pi.playId;
            RenderId = rId;
            Uri = uri;
            TimeLen = pi.timeLength;
            Fps = pi.timeFps;
            Width = pi.width;
            Height = pi.height;
            WidthPow2 = pi.widthPow2;
            HeightPow2 = pi.heightPow2;
            WidthTexCoord = pi.widthTexCoord;
            HeightTexCoord = pi.heightTexCoord;
            Texture = texture;
            Callback = callback;
            IsValid = true;
            // Starting at GPUV_INVALID_ID (-1) means any real frame number from the first
            // UpdateState counts as a change and sets IsUpdated.
            Frame = GPUV_INVALID_ID;
            // Starting at STOP (101) means a player already running because of autoStart reports
            // PLAYING (102) on the first UpdateState, which fires the callback once. A player that
            // is still stopped fires nothing.
            State = GPUV_PLAY_STATE_STOP;
            IsUpdated = false;
            // Adding to the list is what makes Update poll this video; the constructor is the only
            // place in the shown code that adds to VideoList.
            VideoList.Add (this);
        }
        /// <summary>
        /// Cleared by Dispose. Every property and method checks it before touching the native IDs,
        /// so a disposed Video makes no native calls.
        /// </summary>
        public bool IsValid { get; private set; }
        public GPUI SourceId { get; private set; }
        public GPUI PlayId { get; private set; }
        public GPUI RenderId { get; private set; }
        public string Uri { get; private set; }
        public GPUD TimeLen { get; private set; }
        public GPUD Fps { get; private set; }
        public GPUU Width { get; private set; }
        public GPUU Height { get; private set; }
        public GPUU WidthPow2 { get; private set; }
        public GPUU HeightPow2 { get; private set; }
        public GPUN WidthTexCoord { get; private set; }
        public GPUN HeightTexCoord { get; private set; }
        public Texture2D Texture { get; private set; }
        /// <summary>
        /// Last frame counter read from the renderer, or -1 before the first poll.
        /// </summary>
        public GPUI Frame { get; private set; }
        public GPUI State { get; private set; }
        /// <summary>
        /// True only for the poll in which the frame or the state changed; UpdateState resets it at
        /// the start of each call.
        /// </summary>
        public bool IsUpdated { get; private set; }
        public OnStateCallback Callback { get; private set; }
        /// <summary>
        /// Runs Dispose during finalization if the object was never disposed explicitly; Dispose
        /// suppresses finalization once it has run.
        /// </summary>
        ~Video(){ if (IsValid){ Dispose();} }
        /// <summary>
        /// Releases the native objects in the reverse order of their creation: the renderer (opened
        /// on the player), then the player (opened on the source), then the source. It then
        /// destroys the texture and removes the object from VideoList.
        /// </summary>
        public void Dispose()
        {
            // A second call, or a call from the finalizer after an explicit Dispose, returns here
            // without doing anything.
            if ( ! IsValid) {
                return;
            }
            // Cleared before any native close, so the property getters stop calling into the
            // plugin from this point on.
            IsValid = false;
            // Valid IDs are 0 or above; each ID is reset to -1 after closing, so the same native
            // object is never closed twice through this Video.
            if (GPUV_INVALID_ID < RenderId) {
                gpuv_render_close (RenderId);
                RenderId = GPUV_INVALID_ID;
            }
            if (GPUV_INVALID_ID < PlayId) {
                gpuv_play_close (PlayId);
                PlayId = GPUV_INVALID_ID;
            }
            if (GPUV_INVALID_ID < SourceId) {
                gpuv_source_close (SourceId);
                SourceId = GPUV_INVALID_ID;
            }
            // This relies on Unity's overloaded bool conversion, which is false for a null texture
            // and also for one that has already been destroyed.
            if (Texture) {
                try{UnityEngine.Object.Destroy (Texture);}catch(Exception e){Debug.LogWarning ((object)e);}
                Texture = null;
            }
            for (int i = VideoList.Count - 1; 0 <= i; i--) {
                if (VideoList [i].PlayId == PlayId) {
                    VideoList.RemoveAt (i);
                    break;
                }
            }
            // The native resources are already released, so the finalizer has nothing left to do.
            GC.SuppressFinalize (this);
        }
        /// <summary>播放状态</summary>
        public bool Play
        {
            // True only in the PLAYING state, so a paused video reads false. Setting false calls
            // stop rather than pause.
            get { return IsValid ? GPUV_PLAY_STATE_PLAYING == gpuv_play_state (PlayId) : false; }
            set {
                if (IsValid) {
                    if (value) {
                        gpuv_play_play (PlayId);
                    } else {
                        gpuv_play_stop (PlayId);
                    }
                }
            }
        }
        /// <summary>暂停状态</summary>
        public bool Pause
        {
            get{ return IsValid ? GPUV_PLAY_STATE_PAUSED == gpuv_play_state (PlayId) : false; }
            set {
                if (IsValid) {
                    // The current state is read once to choose the transition. Pausing happens
                    // only from PLAYING, and resuming only from PAUSED, so setting false on a
                    // stopped or ended video does not start it.
                    var state = gpuv_play_state (PlayId);
                    if (value) {
                        if (state == GPUV_PLAY_STATE_PLAYING) {
                            gpuv_play_pause (PlayId);
                        }
                    } else {
                        if (state == GPUV_PLAY_STATE_PAUSED) {
                            gpuv_play_play (PlayId);
                        }
                    }
                }
            }
        }
        /// <summary>时间</summary>
        public GPUD Time
        {
            // A disposed video reads as -1.0, because GPUV_INVALID_ID is converted to double.
            get { return IsValid ? gpuv_play_get_time (PlayId) : GPUV_INVALID_ID; }
            set {
                if (IsValid) {
                    gpuv_play_time (PlayId, value);
                }
            }
        }
        /// <summary>归一化时间[0.0...1.0]</summary>
        public GPUD NormalizeTime
        {
            // The normalized range is 0.0 to 1.0, so the -1.0 returned for a disposed video lies
            // outside it.
            get { return IsValid ? gpuv_play_get_normalize_time (PlayId) : GPUV_INVALID_ID; }
            set {
                if (IsValid) {
                    gpuv_play_normalize_time (PlayId, value);
                }
            }
        }
        /// <summary>
        /// Write-only; the loop flag is not read back here, and it is sent as the byte 1 or 0.
        /// </summary>
        public bool Loop
        {
            set { 
                if (IsValid) {
                    gpuv_play_set_loop (PlayId, (byte)(value ? 1 : 0));
                }
            }
        }
        public bool IsEnd
        {
            // A disposed video reads as ended, whereas IsStop below reads false for one.
            get { return IsValid ? GPUV_PLAY_STATE_END == gpuv_play_state (PlayId) : true;}
        }
        public bool IsStop
        {
            get { return IsValid ? GPUV_PLAY_STATE_STOP == gpuv_play_state (PlayId) : false;}
        }
        public bool IsPreparePlay
        {
            // True only when the native prepare query returns 1; false once the video is disposed.
            get { return IsValid ? 1 == gpuv_play_is_prepare (PlayId) : false;}
        }
        /// <summary>
        /// Called by the static Update once per tick for each listed Video. It refreshes Frame and
        /// State and sets IsUpdated when either one changed.
        /// </summary>
        public void UpdateState()
        {
            if (IsValid) {
                IsUpdated = false;
                // The renderer's frame counter. Any difference from the stored value counts as a
                // new frame, in either direction.
                var frame = gpuv_render_get_frame (RenderId);
                if (Frame != frame) {
                    Frame = frame;
                    IsUpdated = true;
                }
                var state = gpuv_play_state (PlayId);
                // The state changes only here, and the stored State is updated before the callback
                // runs, so a callback reading video.State sees the new value.
                if (State != state) {
                    State = state;
                    IsUpdated = true;
                    if (null != Callback) {
                        Callback (this, State);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds a complete video in four steps: a source from the URI, a VPX player on it, a snapshot
    /// of the player info, and a GLES renderer that targets a new power-of-two texture. It returns
    /// null on failure, after logging the step that failed.
    /// </summary>
    public static Video Create (string uri, bool autoStart, bool loop, GPUD offset, OnStateCallback callback)
    {
        GPUI r;
        // The length passed is uri.Length, a count of UTF-16 chars, while the string itself is
        // marshaled as ANSI bytes; the two agree for ASCII paths, for example 10 for "video.webm".
        // Start and size are both 0.
        if (0 > (r = gpuv_source_open_from_uri (uri, uri.Length, 0, 0))) {
            Debug.LogWarning ("gpuv_source_open_from_uri(" + uri + ", " + uri.Length + ", 0, 0) = " + r);
            return null;
        }
        GPUI rId;
        GPUI sId = r;
        GPUI b;
        // The play type is fixed to VPX; autoStart and loop become 1 or 0 bytes, and offset is
        // passed as the starting time.
        if (0 > (b = gpuv_play_open_advanced (sId, GPUV_PLAY_TYPE_VPX, (byte)(autoStart?1:0), (byte)(loop?1:0), offset))) {
            Debug.LogWarning ("gpuv_play_open_advanced(" + r + ", "+GPUV_PLAY_TYPE_VPX+", " + (byte)(autoStart ? 1 : 0) + ", " + (byte)(loop ? 1 : 0) + ", " + offset + ") = " + b);
            // The player did not open, so the source opened above is closed before returning.
            gpuv_source_close (sId);
            return null;
        }
        GPUV_PLAY_INFO pi;
        IntPtr pi_ptr = IntPtr.Zero;
        // A zero pointer means the player has no info record to read, so no texture or renderer is
        // created.
        if (IntPtr.Zero == (pi_ptr = gpuv_play_info (b))) {
            Debug.LogWarning("gpuv_play_info("+b+") = "+IntPtr.Zero);
            return null;
        }
        // PtrToStructure copies the native block into a managed struct, so the Video receives a
        // fixed snapshot and later native changes do not show in its properties.
        pi = (GPUV_PLAY_INFO)Marshal.PtrToStructure (pi_ptr, typeof (GPUV_PLAY_INFO));
        // The texture uses the padded power-of-two size from the play info rather than width and
        // height, with RGB24 and no mipmaps; widthTexCoord and heightTexCoord are kept on the
        // Video with it.
        Texture2D texture = new Texture2D ((int)pi.widthPow2, (int)pi.heightPow2, TextureFormat.RGB24, false);

        // The texture's native handle is passed as the one render parameter, which is how the GLES
        // renderer knows where to draw.
        int nativeTextureID = texture.GetNativeTextureID ();
        GPUI renderType = GPUV_RENDER_TYPE_GLES;
        GPUU option = GPUV_RENDER_OPTION_NONE;
        const GPUI param_count = 1;
        GPUI[] param = new GPUI[1];
        param [0] = nativeTextureID;
        // A null sync callback is passed, so this renderer invokes no managed callback; new frames
        // are detected by polling gpuv_render_get_frame.
        if (0 > (rId = gpuv_render_open_advanced (b, null, renderType, option, param_count, param))) {
            Debug.LogWarning ("gpuv_render_open_advanced(" + b + ", " + renderType + ", " + option + ", " + param_count + ", " + param + ") = " + rId);
            // Failure cleanup runs in reverse order of creation: the texture first, then the
            // player, then the source.
            try {
                UnityEngine.Object.Destroy (texture);
            } catch (Exception e) {
                Debug.LogWarning (e);
            }
            gpuv_play_close (b);
            gpuv_source_close (sId);
            return null;
        }
        // The constructor registers the new Video in VideoList, so it is polled from the next
        // Update onward.
        return new Video (ref pi, rId, uri, texture, callback);
    }
    /// <summary> 暂停所有视频</summary>
    /// <param name="pause">Pause.</param>
    public static void PauseAll (bool pause)
    {
        // Acts on every native player, including ones without a Video wrapper; a Video's Pause
        // property reflects the result on its next read.
        if (pause) {
            gpuv_play_pause_all ();
        } else {
            gpuv_play_resume_all ();
        }
    }
    /// <summary> 停止所有视频</summary>
    /// <param name="dispose">Dispose.</param>
    public static void StopAll (bool dispose)
    {
        // Closes every native player first, then disposes each listed Video from the end of the
        // list backwards; Dispose also closes each Video's renderer and source and destroys its
        // texture.
        if (dispose) {
            gpuv_play_close_all ();
            for (int i = VideoList.Count - 1; 0 <= i; i--) {
                VideoList [i].Dispose ();
            }
        } else {
            // Stops players without releasing them, so every Video remains valid and can be played
            // again.
            gpuv_play_stop_all ();
        }
    }
}
