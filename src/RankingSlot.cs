/*
 * One row of a ranking list. UpdateSlot fills in rank, name, score, photo and two item icons, and
 * ReleaseSlot resets the photo and icons to their defaults. UpdateSlot works in three guarded
 * blocks for text, photo and items; an exception in one is logged, calls ReleaseSlot, and the
 * later blocks still run. A placeholder name stops the photo load, and photo replies are applied
 * by OnPhotoChange only when they match the latest PhotoUrl.
 */
using System;
using UnityEngine;

//------------------------------------------------------------------------------
public class RankingSlot : MonoBehaviour
{
	#region ◆変数パート

	/// <summary> 順位用のラベル </summary>	
	public UILabel TextUserRank = null;	//!< 順位用のラベル
	/// <summary> ユーザー名用のラベル </summary>	
	public UILabel TextUserName = null;	//!< ユーザー名用のラベル
	/// <summary> ユーザー画像用のテクスチャ </summary>	
	public UITexture ImgUserPhoto = null;	//!< ユーザー画像用のテクスチャ
	/// <summary> スコア用のラベル </summary>	
	public UINumber NumUserScore = null;	//!< スコア用のラベル
	/// <summary> 自分自身を示すラベル </summary>	
	public GameObject ImgIsMine = null;	//!< 自分自身を示すラベル
	/// <summary> スロットのアイテム1用のスプライト。 </summary>	
	public UISprite SlotItem1 = null;
	/// <summary> スロットのアイテム2用のスプライト。 </summary>	
	public UISprite SlotItem2 = null;
	/// <summary> スロットのアイテム1用ボタンのゲームオブジェクト。 </summary>	
	public GameObject BtnSlotItem1 = null;
	/// <summary> スロットのアイテム2用ボタンのゲームオブジェクト。 </summary>	
	public GameObject BtnSlotItem2 = null;
	
	/// <summary> このスロットがあるボタン(無ければnull) </summary>	
	private UIButton BtnCellComponent = null;
	
	public UIAtlas DefaultAtlas = null;
	public string[] DefaultSpriteName;
	public Texture2D DefaultUserImg = null;

	[HideInInspector] public bool IsAwake = false;		//!< 未初期化確認用
	public bool Is1St = false;			//!< 1stランカー用のスロットならたつフラグ
	
	protected string PhotoUrl;
	private WWWImage.Result ImgRamCache = null;

	#endregion
	
	#region ◆mono

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Awake()
	{
		// IsAwake lets UpdateSlot and ReleaseSlot run Awake themselves when Unity has not yet done
		// so; the guard keeps the lookup from running twice.
		if(true == IsAwake)
		{
			return;
		} 

		IsAwake = true;
		Transform trans = this.transform.Find("btn_cell");
		if(null != trans)
		{
			BtnCellComponent = trans.GetComponent<UIButton>();
		}
	}

	#endregion
	
	#region ◆メソッドパート

	/// <summary>
	/// アイテムスロットを更新する。
	/// </summary>
	/// <param name='SlotIdx'>
	/// 表示するためのスロット。
	/// </param>
	private void SetSlotItem(int SlotIdx)
	{
		ItemInfo info = TDM.ItemTable.Items[SlotIdx];
		if(null != info)
		{
		}		
	}



	/// <summary>
	/// このスロットに値を入れる
	/// </summary>
	public void UpdateSlot(uint rank, uint score, string name, string specialName, bool isMe, string photoUrl, int SlotItem1, int SlotItem2 )
	{
		if (!this.IsAwake)
		{
			this.Awake();
		}

		bool isOpenProfDlg = true;

		if(null == name)		{ name = string.Empty; }
		try
		{
			WWWImage.Result.Assign(ref this.ImgRamCache, null);
			if(null != this.BtnCellComponent)
			{
				this.BtnCellComponent.UpdateColor(true, true);
			}
			
			// The first-place slot has no rank label or own-row marker, so both are left
			// untouched.
			if(false == this.Is1St)
			{
				try{
					this.TextUserRank.text = rank.ToString();	
				}
				catch(System.Exception e) {
					Debug.LogWarning(rank);
					Debug.LogError(e);
				}
				this.ImgIsMine.SetActive(isMe);
			}
			
			if(0 < name.Length)
			{
				this.TextUserName.text = name;
			}
			else
			{
				// An empty name is replaced by a fixed placeholder, and the placeholder check
				// further down blocks the photo.
				this.TextUserName.text = "TECHNIKA Q";
			}
			
			this.NumUserScore.Value = score;
			
			
			isOpenProfDlg = true;
			
			
			// When this option flag is false, the name is kept only if it equals one of the app
			// friends' nicknames; otherwise it becomes the placeholder.
			if(!TDM.My.Option.Kakao3za) {
				isOpenProfDlg = false;
				// アプリ内フレンド一覧いなければネームを消す
				for(int i=0;i<CGameSystem.GetAppFriendsSize();i++) {
					if(name.CompareTo(CGameSystem.ToStr(CGameSystem.GetAppFirendNickName(i))) == 0) {
						isOpenProfDlg = true;
					}
				}

				if(!isOpenProfDlg) {
					this.TextUserName.text = "TECHNIKA Q";
				}
			}
			
			if(this.TextUserName.text.CompareTo("TECHNIKA Q") == 0) {
				isOpenProfDlg = false;
			}
		}
		catch(System.Exception e) {
			Debug.LogWarning("#1");
			Debug.LogWarning(e);
			ReleaseSlot();
		}
		
		try
		{
			this.SetUserEmptyImage();
			// PhotoUrl is cleared first so that a reply still pending from an earlier update fails
			// the key comparison in OnPhotoChange, since a string never compares equal to null.
			this.PhotoUrl = null;
			if(false == string.IsNullOrEmpty(photoUrl) && isOpenProfDlg)
			{
				int sceneId = SceneManager.CurrentSceneId;
				this.PhotoUrl = photoUrl;
				
				// The player's own photo may come from the memory cache; other players' photos are
				// fetched with LoadOneTime.
				if(isMe) {
					WWWImage.LoadFrom_RAM_or_WWW(photoUrl, 0, true, delegate(WWWImage.Result ret)
					{
						// Testing this uses Unity's destroyed-object check, so a reply that
						// arrives after the slot or its texture is destroyed, or after a scene
						// change, is ignored.
						if(this && this.ImgUserPhoto && sceneId == SceneManager.CurrentSceneId){
							this.OnPhotoChange(ret);
						}
					});
				} else {
					WWWImage.LoadOneTime(photoUrl, 0, true, true, delegate(WWWImage.Result ret)
					{
						if(this && this.ImgUserPhoto && sceneId == SceneManager.CurrentSceneId){
							this.OnPhotoChange(ret);
						}
					});
				}
			}
		}
		catch(System.Exception e) {
			Debug.LogWarning("#2");
			Debug.LogWarning(e);
			ReleaseSlot();
		}
		
		try
		{
			// An id missing from the item table, or mapped to null, shows the default sprite for
			// that position: index 0 for the first icon, 1 for the second.
			if(TDM.ItemTable.Items.ContainsKey(SlotItem1))	{
				ItemInfo info1 = TDM.ItemTable.Items[SlotItem1];
				if(null != info1)
					UIDlcSpriteExtension.SetDlcSpriteName(this.SlotItem1, info1.ImageName);
				else 
					SetDlcItemEmptySprite(this.SlotItem1, 0);
			}
			else {
				
				SetDlcItemEmptySprite(this.SlotItem1, 0);
			}
			
			if(TDM.ItemTable.Items.ContainsKey(SlotItem2))	{
				ItemInfo info2 = TDM.ItemTable.Items[SlotItem2];
				if(null != info2)
					UIDlcSpriteExtension.SetDlcSpriteName(this.SlotItem2, info2.ImageName);
				else 
					SetDlcItemEmptySprite(this.SlotItem2, 1);
				
			}
			else {
				SetDlcItemEmptySprite(this.SlotItem2, 1);
			}
		}
		catch(System.Exception e) {
			Debug.LogWarning("#3");
			Debug.LogWarning(e);
			ReleaseSlot();
		}
	}//UpdateSlot()
	
	

	public void ReleaseSlot() {
		if(!this.IsAwake) {
			this.Awake();
		}
		this.SetUserEmptyImage();
		SetDlcItemEmptySprite(SlotItem1, 0);
		SetDlcItemEmptySprite(SlotItem2, 1);
	}
	
	private void OnPhotoChange(WWWImage.Result ret)
	{
		// Only a successful reply for the current URL is shown; the texture is reactivated because
		// SetUserEmptyImage may have hidden it.
		if(ret.Key.CompareTo(this.PhotoUrl) == 0 && ret.Value.IsSucceed)
		{
			((Component)this.ImgUserPhoto).gameObject.SetActive(true);
			this.ImgUserPhoto.mainTexture = ret.Value.Texture;
			if(null != this.ImgRamCache)
			{
				this.ImgRamCache.Cancel();
			}
			WWWImage.Result.Assign(ref this.ImgRamCache, ret);
		}
	}
	private void SetUserEmptyImage()
	{
		WWWImage.Result.Assign(ref this.ImgRamCache, null);
		this.ImgUserPhoto.mainTexture = null;
		// The first-place slot hides its photo until one loads; other slots show DefaultUserImg
		// when it is set and hide the photo otherwise.
		if(this.Is1St)
		{
			((Component)this.ImgUserPhoto).gameObject.SetActive(false);
		}
		else if(null != this.DefaultUserImg)
		{
			this.ImgUserPhoto.mainTexture = this.DefaultUserImg;
		}
		else
		{
			((Component)this.ImgUserPhoto).gameObject.SetActive(false);
		}
	}
	private void SetDlcItemEmptySprite(UISprite sprite, int idx)
	{
		UIDlcSpriteExtension.RemoveDlcSprite(sprite);
		if(null != this.DefaultAtlas)
		{
			sprite.atlas = this.DefaultAtlas;
			// DefaultSpriteName needs entries at indexes 0 and 1; an empty entry keeps the
			// sprite's current name on the default atlas, and nothing changes when DefaultAtlas is
			// null.
			if(false == string.IsNullOrEmpty(this.DefaultSpriteName[idx]))
			{
				sprite.spriteName = this.DefaultSpriteName[idx];
			}
		}
	}
	#endregion
}
