/*
 * Holds the shop scene's inspector-wired UI references: a title, three purchase button variants
 * (plain price, sale with original and reduced price, download) and five category areas, each with
 * detail widgets and all but the point area with a draggable list. On awake it builds a RadioGroup
 * with one target per Tabs entry, in array order. Selecting target i calls OnTabSelect(i, …) and
 * deselecting it calls OnTabDeselect(i, …), so the radio index and the Tabs index must stay
 * aligned.
 */
using UnityEngine;


public class ShopSceneConfig : SceneUnityConfig
{
	public UIPanel MainPanel;

	public UILabel TextTitle;

	public GameObject BtnBuyBase;
	public GameObject BtnBuy;
	public UILabel TextBuyPrice;

	public GameObject BtnBuySaleBase;
	public GameObject BtnBuySale;
	public UILabel TextBuySaleOriginPrice;
	public UILabel TextBuySalePrice;
	public UITexture TextureBuySaleStroke;

	public GameObject BtnDownloadBase;
	public GameObject BtnDownload;


	// TAB
	public RadioGroup TabCategoryRadio { get; protected set;} 

	[System.Serializable]
	public class Tab
	{						
		public GameObject BtnTab;
		public UISprite Sprite;
		public string SpriteNameOn;
		public string SpriteNameOff;

		public UIImageButton BtnImg { get; set; }
	}


	public Tab[] Tabs;

	public GameObject ItemCategoryBase;
	public UIDraggableCircularPanel ItemList;

	public UISprite ItemDetailImage;
	public UILabel ItemDetailText;
	public UILabel ItemDetailName;
	public UILabel ItemDetailAdvantage;
	public UILabel ItemDetailStamina;
	public UILabel ItemDetailLevel;
	public GameObject ItemDetailLevelBase;

	public GameObject PointCategoryBase;

	public UISprite PointDetailImage;
	public UILabel PointDetailText;
	public UILabel PointDetailPrice;

	public GameObject BundleCategoryBase;
	public UIDraggableCircularPanel BundleList;

	public UISprite BundleDetailImage;
	public UILabel BundleDetailText;
	public UILabel BundleDetailDate;
	public UILabel BundleDetailWarning;

	public GameObject MusicPackCategoryBase;
	public UIDraggableCircularPanel MusicPackList;

	public UISprite MusicPackDetailImage;
	public UILabel MusicPackDetailText;
	public UILabel MusicPackDetailWarning;

	public GameObject MusicCategoryBase;
	public UIDraggableCircularPanel MusicList;

	public UISprite MusicDetailImage;
	public UILabel MusicDetailText;
	public UILabel MusicDetailWarning;


	/// <summary>
	/// Turning the collider off keeps the active tab from being clicked again. The "on" sprite is
	/// set on the sprite and, when the tab has a UIImageButton, on that button's normal sprite too,
	/// so both agree.
	/// </summary>
	public void OnTabSelect(int idx, int selectedIdx)
	{
		var tab = Tabs[idx];
		tab.BtnTab.collider.enabled = false;
		tab.Sprite.spriteName = tab.SpriteNameOn;
		if(tab.BtnImg){ tab.BtnImg.normalSprite = tab.SpriteNameOn; }
	}

	/// <summary>
	/// Mirrors OnTabSelect: it makes the tab clickable again and restores the "off" sprite on both
	/// the sprite and the optional image button.
	/// </summary>
	public void OnTabDeselect(int idx, int selectedIdx)
	{
		var tab = Tabs[idx];
		tab.BtnTab.collider.enabled = true;
		tab.Sprite.spriteName = tab.SpriteNameOff;
		if(tab.BtnImg){ tab.BtnImg.normalSprite = tab.SpriteNameOff; }
	}


	protected override void OnAwake()
	{
		TabCategoryRadio = new RadioGroup();
	
		// BtnImg is looked up once here and is null when the tab object has no UIImageButton,
		// which the select and deselect handlers check before using it.
		for(int i=0, max=Tabs.Length; i<max; ++i){
			Tabs[i].BtnImg = Tabs[i].BtnTab.GetComponent<UIImageButton>();
		}
	
		// Target i is bound to Tabs[i] because targets are appended in the same order as the
		// array.
		for(int i=0, max=Tabs.Length; i<max; ++i){
			TabCategoryRadio.Targets.Add( new RadioGroup.Target(OnTabSelect, OnTabDeselect) );
		}	
	}
	
}
