/*
 * Shows a paged tutorial popup under the NGUI camera and moves it through its stages frame by
 * frame in Update. Load creates at most one instance at a time, guarded by the static IsLoaded
 * flag. Open only stores the callback, hides the content and sets IsOpenReady. Update then plays
 * the intro animation and, once it stops, locks input and fills the circular page list from
 * StrTutorialSpriteNames. The close button reaches OnClickBtnClose through OnMessage, and a later
 * idle Update calls Close, which runs the callback, destroys the object and clears IsLoaded.
 */
using System;
using UnityEngine;

public class IngameTutorialPopup : MonoBehaviour, ISceneMessage
{
	public GameObject	ScaleBase;
	public Animation	Anim;
	public AnimationClip	AnimIn;
	public AnimationClip	AnimOut;
	protected AnimationState	AnimState;

	public UIPanel	MainPanel;

	public UIDraggableCircularPanel	PageList;

	public UILabel	TextTip;

	public GameObject	BtnClose;

	public GameObject	BtnCloseBase_;
	public CachedGameObjectForNGUI	BtnCloseBase { get; protected set; }

	public UISprite[]	IconNavigation;
	public string		StrNaviOn;
	public string		StrNaviOff;

	public string[]		StrTutorialSpriteNames;

	public GameObject	ArrowL_;
	public GameObject	ArrowR_;
	public CachedGameObjectForNGUI	ArrowL	{ get; protected set; }
	public CachedGameObjectForNGUI	ArrowR	{ get; protected set; }

	public bool		IsOpenReady	{ get; protected set; }
	public bool		IsOpenCompleted	{ get; protected set; }

	public bool		IsReady		{ get; protected set; }
	/// <summary>
	/// Between Open and the next Update, ScaleBase is still inactive, but IsOpenReady makes this
	/// true. Before Start sets IsReady it is false.
	/// </summary>
	public bool		IsOpened	{ get { return IsReady && (ScaleBase.activeSelf || IsOpenReady); } }
	public bool		IsClosing	{ get; protected set; }

	public static bool	IsLoaded	{ get; protected set; }

	protected OnCloseCallback	OnClose;
	public delegate void	OnCloseCallback();

	public static IngameTutorialPopup	Load()
	{
		// A second Load while an instance exists returns null, not the existing popup, so callers
		// must check the result.
		if (IsLoaded == true)
			return null;

		var	go = ((GameObject)GameObject.Instantiate(ResourcesLoader.Load("Prefabs/CommonWindow/IngameTutorialPopup"))).gameObject;
		var	ret = go.GetComponent<IngameTutorialPopup>();
		IsLoaded = true;

		ret.name = "IngameTutorialPopup";

		// Setting transform.parent keeps the world position, so the prefab's local position is
		// saved first and restored after reparenting.
		Vector3	v = ret.transform.localPosition;
		ret.transform.parent = NGUIScreen.Inst.CameraTrans;
		ret.transform.localPosition = v;

		ret.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// ScaleBase starts with zero x and y scale, so its content stays invisible until something
		// rescales it.
		ret.ScaleBase.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

		return ret;
	}

	void Awake()
	{
		//ADDED.. if test mode, not work
		if ( Application.isPlaying == false ) return;

		Anim.clip = AnimIn;
		// AnimState is cached so CloseByAnimate can read how far the intro has played.
		AnimState = Anim[Anim.clip.name];

		BtnCloseBase = new CachedGameObjectForNGUI(BtnCloseBase_);
		ArrowL = new CachedGameObjectForNGUI(ArrowL_);
		ArrowR = new CachedGameObjectForNGUI(ArrowR_);

		// Resize - Resize - Resize
		NGUIScreen.Inst.RepositionAndResize(MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOptionUsingZ);

		NGUIScreen.Inst.ResetCircularDragPanel(PageList, GameDefine.ScreenOption);
	}

	void Start()
	{
		ScaleBase.SetActive(false);
		IsReady = true;
	}

	public void Open(OnCloseCallback callback)
	{
		OnClose = callback;

		ScaleBase.SetActive(false);
		BtnCloseBase.gameObject.SetActive(false);
		PageList.gameObject.SetActive(false);
		// The page list was just deactivated, so passAnim is false and both arrows are hidden.
		UpdateArrow(0);

		IsOpenReady = true;
	}

	public void Close()
	{
		// The object is deactivated before the callback runs and destroyed after it. The input
		// lock taken in Update is released last.
		ScaleBase.SetActive(false);
		gameObject.SetActive(false);

		if (OnClose != null)
			OnClose();

		try
		{
			GameObject.Destroy(gameObject);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}

		IsLoaded = false;

		SceneUnity.LockInputForceDisable(false);
	}

	public void CloseByAnimate()
	{
		IsClosing = true;
		BtnCloseBase.AnimationPlayAndShow(false);

		float	timeCur = 0.0f;

		if (true == Anim.isPlaying && null != AnimState)
		{
			// If the intro is interrupted, the out clip starts at the complement of the intro's
			// progress. For example, an intro at 0.3 normalized time starts the out clip at 0.7;
			// with no animation playing it starts at 0.
			timeCur = 1.0f - AnimState.normalizedTime;
			Anim.Stop();
		}

		Anim.clip = AnimOut;
		AnimState = Anim[AnimOut.name];
		Anim.Play();

		AnimState.normalizedTime = timeCur;
	}

	public bool	OnMessage(int what, object data)
	{
		if (IsOpened == false)
			return false;

		switch (what)
		{
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_PRESS:
			var go = (GameObject)data;
			if (go == BtnClose)
			{
				OnClickBtnClose();
				return true;
			}
			break;
		}

		return false;
	}

	void	UpdateArrow(int pageIdx)
	{
		// 에니메이션 플레이 중에는 화살표는 숨긴다.
		bool	passAnim = (Anim.isPlaying == false && PageList.gameObject.activeInHierarchy == true);

		// Arrows hide while an animation plays or the list is inactive. Otherwise the left arrow
		// hides on page 0 and the right arrow on the last page. With ItemCount 5 and page 4, showR
		// is false.
		bool	showL = (passAnim == false) ? (false)
					: (0 != pageIdx);

		bool	showR = (passAnim == false) ? (false)
					: (PageList.ItemCount - 1 != pageIdx);

		if (showL != ArrowL.gameObject.activeSelf)
		{
			// An arrow is only animated when its visibility changes. It starts at the other
			// visible arrow's animation time so the two stay in step.
			ArrowL.AnimationPlayAndShow(showL, (ArrowR.gameObject.activeSelf == true) ? ArrowR.defaultAnimState.time : 0.0f);
		}

		if (showR != ArrowR.gameObject.activeSelf)
		{
			ArrowR.AnimationPlayAndShow(showR, (ArrowL.gameObject.activeSelf == true) ? ArrowL.defaultAnimState.time : 0.0f);
		}
	}

	void Update()
	{
		if (false == IsOpened)
			return;

		int	curPageIdx = PageList.NextFirstIndex;
		UpdateArrow(curPageIdx);

		// Arrows update every frame, but each later stage waits for a frame with no animation
		// playing. As a result, each branch below runs only after the previous animation has
		// finished.
		if (true == Anim.isPlaying)
			return;

		bool	showClose = BtnCloseBase.gameObject.activeSelf;

		if (IsOpenReady == true)
		{
			IsOpenReady = false;

			ScaleBase.SetActive(true);
			Anim.Play();
			CommonSfxs.Play(CommonSfxs.ID.Popup);
		}
		else if (IsOpenCompleted == false)
		{
			// This is the first idle frame after the intro. The list callbacks are assigned before
			// SetItemCount is called.
			SceneUnity.LockInputForceDisable(true);
			IsOpenCompleted = true;

			PageList.gameObject.SetActive(true);
			PageList.OnEventUpdateData = OnUpdateData;
			PageList.OnEventUpdateNextIndex = OnUpdateNavi;
			PageList.SetItemCount(StrTutorialSpriteNames.Length, 0.0f, true);
		}
		else if (IsClosing == true)
		{
			// This runs once the out animation started by CloseByAnimate has stopped.
			Close();
		}
		else if (IsShowBtnClose() == true && showClose == false)
		{
			BtnCloseBase.AnimationPlayAndShow(true);
		}
		else if (IsShowBtnClose() == false && showClose == true)
		{
			BtnCloseBase.AnimationPlayAndShow(false);
		}
	}

	public void	OnUpdateData(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		int	tutoIdx = e.index;

		var	inst = e.dpo.GetComponent<UISprite>();
		// e.index is used without a range check, so it must be below
		// StrTutorialSpriteNames.Length.
		inst.spriteName = StrTutorialSpriteNames[tutoIdx];
	}

	public void	OnUpdateNavi(UIDraggableCircularPanel.OnEventUpdateNextIndexParam e)
	{
		int	pageIdx = e.nextIndex;

		for (int i = 0, cnt = IconNavigation.Length; i < cnt; i++)
		{
			IconNavigation[i].spriteName = (pageIdx == i) ? StrNaviOn : StrNaviOff;
		}
		// The tip ID is the first tip ID plus the page index, so the string table entries must be
		// consecutive. Page 2 reads INGAME_SYSTEM_TIP_007_COMMAND + 2.
		TextTip.text = StringTable.Inst[StringTable.ID.INGAME_SYSTEM_TIP_007_COMMAND + pageIdx];
	}

	public void OnListDrag(bool next, bool anim)
	{
		int	curPageIdx = PageList.NextFirstIndex;
		int	pageMaxCount = PageList.ItemCount;

		if (next == true)
		{
			// Paging clamps at both ends and never wraps.
			if (pageMaxCount - 1 > curPageIdx)
				PageList.SetFirstIndex(curPageIdx + 1, anim);
		}
		else
		{
			if (0 < curPageIdx)
				PageList.SetFirstIndex(curPageIdx - 1, anim);
		}
	}

	public bool	IsShowBtnClose()
	{
		if (IsClosing == true)
			return false;

		// This uses CurrentFirstIndex, while the arrows use NextFirstIndex, so the button follows
		// the settled page.
		int	curPageIdx = PageList.CurrentFirstIndex;
		int	pageMaxCount = PageList.ItemCount;
		return ((pageMaxCount - 1) == curPageIdx);
	}

	public void OnClickBtnClose()
	{
		CommonSfxs.Play(CommonSfxs.ID.Ok1);
		CloseByAnimate();
	}
}
