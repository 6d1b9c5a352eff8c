/*
 * A Unity loader that sets up four roots and three resource kinds and sends each request entry
 * down one of three loading routes. OnMount registers the StreamingAssets, cache, FPack and custom
 * roots. OnLoad sends FPack entries to FPackForCS, StreamingAssets entries and every non-byte
 * resource to a polled WWW coroutine, and the remaining byte reads to File.ReadAllBytes. The
 * coroutines poll every 0.05 seconds, stop without completing once Close has cleared Instance, and
 * skip completion for a canceled Result. LoadYield and LoadListYield wrap a load in a coroutine
 * that runs until the Result is done.
 */
using System.Collections;
using System.Collections.Generic;

using System.IO;

using UnityEngine;


/// <summary>
/// NativeFileLoader for Unity
/// </summary>
/// <remarks>
/// 環境別に作成してください
/// </remarks>
public class NFLU : NFL
{
	/// <summary>
	/// These values are the root type numbers passed to SetRootPath and stored in each entry's
	/// RootType; MaxNum is the slot count.
	/// </summary>
	public enum PATH_T
	{
		StreamingAssets,// StreamingAssets配下
		Cache,			// キャッシュ配下
		FPack,			// FPack
		Custom,			// カスタムルート
		MaxNum,
	}
	
	/// <summary>
	/// Stored in ResourceType, it chooses what Raw holds: a byte array, a Texture or an
	/// AssetBundle.
	/// </summary>
	public enum RES_T
	{
		Bytes,
		Texture,
		AssetBundle,
		MaxNum,
	}
	
	
	
	public NFLU(){}
	
	protected override void OnMount()
	{
		// ロード用のパス
		Mount((int)PATH_T.MaxNum);	// 分だけ確保しておく
		// Root paths end in '/' so sub paths can be appended directly; the URL is built from the
		// same string by MakeFileUrl.Rebuild.
		SetRootPath((int)PATH_T.StreamingAssets,	Application.streamingAssetsPath + '/',	MakeFileUrl.Rebuild(Application.streamingAssetsPath + '/'));
		SetRootPath((int)PATH_T.Cache,				Application.temporaryCachePath + '/',	MakeFileUrl.Rebuild(Application.temporaryCachePath + '/'));
		SetRootPath((int)PATH_T.FPack,				string.Empty,							"fpk://");
		SetRootPath((int)PATH_T.Custom,				string.Empty,							MakeFileUrl.Rebuild("/"));
	}
	protected override void OnUnmount()
	{
	}
	

	protected override void OnLoad(Result ret)
	{
		PATH_T rootType;
		for (int i = 0, count = ret.Count; i < count; i++)
		{
			// それぞれの環境用の取得方法に回す
			rootType = (PATH_T)ret[i].RootType;
			// E.g. Cache with Texture goes through WWW, Cache with Bytes is read from disk at
			// once, and FPack goes to the pack loader whatever the resource type.
			if (rootType == PATH_T.FPack)
			{
				OnLoadFromFPack(ret, i);
			}
			else if (rootType == PATH_T.StreamingAssets || RES_T.Bytes != (RES_T)ret[i].ResourceType)
			{
				OnLoadFromWWWIO(ret, i);// rootTypeの都合等でこれが
			}
			else
			{
				// This is the only synchronous route, so Complete, and possibly the callback, runs
				// inside this call.
				OnLoadFromStandardIOForBytes(ret, i);
			}
		}
	}


	/// <summary>
	/// 外部のパスからローディング
	/// </summary>
	protected void OnLoadFromWWWIO(Result ret, int idx)
	{
		// タスク登録
		CoroutineTaskManager.AddTask(OnLoadWWWAysncTask(ret, idx));
	}
	/// <summary>
	/// [Task] WWWの非同期読込み
	/// </summary>
	private IEnumerator OnLoadWWWAysncTask(Result ret, int idx)
	{
		// キャンセルされているか
		if (ret.IsCanceled)
			yield break;
		
		// raw stays null on any failure, so the entry completes as failed and does not hang.
		object raw = null;
		
		// WWWのリクエスト開始
		WWW www = null;
		try
		{
			www = new WWW(ret[idx].Url);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e);
			Debug.LogWarning("err url = " + ret[idx].Url);
		}
		
		// 基本待ち時間
		YieldInstruction wfs = new WaitForSeconds(0.05f);
		
		// 読み込み完了を待機
		if (www != null)
		{
			while (!www.isDone)
			{
				// If Close runs meanwhile, the coroutine leaves without calling Complete, so the
				// Result never becomes done.
				yield return wfs;
				// シーン切り替え等の際に強制破棄されていたら、これ以上何も出来ないので破棄
				if (Instance == null)
					yield break;
			}

			// キャンセルされているか
			if (ret.IsCanceled)
			{
				// A canceled entry is disposed and never completed, so IsDone stays false for that
				// Result.
				www.Dispose();
				yield break;
			}
			
			// 何かしらのエラーが発生していたらfailed
			try
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogWarning(www.error);
					Debug.LogWarning("err url = " + ret[idx].Url);
				}
				else
				{
					// Raw is read before the Dispose below; an unknown resource type leaves raw
					// null.
					switch ((RES_T)ret[idx].ResourceType)
					{
					case RES_T.Bytes:
						raw = www.bytes;
						break;
					case RES_T.Texture:
						raw = www.texture;
						break;
					case RES_T.AssetBundle:
						raw = www.assetBundle;
						break;
					}
				}
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e);
				Debug.LogWarning("err url = " + ret[idx].Url);
			}
		}
		
		// 成否にかかわらず完了させる
		if (www != null)
			www.Dispose();
		ret.Complete(idx, raw);
	}

	protected void OnLoadFromStandardIOForBytes(Result ret, int idx)
	{
		byte[] raw = null;
		try
		{
			raw = File.ReadAllBytes(ret[idx].Path);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e);
			Debug.LogWarning("err path = " + ret[idx].Path);
		}
		ret.Complete(idx, raw);
	}

	/// <summary>
	/// FPackからローディング
	/// </summary>
	protected void OnLoadFromFPack(Result ret, int idx)
	{
		// 結果
		object raw = null;

		// Path
		string path = ret[idx].Url;
		
		// バイト列をロード
		byte[] bytes = null;
		try
		{
			bytes = FPackForCS.LoadFromUri(path);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e);
			Debug.LogWarning("err url = " + path);
		}

		// 画像ファイルならTexture2D化
		// アセットならAssetBundle化
		if (bytes != null)
		{
			switch ((RES_T)ret[idx].ResourceType)
			{
			case RES_T.Bytes:
				raw = bytes;
				break;
				
			case RES_T.Texture:
				// The 4 by 4 size is a placeholder; LoadImage replaces it with the size of the
				// decoded image.
				Texture2D tex = new Texture2D(4, 4);
				tex.LoadImage(bytes);
				raw = tex;
				break;
				
			case RES_T.AssetBundle:
				// AssetBundleだけ、ここで変換する
				CoroutineTaskManager.AddTask(OnLoadBytesToAssetBundleAysncTask(ret, idx, bytes));
				// Returning here skips the Complete below; the conversion coroutine calls Complete
				// instead.
				return;
			}
		}

		// A failed pack read leaves bytes null, so the entry completes with null whatever its
		// resource type.
		ret.Complete(idx, raw);
	}

	/// <summary>
	/// ロードしたバイト列をAssetBundleに変換する処理
	/// </summary>
	private IEnumerator OnLoadBytesToAssetBundleAysncTask(NFL.Result ret, int idx, byte[] bytes)
	{
		// キャンセルされているか
		if (ret.IsCanceled)
			yield break;
		
		AssetBundle bundle = null;

		// ロード開始
		AssetBundleCreateRequest req = null;
		try
		{
			// If this throws, req stays null, and after the first wait the entry completes with a
			// null bundle.
			req = AssetBundle.CreateFromMemory(bytes);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e);
			Debug.LogWarning("err url = " + ret[idx].Url);
		}

		// 基本待ち時間
		YieldInstruction wfs = new WaitForSeconds(0.05f);
		
		// 一回待つ
		yield return wfs;
		
		// シーン切り替え等の際に強制破棄されていたら、これ以上何も出来ないので破棄
		if (Instance == null)
			yield break;

		// キャンセルされているか
		if (ret.IsCanceled)
			yield break;

		// 読み込み完了を待機
		if (req != null)
		{
			while (!req.isDone)
			{
				yield return wfs;
				// シーン切り替え等の際に強制破棄されていたら、これ以上何も出来ないので破棄
				if (Instance == null)
					yield break;
			}

			// 結果
			try
			{
				bundle = req.assetBundle;
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e);
				Debug.LogWarning("err url = " + ret[idx].Url);
			}

			// キャンセルされているか
			if (ret.IsCanceled)
			{
				// Unload(true) also releases the objects loaded from the bundle, because the
				// canceled Result will never hand it out.
				if (bundle)
					bundle.Unload(true);
				yield break;
			}
		}
		
		ret.Complete(idx, bundle);
	}



	/// <summary>
	/// ロード開始
	/// </summary>
	public static Coroutine LoadYield(int rootType, int resourceType, string subPath, ResultCallback callback)
	{
		// The cast needs Open to have been given NFLU or a subclass of it.
		NFLU Inst = (NFLU)Instance;
		return CoroutineTaskManager.AddTask(Inst._LoadYield(rootType, resourceType, subPath, callback));
	}
	protected IEnumerator _LoadYield(int rootType, int resourceType, string subPath, ResultCallback callback)
	{
		// The Result is not returned to the caller, so the callback is the only way to get the
		// data.
		Result ret = OnAllocResult();
		ret.SetCallback(callback);
		ret.Add(rootType, resourceType, subPath);
		
		OnLoad(ret);// ロードを行い
		
		// 基本待ち時間
		YieldInstruction wfs = new WaitForSeconds(0.05f);
		// The loop ends once every entry has completed; a canceled entry or an empty list keeps
		// IsDone false, so the loop then ends only when Instance is cleared.
		while (!ret.IsDone)
		{
			yield return wfs;
			// シーン切り替え等の際に強制破棄されていたら、これ以上何も出来ないので破棄
			if (Instance == null)
				yield break;
		}
	}
	
	/// <summary>
	/// リスト一辺倒でロード開始
	/// </summary>
	public static Coroutine LoadListYield(List[] list, ResultCallback callback)
	{
		// インスタンス取得
		NFLU Inst = (NFLU)Instance;
		return CoroutineTaskManager.AddTask(Inst._LoadListYield(list, callback));
	}
	protected IEnumerator _LoadListYield(List[] list, ResultCallback callback)
	{
		Result ret = OnAllocResult();
		ret.SetCallback(callback);
		int n=0, nMax=list.Length;
		while (n < nMax)
		{
			ret.Add(list[n].RootType, list[n].ResourceType, list[n].SubPath);
			n++;
		}
		
		OnLoad(ret);// ロードを行い
		
		// 基本待ち時間
		YieldInstruction wfs = new WaitForSeconds(0.05f);
		while (!ret.IsDone)
		{
			yield return wfs;
			// シーン切り替え等の際に強制破棄されていたら、これ以上何も出来ないので破棄
			if (Instance == null)
				yield break;
		}
	}
}
