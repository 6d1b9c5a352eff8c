/*
 * Shows two friends side by side, each half updated by its own UpdateSlot method with its own
 * photo URL and cached image result. Each update releases the old cached image, hides and clears
 * the texture, records the URL and, if the URL is non-empty, requests the picture from memory or
 * the network. The callback applies the texture only if the scene is unchanged and the reply's key
 * still equals the latest URL, so replies for an older request are dropped. A failed load leaves
 * the texture hidden and the cache empty.
 */
using System;
using UnityEngine;

public class FriendSlot : MonoBehaviour
{	
	[System.Serializable]
	public sealed class Friend
	{
		/// <summary>メインパネル</summary>
		public GameObject		m_MainPanel;
		/// <summary>ユーザーレベル</summary>
		public UILabel			m_UserLv;
		/// <summary>ユーザーレベルラベル</summary>
		public UISprite			m_UserLvSpr;
		/// <summary>ユーザーネーム</summary>
		public UILabel			m_UserNickName;
		/// <summary>ユーザーイメージ</summary>
		public UITexture		m_UserImg;
		/// <summary>チェックボタン</summary>
		public GameObject		m_BtnCheckBox;
		/// <summary>チェックボタン</summary>
		public GameObject		m_Check;
		/// <summary>チェックボタン</summary>
		public GameObject		m_Disable;
		/// <summary>チェックボタン</summary>
		public GameObject		m_UnCheck;
	};

	public 	Friend		Frd1;		//フレンド情報①
	public 	Friend		Frd2;		//フレンド情報②
	
	protected string PhotoUrl = null;
	protected string PhotoUrl2 = null;
	private WWWImage.Result ImgRamCache1 = null;
	private WWWImage.Result ImgRamCache2 = null;
	

	public void UpdateSlot1(string specialName,
							bool isMe, string photoUrl)
	{
		WWWImage.Result.Assign(ref this.ImgRamCache1, null);
		Frd1.m_UserImg.gameObject.SetActive(false);
		Frd1.m_UserImg.mainTexture = null;
		this.PhotoUrl = photoUrl;
		if(false == string.IsNullOrEmpty(photoUrl))
		{
			int sceneId = SceneManager.CurrentSceneId;
			// The scene id is captured now and compared in the callback, which may run after the
			// player has left the scene.
			WWWImage.LoadFrom_RAM_or_WWW(photoUrl, 0, isMe, delegate(WWWImage.Result ret){
				if(sceneId == SceneManager.CurrentSceneId && ret.Key.CompareTo(this.PhotoUrl) == 0)
				{
					Frd1.m_UserImg.gameObject.SetActive(ret.Value.IsSucceed);
					Frd1.m_UserImg.mainTexture = ret.Value.Texture;
					WWWImage.Result.Assign(ref this.ImgRamCache1, ret.Value.IsSucceed ? ret : null);
				}
			});
		}
	}
	

	public void UpdateSlot2(string specialName,
							bool isMe, string photoUrl)
	{
		WWWImage.Result.Assign(ref this.ImgRamCache2, null);
		Frd2.m_UserImg.gameObject.SetActive(false);
		Frd2.m_UserImg.mainTexture = null;
		this.PhotoUrl2 = photoUrl;
		if(false == string.IsNullOrEmpty(photoUrl))
		{
			int sceneId = SceneManager.CurrentSceneId;
			WWWImage.LoadFrom_RAM_or_WWW(photoUrl, 0, isMe, delegate(WWWImage.Result ret){
				if(sceneId == SceneManager.CurrentSceneId && ret.Key.CompareTo(this.PhotoUrl2) == 0)
				{
					Frd2.m_UserImg.gameObject.SetActive(ret.Value.IsSucceed);
					Frd2.m_UserImg.mainTexture = ret.Value.Texture;
					WWWImage.Result.Assign(ref this.ImgRamCache2, ret.Value.IsSucceed ? ret : null);
				}
			});
		}
	}
}
