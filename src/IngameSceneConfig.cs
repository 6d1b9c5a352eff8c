/*
 * Holds references that the in-game UI setup assigns in the inspector, and turns NGUI button
 * clicks into scene events. OnButtonMessage acts only while the current scene is an IngameScene
 * and the clicked object is non-null. It then compares the object's name against the button-name
 * constants and passes the first matching event to the current scene. A name that matches none of
 * them is ignored.
 */
using System;
using UnityEngine;

/**
 * class for IngameScene instance
 */
public sealed class IngameSceneConfig : SceneUnityConfig {

	#region String Constants
	
	/// <summary>
	/// These values must equal the GameObject names exactly, because OnButtonMessage routes each
	/// click by go.name; renaming a button object silently stops its event.
	/// </summary>
	public const string STR_BTN_PAUSE         = "btn_pause";
	public const string STR_BTN_RESUME        = "btn_resume";
	public const string STR_BTN_RESTART       = "btn_restart";
	public const string STR_BTN_SELECTMUSIC   = "btn_selectmusic";
	public const string STR_BTN_SHOP          = "btn_buy";
	
	public const string STR_CLEAR = "clear";
	
	public const string STR_AUTO = "auto"; // autoplay
	
	#endregion
	
	/// <summary>
	/// Serializable so that the inspector can edit the GuestModeDisableObjects entries.
	/// </summary>
	[System.Serializable]//=============================================
	public class DisableData {
		public GameObject hide = null;
		public UIButton disableBtn = null;
		public Color32 color = new Color32(0, 0, 0, 0);
		public UISpriteColor animInitialColor = null;
		public MonoBehaviour disableCustonScript = null;
	}//=============================================
	#region Members
	
	public UIPanel MainPanel = null;
	
	public bool autoTouch = false;

	public OBRAZOUnityConfig obrazoConfig = null;
	public OBRAZOUnityRenderer obrazoRenderer = null;
	
	public UITexture testPlayMovie = null;
	
	public GameObject BtnPause = null;
	
	public GameObject PopupGameOver_ = null;
	public GameObject PopupPause_ = null;
	public GameObject PopupPauseCount_ = null;
	
	public CachedGameObjectForNGUI PopupGameOver = null;
	public CachedGameObjectForNGUI PopupPause = null;
	public CachedGameObjectForNGUI PopupPauseCount = null;
	
	
	public UISprite ImageGameOverBuyItem;
	public UILabel  TextGameOverBuyItemName;
	public UILabel  TextGameOverBuyItemDescription;
	public UILabel  TextGameOverBuyItemStamina;
	public UILabel  TextGameOverBuyItemPrice;
	public UILabel  TextGameOverBuyItemShowTitle;
	public UILabel  TextGameOverBuyItemBtnText;
	
	public UINumber NumFps = null;
	public UINumber NumFpsAve = null;
	public UINumber NumFpsMin = null;
	public UINumber NumFpsVariableRatioAve = null;
	public UINumber NumBgaWidth = null;
	public UINumber NumBgaHeight = null;
	
	/// <summary>
	/// Null until assigned in the inspector; no code shown here reads it.
	/// </summary>
	public DisableData[] GuestModeDisableObjects = null;
	#endregion
	
	#region Methods
	
	/// <summary>
	/// NGUI UIButton MESSAGE
	/// </summary>
	/// <param name="go">Go.</param>
	public void OnButtonMessage(GameObject go) {
		Scene scene = SceneManager.GetCurrentScene();
		// Any other scene type gets no event, so clicks that arrive during a scene change are
		// dropped.
		if( !(scene is IngameScene) ) {
			return;
		}
		if( null == go ) {
			return;
		}
		// CompareTo returns 0 only when the two strings compare equal, so each click sends at most
		// one event.
		if( STR_BTN_PAUSE.CompareTo(go.name) == 0 ) {
			SceneManager.GetCurrentScene().OnEvent(IngameScene.EVENT_PAUSE);
		
		} else if( STR_BTN_RESUME.CompareTo(go.name) == 0 ) {
			SceneManager.GetCurrentScene().OnEvent(IngameScene.EVENT_RESUME);
		
		} else if( STR_BTN_RESTART.CompareTo(go.name) == 0 ) {
			SceneManager.GetCurrentScene().OnEvent(IngameScene.EVENT_RESTART);
		
		} else if( STR_BTN_SELECTMUSIC.CompareTo(go.name) == 0 ) {
			SceneManager.GetCurrentScene().OnEvent(IngameScene.EVENT_SELECTMUSIC);
		} else if( STR_BTN_SHOP.CompareTo(go.name) == 0 ) {
			SceneManager.GetCurrentScene().OnEvent(IngameScene.EVENT_SHOP);
		}
	}
	#endregion
}
