using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// =====================================================================================
/// @description : Resources.Load Wrapper Class
/// -------------------------------------------------------------------------------------
/// [Load] Load동기 로드
/// [LoadAsync] 열어놓고 Result.IsDone 와 Result.IsSucceed 를 이용해서 로드 상태 확인
/// [LoadAsync(param Delegate)] Function Delegate를 넘겨주면 로드 완료시 해당 Delegate 호출 (호출 시점은 대리자 종류에 따라 달라질 수 있음)
/// =====================================================================================
public static class ResourcesLoader
{
	/// <summary>
	/// Handle returned by the async loaders; it is filled in by the loader coroutine, not by the
	/// caller.
	/// </summary>
	public sealed class Result
	{
		#region public Member(Property
		public bool IsDone { get; private set; }
		/// <summary>
		/// Success is defined only by Data being non-null; a finished load that found nothing has
		/// IsDone true and IsSucceed false.
		/// </summary>
		public bool IsSucceed	{ get { return( null != this.Data ); } }
		#endregion

		#region Public Member Attribute
		private string			Path;
		public System.Type		Type;
		public bool				Explicit;
		public UnityEngine.Object	Data;
		#endregion

		#region public Constructor
		public Result( string path, System.Type type, bool explicit_ )
		{
			Path		= path;
			Type		= type;
			Explicit	= explicit_;
		}
		#endregion

		#region public Member Function
		/// <summary>
		/// Explicit results use the path unchanged for both lookups, so PlatformPath and CommonPath
		/// are equal and the common retry is skipped in OnLoad.
		/// </summary>
		public String	PlatformPath	{ get { return( true == Explicit ? Path : ResourcesLoader.MakePlatformPath(Path) ); } } 
		public String	CommonPath		{ get { return( true == Explicit ? Path : ResourcesLoader.MakeCommonPath(Path) ); } }

		public void		Open( UnityEngine.Object data )
		{
			this.Data	= data;
			this.IsDone	= true;
		}
		/// <summary>
		/// Resets the handle to not-loaded so the same Result reads as pending again.
		/// </summary>
		public void		Close()
		{
			this.Data	= null;
			this.IsDone	= false;
		}
		#endregion
	}

	#region Private LoadInfo
	private sealed class LoadInfo
	{
		#region <Private> Attribute Member
		public Result			ret;
		public OnResultCallback	callback;
		#endregion
		#region Public Constructor
		public LoadInfo()
		{  }
		#endregion
		#region Public Member Function
		public void Complete( UnityEngine.Object data )
		{
			this.ret.Open( data );
			if	( null != this.callback )
				this.callback( this.ret );
		}
		#endregion
	}
	#endregion

	#region public Delegate
	public	delegate void OnResultCallback( Result ret );
	#endregion

	#region <Private> Attribute Member
	private static LinkedList<LoadInfo>	LoadList			= null;
	#endregion

	#region <Private> StringBuilder
	private static StringBuilder	SBCommon				= new StringBuilder( 256 );
	private static StringBuilder	SBPlatfrom				= new StringBuilder( 256 );
	public static string			STR_COMMON				= "Common/",
									STR_PLATFORM			= "Phone/";
	#endregion

	#region <Private> staic readonly Member

	private static readonly WaitForSeconds	wfs0_1				= new WaitForSeconds(0.1f);
	#endregion

	#region <Private> staic Member
	private	static bool				IsCoroutineSleep		= true;
	#endregion

	#region public Static Function
	public	static string		MakeCommonPath( string path )
	{
		// The builder is reused across calls: truncating to the prefix length keeps "Common/" and
		// drops the previous path, avoiding a new allocation of the prefix.
		if	( 0 == SBCommon.Length )	SBCommon.Append( STR_COMMON );
		else	SBCommon.Length	= STR_COMMON.Length;		// 기존 문자열 유지
		// Common 경로 문자열 만들기
		return( SBCommon.Append( path ).ToString() );
	}
	public	static string		MakePlatformPath( string path )
	{
		// Same reuse as MakeCommonPath; the returned string is a fresh copy, so later calls do not
		// change it.
		if	( 0 == SBPlatfrom.Length )		SBPlatfrom.Append( STR_PLATFORM );
		else	SBPlatfrom.Length = STR_PLATFORM.Length;
		// 플랫폼 경로 문자열 만들기
		return( SBPlatfrom.Append( path ).ToString() );
	}


	#endregion

	#region public Member Function
	/// <summary>지정한 경로의 UnityEngine.Object를 즉시로드.</summary>
	/// <param name='path'>읽어올 자원의 경로</param>
	/// <returns>지정된 경로의 UnityEngine.Object</returns>
	public	static UnityEngine.Object	Load( string path )
	{
		UnityEngine.Object rtn	= null;
		
		// The platform folder takes priority; the common folder is tried only when the platform
		// load returns null.
		if( null != ( rtn = UnityEngine.Resources.Load( ResourcesLoader.MakePlatformPath( path ) ) ) )			return( rtn );
		return( UnityEngine.Resources.Load( ResourcesLoader.MakeCommonPath( path ) ) );
	}
	/// <summary>지정한 경로와 지정한 타입의 UnityEngine.Object를 즉시로드.</summary>
	/// <param name='path'>읽어올 자원의 경로</param>
	/// <param name='type'>가져올 자원의 유형</param>
	/// <returns>지정된 경로의 UnityEngine.Object</returns>
	public	static UnityEngine.Object	Load( string path, System.Type type )
	{
		UnityEngine.Object rtn	= null;
		
		if( null != ( rtn = UnityEngine.Resources.Load( ResourcesLoader.MakePlatformPath( path ), type ) ) )		return( rtn );
		return( UnityEngine.Resources.Load( ResourcesLoader.MakeCommonPath( path ), type ) );
	}
	/// <summary>지정한 경로 그대로의 UnityEngine.Object를 즉시로드.</summary>
	/// <param name='path'>그대로 사용할 자원의 경로</param>
	/// <returns>지정된 경로의 UnityEngine.Object</returns>
	public	static UnityEngine.Object	LoadExplicit( string path )
	{		return( UnityEngine.Resources.Load( path ) );		}
	/// <summary>지정한 경로 그대로와 지정한 타입의 UnityEngine.Object를 즉시로드.</summary>
	/// <param name='path'>그대로 사용할 자원의 경로</param>
	/// <param name='type'>가져올 자원의 유형</param>
	/// <returns>지정된 경로의 UnityEngine.Object</returns>
	public	static UnityEngine.Object	LoadExplicit( string path, System.Type type )
	{		return( UnityEngine.Resources.Load( path, type ) );		}
	/// <summary>지정한 경로의 UnityEngine.Object를 비동기로드.</summary>
	/// <param name='path'>읽어올 자원의 경로</param>
	/// <returns>로드 상태를 담은 Result</returns>
	public	static Result				LoadAsync( string path, bool foremost, OnResultCallback callback )
	{
		return( FireLoadAsync( path, null, false, foremost, callback ) );
	}
	/// <summary>지정한 경로와 지정한 타입의 UnityEngine.Object를 비동기로드.</summary>
	/// <param name='path'>읽어올 자원의 경로</param>
	/// <param name='type'>가져올 자원의 유형</param>
	/// <returns>로드 상태를 담은 Result</returns>
	public	static Result				LoadAsync( string path, System.Type type, bool foremost, OnResultCallback callback )
	{
		return( FireLoadAsync( path, type, false, foremost, callback ) );
	}
	/// <summary>지정한 경로 그대로의 UnityEngine.Object를 비동기로드.</summary>
	/// <param name='path'>그대로 사용할 자원의 경로</param>
	/// <returns>로드 상태를 담은 Result</returns>
	public	static Result				LoadExplicitAsync( string path, bool foremost, OnResultCallback callback )
	{
		return( FireLoadAsync( path, null, true, foremost, callback ) );
	}
	/// <summary>지정한 경로 그대로와 지정한 타입의 UnityEngine.Object를 비동기로드.</summary>
	/// <param name='path'>그대로 사용할 자원의 경로</param>
	/// <param name='type'>가져올 자원의 유형</param>
	/// <returns>로드 상태를 담은 Result</returns>
	public	static Result				LoadExplicitAsync( string path, System.Type type, bool foremost, OnResultCallback callback )
	{
		return( FireLoadAsync( path, type, true, foremost, callback ) );
	}
	#endregion

	#region private Static Function
	private static Result	FireLoadAsync( string path, System.Type type, bool explicit_, bool foremost, OnResultCallback callback )
	{
		if	( null == LoadList )	LoadList	= new LinkedList<LoadInfo>();

		Result		ret	= new Result( path, type, explicit_ );
		LoadInfo	li	= new LoadInfo();
		li.ret			= ret;
		li.callback		= callback;

		// foremost requests go to the tail, and OnLoad always takes from the tail, so the newest
		// foremost request runs next and non-foremost ones wait behind all pending work.
		if( true == foremost )	LoadList.AddLast( li );
		else					LoadList.AddFirst( li );
		// Only one OnLoad coroutine runs at a time; while it is awake, new entries are picked up
		// by its loop instead of starting a second worker.
		if( true == IsCoroutineSleep )	CoroutineTaskManager.AddTask( OnLoad() );
	
		return( ret );
	}
	/// <summary>
	/// Worker coroutine that drains LoadList from the tail until it is empty or the list is closed.
	/// </summary>
	private static IEnumerator	OnLoad()
	{
		IsCoroutineSleep	= false;
		
		while( null != LoadList && 0 < LoadList.Count )
		{
			LoadInfo			li		= null;
			UnityEngine.Object	data	= null;
				
			try
			{
				li	= LoadList.Last.Value;
				LoadList.RemoveLast();
			}
			catch( System.Exception e )
			{
				Debug.LogWarning( e );
				// Breaking here still reaches the line that sets IsCoroutineSleep back to true, so
				// a later FireLoadAsync can start a new worker.
				break;
			}
			
			bool	explicit_	= li.ret.Explicit;
			string	path		= li.ret.PlatformPath;
			System.Type	type	= li.ret.Type;

			// 현재 플랫폼 경로에 있는지 검색
			try{						data	= ( null != type ) ? UnityEngine.Resources.Load( path, type ) : UnityEngine.Resources.Load( path );	}
				catch( System.Exception e ){	Debug.LogWarning( e );		break;	}
			// Waiting 0.1 s after each Resources.Load spreads loads over frames; Close() sets
			// LoadList to null, which ends the loop at the next check.
			yield return wfs0_1;	if	( null == LoadList )	break;

			// 명시적이지 않고 실패했으면 공통경로 검색
			if	( null == data && false == explicit_ )
			{
				try{						data	= ( null != type ) ? UnityEngine.Resources.Load( li.ret.CommonPath, type ) : UnityEngine.Resources.Load( li.ret.CommonPath );	}
					catch( System.Exception e ){	Debug.LogWarning( e );		break;	}
				yield return wfs0_1;	if	( null == LoadList )	break;
			}
			// Complete runs even when data is null, so callbacks always fire and IsDone becomes
			// true; callers must check IsSucceed for failure.
			li.Complete( data );
			yield return wfs0_1;		if	( null == LoadList )	break;
		}
		
		IsCoroutineSleep	= true;
		yield break;
	}

	/// <summary>
	/// Dropping the list discards queued requests without invoking their callbacks; their Results
	/// keep IsDone false.
	/// </summary>
	public	static void		Close()
	{
		if	( null != LoadList )
		{
			LoadList.Clear();
			LoadList	= null;
		}	
	}
	#endregion
}
