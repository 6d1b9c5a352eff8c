/*
 * Adds accessors on NFL.Result.Data that cast Raw to a Texture or AssetBundle and give null when
 * the load failed.
 */
using UnityEngine;

/// <summary>
/// 結果情報ファイルを拡張
/// </summary>
public static class NFLResultExtension
{
	public static Texture		Texture		(this NFL.Result.Data data){ return data.IsSucceed ? (Texture)		data.Raw : null; }
	public static AssetBundle	Bundle		(this NFL.Result.Data data){ return data.IsSucceed ? (AssetBundle)	data.Raw : null; }
}
