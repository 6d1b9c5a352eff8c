/*
 * Loads files from a table of numbered roots, each with a file path and a URL prefix, through one
 * static instance. Open creates the subclass given by type and calls its OnMount, which has to
 * call Mount and then SetRootPath for each root before any MakePath, MakeUrl or Load call. Load
 * and LoadList gather requests into a Result and hand it to the overridable OnLoad. Each finished
 * entry is reported through Result.Complete, and once every entry has completed, IsDone is set and
 * the callback runs. The base OnLoad reads files synchronously, so there the callback fires before
 * Load returns.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;

using UnityEngine;


/// <summary>
/// Normal File Loader
/// </summary>
public abstract class NFL
{
	/// <summary>
	/// 唯一のインスタンス
	/// </summary>
	protected static NFL Instance;
	

	/// <summary>
	/// 各パス
	/// </summary>
	protected FastArray<RootPathData> RootPathList;
	

	/// <summary>
	/// Mount時に実行
	/// </summary>
	protected abstract void OnMount();
	/// <summary>
	/// Unmount時に実行
	/// </summary>
	protected abstract void OnUnmount();
	
	
	
	
	/// <summary>
	/// Open creates subclasses with Activator.CreateInstance, which needs a public parameterless
	/// constructor in the subclass, as NFLU has.
	/// </summary>
	protected NFL(){}
	

	/// <summary>
	/// オープン
	/// </summary>
	public static void Open(System.Type nativeFileLoaderType)
	{
		// 一旦クローズ
		if (Instance != null)
			Close();
		
		// 生成・初期化
		Instance = System.Activator.CreateInstance(nativeFileLoaderType) as NFL;
		// The instance comes from an as cast, so a type not derived from NFL leaves Instance null
		// and this call throws NullReferenceException.
		Instance.OnMount();
	}
	/// <summary>
	/// クローズ
	/// </summary>
	public static void Close()
	{
		// Every static helper reads Instance without a null check, so Open has to run first;
		// clearing it also makes the NFLU coroutines stop at their next poll.
		if (Instance != null)
		{
			Instance.RootPathList = null;
			Instance = null;
		}
	}
	
	
	/// <summary>
	/// ロード用のパスリスト
	/// </summary>
	protected void Mount(int rootTypeCount)
	{
		// Gives the list one slot per root type; it has to run before SetRootPath.
		RootPathList = new FastArray<RootPathData>(rootTypeCount, rootTypeCount);
	}
	


	



	/// <summary>
	/// ルートパスを設定
	/// </summary>
	protected void SetRootPath(int rootType, string rootPath, string rootUrl)
	{
		RootPathData path = new RootPathData();
		path.RootPath	= rootPath;
		// Each builder starts with the root text and a capacity of twice its length, so appending
		// a sub path of about the same length usually needs no reallocation.
		path.SBPath		= new StringBuilder(rootPath, rootPath.Length * 2);
		path.RootUrl	= rootUrl;
		path.SBUrl		= new StringBuilder(rootUrl, rootUrl.Length * 2);
		
		// Calling again with the same rootType replaces the earlier root.
		RootPathList[rootType] = path;
	}

	/// <summary>
	/// ルートを含んだパスを取得
	/// </summary>
	public static string MakePath(int rootType, string subPath)
	{
		// A null slot, one never set by SetRootPath, gives an empty string here as well as in
		// MakeUrl and ExtractSubPath.
		RootPathData path = Instance.RootPathList[rootType];
		if (path != null)
		{
			// Cutting the builder back to the root's length drops the previous call's sub path
			// before appending; e.g. root "/data/" and sub path "a.txt" give "/data/a.txt". The
			// builder is shared per root, so only the returned string keeps the result.
			path.SBPath.Length = path.RootPath.Length;
			path.SBPath.Append(subPath);
			return path.SBPath.ToString();
		}
		return string.Empty;
	}
	/// <summary>
	/// ルートを含んだURLを取得
	/// </summary>
	public static string MakeUrl(int rootType, string subPath)
	{
		RootPathData path = Instance.RootPathList[rootType];
		if (path != null)
		{
			path.SBUrl.Length = path.RootUrl.Length;
			path.SBUrl.Append(subPath);
			return path.SBUrl.ToString();
		}
		return string.Empty;
	}


	/// <summary>
	/// ルートを含んだパスから、サブパスを抽出
	/// </summary>
	public static string ExtractSubPath(int rootType, string path)
	{
		RootPathData rp = Instance.RootPathList[rootType];
		if (rp != null)
		{
			// With an empty root path, IndexOf returns 0, so the whole path comes back as the sub
			// path.
			int idx = path.IndexOf(rp.RootPath);
			if (idx != 0)// 0始まり以外はダメ
				return string.Empty;
			
			// E.g. root "/data/" and path "/data/img/a.png" give "img/a.png"; "/x/data/a.png" has
			// the root elsewhere and gives an empty string.
			return path.Substring(rp.RootPath.Length);
		}
		return string.Empty;
	}
	
	
	/// <summary>
	/// Subclasses may return a derived Result here; Load, LoadList and the NFLU yield loaders all
	/// get their Result from this method.
	/// </summary>
	protected virtual Result OnAllocResult()
	{
		return new Result();
	}
	/// <summary>
	/// ロード開始
	/// </summary>
	public static Result Load(int rootType, int resourceType, string subPath, ResultCallback callback)
	{
		Result ret = Instance.OnAllocResult();
		// The callback and the entry are set before OnLoad because OnLoad may complete entries at
		// once, and Complete fires the callback as soon as the remaining count reaches zero.
		ret.SetCallback(callback);
		ret.Add(rootType, resourceType, subPath);
		Instance.OnLoad(ret);
		return ret;
	}
	
	/// <summary>
	/// One request for LoadList, holding a root type, a resource type and a sub path.
	/// </summary>
	public struct List
	{
		public int		RootType;
		public int		ResourceType;
		public string	SubPath;
		public List(int rootType, int resourceType, string subPath)
		{
			RootType		= rootType;
			ResourceType	= resourceType;
			SubPath			= subPath;
		}
		public List(int rootType, int resourceType, string middleText, string subPath)
		{
			RootType		= rootType;
			ResourceType	= resourceType;
			SubPath			= subPath;
		}
	}
	/// <summary>
	/// リスト一辺倒でロード開始
	/// </summary>
	public static Result LoadList(List[] list, ResultCallback callback)
	{
		Result ret = Instance.OnAllocResult();
		ret.SetCallback(callback);
		// An empty list adds nothing, so OnLoad completes nothing, IsDone stays false and the
		// callback is never called.
		for (int i = 0, max = list.Length; i < max; i++)
			ret.Add(list[i].RootType, list[i].ResourceType, list[i].SubPath);
		Instance.OnLoad(ret);
		return ret;
	}
	
	/// <summary>
	/// ロードのフック用。
	/// </summary>
	protected virtual void OnLoad(Result ret)
	{
		// ロードを行い
		for (int i = 0, count = ret.Count; i < count; i++)
		{
			// ロード
			byte[] raw = null;
			// Any read failure is swallowed and raw stays null, so the entry still completes and
			// reports IsSucceed as false.
			try
			{
				raw = File.ReadAllBytes(ret[i].Path);
			}
			catch (System.Exception)
			{
			}
			// 完成処理
			ret.Complete(i, raw);// バイト列の生情報
		}
	}
	
	
	/// <summary>
	/// 値をセットするためのインターフェース
	/// </summary>
	public delegate void ResultCallback(Result ret);

	/// <summary>
	/// 結果情報
	/// </summary>
	public class Result
	{
		
		public bool			IsDone;			// 完了したか
		public bool			IsCanceled;		// キャンセルされたか
		
		protected ResultCallback		Callback;				// コールバック
		protected FastArray<Data>		Datas = new FastArray<Data>(4);
		
		/// <summary>
		/// Add increments it and Complete decrements it; at zero or below, the whole result counts
		/// as done.
		/// </summary>
		protected int		RemainCount;	// 残り回数
		
		public Result(){}
		

		public Data this[int idx]
		{
			get {return Datas[idx];}
		}
		public int Count
		{
			get {return Datas.Count;}
		}
		

		/// <summary>
		/// コールバックを設定
		/// </summary>
		public void SetCallback(ResultCallback callback)
		{
			Callback = callback;
		}
		
		/// <summary>
		/// 追加
		/// </summary>
		public void Add(int rootType, int resourceType, string subPath)
		{
			// Each entry stores its position as Idx, so Complete(idx) and this[idx] address the
			// entry added at that position.
			Datas.Add(new Data(Datas.Count, rootType, resourceType, subPath));
			RemainCount++;
		}
		
		
		/// <summary>
		/// idx指定の完了
		/// </summary>
		public void Complete(int idx, object raw)
		{
			Datas[idx].Raw	= raw;
			
			RemainCount--;
			// With three entries, the third Complete takes the count from 1 to 0 and fires the
			// callback, while the first two only store Raw, in whatever order they arrive.
			if (RemainCount <= 0)
			{
				IsDone = true;
				if (Callback != null)
					Callback(this);
			}
		}
		/// <summary>
		/// ロードのキャンセル
		/// </summary>
		/// <remarks>
		/// この後は必ずHolder側でDisposeを実行してください。
		/// </remarks>
		public void Cancel()
		{
			// This only sets the flag; work already started keeps going, and the NFLU loaders
			// check the flag and skip completing.
			IsCanceled = true;
		}
		
		
		/// <summary>
		/// データ
		/// </summary>
		public class Data
		{
			public int		Idx;
			public int		RootType;
			public int		ResourceType;
			public string	SubPath;// Loaderクラスに登録されたルートパス以下の相対パス

			public string	CustomPath{get; set;}// ロードに特殊なパスを使用する場合の処理追加用。
			protected string	Path_;// ルートパスを付与したパス
			/// <summary>
			/// A non-empty CustomPath always wins; otherwise the rooted path is built once and
			/// cached in Path_, so later changes to SubPath or to the root are not picked up.
			/// </summary>
			public string	Path
			{
				get
				{
					// カスタムパスが定義されていれば一発回答
					if (!string.IsNullOrEmpty(CustomPath))
						return CustomPath;
					// パスが存在していなければ生成
					if (string.IsNullOrEmpty(Path_))
						Path_ = MakePath(RootType, SubPath);
					// パスを一発回答
					return Path_;
				}
			}

			public string	CustomUrl{get; set;}// ロードに特殊なURLを使用する場合の処理追加用。
			protected string	Url_;// ルートパスを付与したURL
			/// <summary>
			/// This is the same lookup as Path, using CustomUrl, with MakeUrl cached in Url_.
			/// </summary>
			public string	Url
			{
				get
				{
					// カスタムパスが定義されていれば一発回答
					if (!string.IsNullOrEmpty(CustomUrl))
						return CustomUrl;
					// URLが存在していなければ生成
					if (string.IsNullOrEmpty(Url_))
						Url_ = MakeUrl(RootType, SubPath);
					// URLを一発回答
					return Url_;
				}
			}
			
			public bool		IsSucceed
			{
				// Failed loads complete with null, so a non-null Raw is the only sign of success.
				get {return (null != Raw);}// Rawがあれば成功
			}
			public object	Raw;// Raw情報
			
			// 各種リソース取得
			public byte[]	Bytes			{get{return IsSucceed ? (byte[])Raw : null;}}
			/// <summary>
			/// Bytes and these decoders cast Raw to a byte array, so they suit entries whose Raw is
			/// a byte[]; a Texture or AssetBundle in Raw makes the cast throw.
			/// </summary>
			public string	Ascii			{get{return IsSucceed ? Encoding.ASCII.GetString(Bytes) : null;}}
			public string	Utf8			{get{return IsSucceed ? Encoding.UTF8.GetString(Bytes) : null;}}
			/// <summary>
			/// The WithoutBom forms skip the length of the byte order mark: 3 bytes for UTF-8, 2
			/// for UTF-16 and 4 for UTF-32. Unicode here is UTF-16 little-endian.
			/// </summary>
			public string	Utf8WithoutBom	{get{return IsSucceed ? Encoding.UTF8.GetString(Bytes, 3, Bytes.Length-3) : null;}}
			public string	Utf16			{get{return IsSucceed ? Encoding.Unicode.GetString(Bytes) : null;}}
			public string	Utf16WithoutBom	{get{return IsSucceed ? Encoding.Unicode.GetString(Bytes, 2, Bytes.Length-2) : null;}}
			public string	Utf32			{get{return IsSucceed ? Encoding.UTF32.GetString(Bytes) : null;}}
			public string	Utf32WithoutBom	{get{return IsSucceed ? Encoding.UTF32.GetString(Bytes, 4, Bytes.Length-4) : null;}}
			

			public Data(int idx, int rootType, int resourceType, string subPath)
			{
				Idx				= idx;
				RootType		= rootType;
				ResourceType	= resourceType;
				SubPath			= subPath;
			}
		}
	}

	/// <summary>
	/// ルートパスデータ
	/// </summary>
	protected class RootPathData
	{
		/// <summary>
		/// The root is kept beside the builder so that MakePath knows how many characters to keep
		/// and ExtractSubPath can match the prefix.
		/// </summary>
		public string 			RootPath;// ファイルパス情報
		public StringBuilder	SBPath;
		
		public string			RootUrl;// URL情報
		public StringBuilder	SBUrl;
		
		public RootPathData(){}
	}
}
