/*
 * A single shared popup window with several layouts: message, titled message, achievement, coupon
 * entry, download progress, recommend-code entry and scroll box. Static Open* methods load the
 * instance on first use, then call OnOpen. OnOpen picks the layout from the runtime type of the
 * extra argument (or from whether a title is given), lays out zero, one or two buttons and stores
 * the result callback. Button presses come in through OnMessage and back presses through OnEvent.
 * Both lead to OK or CANCEL, which either close the popup or, in repaint mode, keep it shown.
 * OnSend then delivers the id, tag and ok flag to the callback once and clears them.
 */
using UnityEngine;
using System.Text;



public class CommonPopup : MonoBehaviour
{
	//! Data
	public class PopupData
	{
		public bool ok = false;
		public int id = 0;
		public object tag = null;
	}

	public delegate void OnResultCallback(PopupData data);

	//! Loader
	public Animation Anim;
	/// <summary>
	/// State of the animation's default clip, set in Load. OnOpen sets its normalized time to
	/// replay or skip the open animation, and IsEventEnabled reads its time.
	/// </summary>
	protected AnimationState AnimState;

	public GameObject DefaultBoxBase;
	public Transform DefaultBoxBtnTrans;
	public UILabel DefaultBoxText;

	public GameObject TitleBoxBase;
	public Transform TitleBoxBtnTrans;
	public UILabel TitleBoxTitle;
	public UILabel TitleBoxText;

	public GameObject AchieveBase;
	public Transform AchieveBtnTrans;
	public UILabel AchieveText;
	public GameObject AchieveTitle;
	public GameObject UnlockTitle;
	public GameObject AchieveBackAnim;

	public GameObject CouponBase;
	public Transform CouponBtnTrans;
	public UIInput CouponCodeInput;

	public GameObject DownloadBase;
	public Transform DownloadBtnTrans;
	public UILabel DownloadText;
	public UILabel DownloadDetail;

	public GameObject RecommendBase;
	public Transform RecommendBtnTrans;
	public UILabel RecommendCount;
	public UIInput RecommendCodeInput;

	public GameObject ScrollBoxBase;
	public Transform ScrollBoxBtnTrans;
	public UILabel ScrollBoxTitle;
	public UIDraggableWidgetList ScrollBoxTextList;
	public UILabel ScrollBoxLabelPrefab;

	public GameObject Blind;
	public GameObject OneButtonBase;
	public GameObject OneButtonGray;
	public GameObject OneButtonGreen;
	public UILabel OneButtonText;
	public GameObject TwoButtonBase;
	public GameObject TwoButtonGray;
	public GameObject TwoButtonGreen;
	public UILabel TwoButtonGrayText;
	public UILabel TwoButtonGreenText;
	public GameObject Visible;
	public GameObject Disable;
	public GameObject BtnClose;
	public GameObject BtnAnythingTouch;

	/// <summary>
	/// TempData gathers the result while the popup is open. TempDataSender is the one object passed
	/// to callbacks, and its id and tag are cleared after the callback returns, so callbacks must
	/// copy any values they want to keep.
	/// </summary>
	protected PopupData TempData;
	protected PopupData TempDataSender;
	protected OnResultCallback OnResult;

	public UIButton OneButtonGrayBtnComponent { get; protected set; }
	public UIButton OneButtonGreenBtnComponent { get; protected set; }
	public UIButton TwoButtonGrayBtnComponent { get; protected set; }
	public UIButton TwoButtonGreenBtnComponent { get; protected set; }


	/// <summary>
	/// Caches the UIButton of each button object so callers can reach them through the public
	/// properties.
	/// </summary>
	private void Awake()
	{
		OneButtonGrayBtnComponent	= OneButtonGray.GetComponent<UIButton>();
		OneButtonGreenBtnComponent	= OneButtonGreen.GetComponent<UIButton>();
		TwoButtonGrayBtnComponent	= TwoButtonGray.GetComponent<UIButton>();
		TwoButtonGreenBtnComponent	= TwoButtonGreen.GetComponent<UIButton>();
	}

	//!static ------------------------------
	static protected CommonPopup Inst;
	/// <summary>
	/// Set by OnOpen to the layout it just built. It is not reset when the popup closes.
	/// </summary>
	public static POPUP_TYPE PopupType = POPUP_TYPE.None;

	static public bool IsOpened
	{
		get
		{
			return IsLoaded && Inst.gameObject.activeSelf;
		}
	}

	static public bool IsNoButton
	{
		get
		{
			return IsLoaded && Inst.BtnAnythingTouch.activeSelf;
		}
	}

	static public bool IsOneButton
	{
		get
		{
			return IsLoaded && Inst.OneButtonBase.activeSelf;
		}
	}

	static public bool IsLoaded
	{
		get
		{
			return null != Inst;
		}
	}

	/// <summary>
	/// While set, OK and CANCEL leave the popup active so the callback can call an Open method
	/// again. IsRepaintAutoHide also hides its contents in the meantime.
	/// </summary>
	static public bool IsRepaintMode { get; protected set; }
	static public bool IsRepaintAutoHide { get; protected set; }

	static public bool IsUsingBtnOkSound { get; protected set; }
	static public bool IsUsingBtnCancelSound { get; protected set; }

	/// <summary>
	/// Reads Inst without the IsLoaded check, so call it only once the popup has been loaded.
	/// </summary>
	static public bool IsTwoBtn
	{
		get
		{
			return Inst.TwoButtonBase.activeSelf;
		}
	}

	static public bool IsTitleBox
	{
		get
		{
			return Inst.TitleBoxBase.activeSelf;
		}
	}

	/// <summary>
	/// True when a two-button popup was opened with useNegative, which swaps the meaning of the
	/// gray and green buttons.
	/// </summary>
	static public bool IsNegative { get; private set; }
	/// <summary>
	/// While true, OnOpen returns at once. The popup is still loaded, but the current content and
	/// callback stay as they are.
	/// </summary>
	static public bool IsIgnoreAnotherPopups { get; set; }


	/// <summary>
	/// These shared buffers are reused by every call. Each Open call overwrites the matching data
	/// object before passing it to OnOpen.
	/// </summary>
	static protected StringBuilder				SB						= new StringBuilder(512);
	static protected AchievementPopupData		AchievementPopupDataInternal	= new AchievementPopupData();
	static protected CouponData					CouponDataInternal				= new CouponData();
	static protected RecommendData				RecommendDataInternal			= new RecommendData();
	static protected ScrollBoxData				ScrollBoxDataInternal			= new ScrollBoxData();


	/// <summary>
	/// Returns the cached instance, or else adopts a CommonPopup child already under the UI camera,
	/// or else builds one from the prefab. Only a newly built one is repositioned and hidden here,
	/// and the hiding goes through FireOpen(false).
	/// </summary>
	static protected CommonPopup Load()
	{
		if(IsLoaded)
		{
			return Inst;
		}

		Transform childTrans	= NGUIScreen.Inst.CameraTrans.Find("CommonPopup");
		if(childTrans)
		{
			Inst					= childTrans.GetComponent<CommonPopup>();
			// An adopted instance may already have its data objects, so they are created only when
			// missing.
			if(null == Inst.TempData)		{ Inst.TempData = new PopupData(); }
			if(null == Inst.TempDataSender)	{ Inst.TempDataSender = new PopupData(); }
			Inst.AnimState			= Inst.Anim[Inst.Anim.clip.name];
			return Inst;
		}

		GameObject loadPrefab	= (GameObject)ResourcesLoader.Load("Prefabs/CommonWindow/CommonPopup");
		Inst					= ((GameObject)Instantiate(loadPrefab, Vector3.zero, Quaternion.identity)).GetComponent<CommonPopup>();
		Inst.transform.name		= "CommonPopup";
		Inst.transform.parent	= NGUIScreen.Inst.CameraTrans;
		Inst.transform.localPosition	= loadPrefab.transform.localPosition;
		Inst.transform.localScale		= Vector3.one;
		Inst.TempData			= new PopupData();
		Inst.TempDataSender	= new PopupData();
		Inst.AnimState			= Inst.Anim[Inst.Anim.clip.name];

		NGUIScreen.Inst.RepositionAndResize(Inst.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOptionUsingZ);
		Inst.FireOpen(false);

		return Inst;
	}

	/// <summary>
	/// Close runs first, so an open popup still delivers its result to the callback before it is
	/// destroyed. The second branch covers a popup object that is in the hierarchy while the static
	/// reference is null. Returns false only when neither exists.
	/// </summary>
	static public bool Destroy()
	{
		Close();

		if(IsLoaded)
		{
			Inst.transform.parent = null;
			// The object is detached and deactivated first so it leaves the UI at once, because
			// Object.Destroy only takes effect at the end of the frame.
			Inst.gameObject.SetActive(false);

			try
			{
				Destroy(Inst.gameObject);
			}
			catch(System.Exception e)
			{
				Debug.LogWarning(e);
			}

			Inst = null;
			return true;
		}

		Transform childTrans	= NGUIScreen.Inst.CameraTrans.Find("CommonPopup");
		if(childTrans)
		{
			Inst	= childTrans.GetComponent<CommonPopup>();
			try
			{
				Destroy(Inst.gameObject);
			}
			catch(System.Exception e)
			{
				Debug.LogWarning(e);
			}

			Inst	= null;
			return true;
		}

		return false;
	}

	// Repaint mode는 off 되지 않은 상태에서 다시 Open해준다.
	static public void BeginRepaint(bool autoHide)
	{
		IsRepaintMode		= true;
		IsRepaintAutoHide	= autoHide;
	}

	/// <summary>
	/// Leaving repaint mode hides a popup that is still active, such as one kept open after OK or
	/// CANCEL. No callback is invoked.
	/// </summary>
	static public void EndRepaint()
	{
		IsRepaintMode	= false;

		if(IsOpened)
		{
			Inst.FireOpen(false);
		}
	}


	//! open
	/// <param name="btnOkText">null 이면 표시하지 않음</param>
	static public void OpenOneBtn(string title, string text, bool useBlind, string btnOkText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		Inst.OnOpen(0, null, title, text, useBlind, true, true, true, false, false, false, btnOkText, null, BUTTON_TYPE.Green, resultCallback, null);
	}

	static public void OpenOneBtnAnim(string title, string text, bool useBlind, string btnOkText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		Inst.OnOpen(0, null, title, text, useBlind, true, true, true, true, false, false, btnOkText, null, BUTTON_TYPE.Green, resultCallback, null);
	}

	static public void OpenOneBtnNegative(string title, string text, bool useBlind, string btnOkText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		Inst.OnOpen(0, null, title, text, useBlind, true, true, true, false, false, false, btnOkText, null, BUTTON_TYPE.Grey, resultCallback, null);
	}

	/// <summary>
	/// Unlike the other one-button shorthands, this one passes false for the cancel sound flag.
	/// </summary>
	static public void OpenOneBtnEx(int id, object tag, string title, string text, bool useBlind, bool useOpenSound, bool useBtnOkSound, bool useAnim, bool useXBtn, string btnOkText, BUTTON_TYPE oneBtnType, OnResultCallback resultCallback)
	{
		OnOpenInit();
		Inst.OnOpen(id, tag, title, text, useBlind, useOpenSound, useBtnOkSound, false, useAnim, useXBtn, false, btnOkText, null, oneBtnType, resultCallback, null);
	}

	static public void OpenTwoBtn(string title, string text, bool useBlind, string btnOkText, string btnCancelText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		Inst.OnOpen(0, null, title, text, useBlind, true, true, true, false, false, false, btnOkText, btnCancelText, BUTTON_TYPE.None , resultCallback, null);
	}

	static public void OpenTwoBtnAnim(string title, string text, bool useBlind, string btnOkText, string btnCancelText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		Inst.OnOpen(0, null, title, text, useBlind, true, true, true, true, false, false, btnOkText, btnCancelText, BUTTON_TYPE.None , resultCallback, null);
	}

	/// <summary>
	/// With useNegative, the gray button shows btnOkText and the green button shows btnCancelText,
	/// and OnMessage swaps their results to match.
	/// </summary>
	static public void OpenTwoBtnEx(int id, object tag, string title, string text, bool useBlind, bool useOpenSound, bool useBtnOkSound, bool useBtnCancelSound, bool useAnim, bool useXBtn, bool useNegative, string btnOkText, string btnCancelText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		Inst.OnOpen(id, tag, title, text, useBlind, useOpenSound, useBtnOkSound, useBtnCancelSound, useAnim, useXBtn, useNegative, btnOkText, btnCancelText, BUTTON_TYPE.None , resultCallback, null);
	}


	protected class AchievementPopupData
	{
		public bool	IsUnlockReward	= false;
	}

	/// <summary>
	/// isUnlockReward also decides whether the blind is shown, so an unlock-reward popup always
	/// dims the background and a plain achievement never does. The open animation is always used.
	/// </summary>
	static public void OpenAchievement(int id, string text, string btnOkText, bool useOpenSound, bool useBtnOkSound, bool isUnlockReward, OnResultCallback resultCallback)
	{
		OnOpenInit();
		AchievementPopupDataInternal.IsUnlockReward	= isUnlockReward;
		Inst.OnOpen(id, null, null, text, isUnlockReward, useOpenSound, useBtnOkSound, false, true, false, false, btnOkText, null, BUTTON_TYPE.Green, resultCallback, AchievementPopupDataInternal);
	}


	protected class CouponData
	{
		public bool	IsEnabled	= false;
		public bool	IsAutoInput	= false;
	}

	/// <summary>
	/// defaultCouponCode is passed as the text. It fills the input and becomes the initial tag, so
	/// the callback's tag holds the code as it was last typed.
	/// </summary>
	static public void OpenCoupon(int id, string defaultCouponCode, bool isEnabled, bool isAutoInput, bool useBlind, bool useOpenSound, bool useAnim, bool useXBtn, string btnOkText, string btnCancelText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		CouponDataInternal.IsEnabled	= isEnabled;
		CouponDataInternal.IsAutoInput	= isAutoInput;
		Inst.OnOpen(id, null, null, defaultCouponCode, useBlind, useOpenSound, true, true, useAnim, useXBtn, false, btnOkText, btnCancelText, BUTTON_TYPE.Green, resultCallback, CouponDataInternal);
	}

	/// <summary>
	/// Copies the text of the coupon or recommend input into the pending result and ignores any
	/// other input. OnInputSubmit below does the same without checking which input sent it.
	/// </summary>
	protected void OnInputChanged(UIInput input)
	{
		if(input == CouponCodeInput || input == RecommendCodeInput)
		{
			TempData.tag	= input.text;
		}
	}

	protected void OnInputSubmit(string text)
	{
		TempData.tag	= text;
	}


	//! download
	public interface DownloadInterface
	{
		/// <summary>
		/// Polled every frame while the popup is open. MakeDetailText is read only when IsRepaint
		/// returns true.
		/// </summary>
		bool IsRepaint { get; }
		string MakeDetailText { get; }
	}


	/// <summary>
	/// btnCancelText is passed in the OK-label position with no cancel text, so the download popup
	/// shows a single button with that label. The blind and both sounds are always on.
	/// </summary>
	static public void OpenDownload(int id, bool useAnim, string text, string btnCancelText, BUTTON_TYPE oneBtnType, DownloadInterface downloadInterface, OnResultCallback resultCallback)
	{
		OnOpenInit();
		Inst.OnOpen(id, null, null, text, true, true, true, true, useAnim, false, false, btnCancelText, null, oneBtnType, resultCallback, downloadInterface);
	}

	/// <summary>
	/// Compares references, so it is true only while this exact interface object is the open
	/// popup's tag.
	/// </summary>
	static public bool IsDownloadPopupOpened(DownloadInterface itf)
	{
		return IsOpened ? Inst.TempData.tag == itf : false;
	}


	//! recommend
	protected class RecommendData
	{
		public int	RecommendCount		= 0;
		public int	RecommendMaxCount	= 0;
		public bool	IsEnabled			= false;
		public bool	IsAutoInput			= false;
	}


	/// <summary>
	/// The count and maximum fill the recommend message from the string table, and the code input
	/// works as in the coupon layout.
	/// </summary>
	static public void OpenRecommend(int id, int recommendCount, int recommendMaxCount, string defaultRecommendCode, bool isEnabled, bool isAutoInput, bool useBlind, bool useOpenSound, bool useAnim, bool useXBtn, string btnOkText, string btnCancelText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		RecommendDataInternal.RecommendCount	= recommendCount;
		RecommendDataInternal.RecommendMaxCount	= recommendMaxCount;
		RecommendDataInternal.IsEnabled			= isEnabled;
		RecommendDataInternal.IsAutoInput		= isAutoInput;
		Inst.OnOpen(id, null, null, defaultRecommendCode, useBlind, useOpenSound, true, true, useAnim, useXBtn, false, btnOkText, btnCancelText, BUTTON_TYPE.Green, resultCallback, RecommendDataInternal);
	}


	//! Scroll box
	public enum BUTTON_TYPE
	{
		None = 0,
		Grey,
		Green,
		MaxNum
	}

	public enum POPUP_TYPE
	{
		None = 0,
		MessageBox,
		AchieveBox,
		CouponBox,
		DownloadBox,
		RecommendBox,
		ScrollBox,
		MaxNum
	}

	protected class ScrollBoxData
	{
		public string		Token		= null;
		public string[]	ParsingList	= null;
	}


	/// <summary>
	/// With a token, the full text and the token are both handed to the list sorter.
	/// OpenScrollBoxAlreadyParsing instead passes a ready-made string array and clears the token,
	/// which is what OnOpen checks.
	/// </summary>
	static public void OpenScrollBox(int id, string title, string fullText, string token, bool useBlind, bool useOpenSound, bool useAnim, bool useXBtn, string btnOkText, string btnCancelText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		ScrollBoxDataInternal.Token			= token;
		ScrollBoxDataInternal.ParsingList	= null;
		Inst.OnOpen(id, null, title, fullText, useBlind, useOpenSound, true, true, useAnim, useXBtn, false, btnOkText, btnCancelText, BUTTON_TYPE.Green, resultCallback, ScrollBoxDataInternal);
	}

	static public void OpenScrollBoxAlreadyParsing(int id, string title, string[] parsingList, bool useBlind, bool useOpenSound, bool useAnim, bool useXBtn, string btnOkText, string btnCancelText, OnResultCallback resultCallback)
	{
		OnOpenInit();
		ScrollBoxDataInternal.Token			= null;
		ScrollBoxDataInternal.ParsingList	= parsingList;
		Inst.OnOpen(id, null, title, null, useBlind, useOpenSound, true, true, useAnim, useXBtn, false, btnOkText, btnCancelText, BUTTON_TYPE.Green, resultCallback, ScrollBoxDataInternal);
	}


	//! close
	static public bool Close()
	{
		if(!IsOpened)
		{
			return false;
		}

		Inst.OnClose();
		return true;
	}

	/// <summary>
	/// Hides the popup and discards the callback, so no result is delivered, unlike Close.
	/// </summary>
	static public bool CloseImmediate()
	{
		if(!IsOpened)
		{
			return false;
		}

		Inst.OnResult		= null;
		Inst.TempData.id	= 0;
		Inst.TempData.tag	= null;
		Inst.FireOpen(false);
		return true;
	}



	//! OK, CANCEL
	static public bool OK()
	{
		if(!IsOpened)
		{
			return false;
		}

		Inst.TempData.ok	= true;

		if(IsRepaintMode)
		{
			if(IsRepaintAutoHide)
			{
				Inst.SetVisible(false);
			}
			Inst.SetDisable(true);
			Inst.OnSend();
		}
		else
		{
			Inst.OnClose();
		}

		return true;
	}

	static public bool CANCEL()
	{
		if(!IsOpened)
		{
			return false;
		}

		// In a one-button popup, cancelling (close button, gray button or back) still reports ok
		// as true. Only a two-button popup reports false.
		Inst.TempData.ok	= IsOneButton ? true : false;
		if(IsRepaintMode)
		{
			if(IsRepaintAutoHide)
			{
				Inst.SetVisible(false);
			}
			Inst.SetDisable(true);
			Inst.OnSend();
		}
		else
		{
			Inst.OnClose();
		}

		return true;
	}


	//! internal
	static protected void OnOpenInit()
	{
		if(!IsLoaded)
		{
			Load();
		}
	}

	/// <summary>
	/// Every Open method ends here. The layouts are checked in a fixed order: achievement, coupon,
	/// download, recommend, scroll box, then titled or plain message. The button layout comes from
	/// which label texts are non-empty: cancel text gives two buttons, OK text alone gives one, and
	/// neither gives a tap-anywhere area.
	/// </summary>
	protected void OnOpen(int id, object tag, string title, string text, bool useBlind, bool useOpenSound, bool useBtnOkSound, bool useBtnCancelSound, bool useAnim, bool useXBtn, bool useNegative,
		string btnOkText, string btnCancelText, BUTTON_TYPE oneBtnType, OnResultCallback resultCallback, object extra)
	{
		if(IsIgnoreAnotherPopups)
		{
			return;
		}

		// init
		DefaultBoxBase.SetActive(false);
		TitleBoxBase.SetActive(false);
		AchieveBase.SetActive(false);
		CouponBase.SetActive(false);
		DownloadBase.SetActive(false);
		RecommendBase.SetActive(false);
		ScrollBoxBase.SetActive(false);
		Blind.SetActive(useBlind);
		OneButtonBase.SetActive(false);
		TwoButtonBase.SetActive(false);
		BtnClose.SetActive(useXBtn);
		BtnAnythingTouch.SetActive(false);
		TempData.ok		= false;
		TempData.id		= id;
		TempData.tag	= tag;

		Transform relocateBtnParentTrans	= null;

		if(null != extra && extra is AchievementPopupData)
		{
			// achieve
			AchievementPopupData data	= (AchievementPopupData)extra;
			AchieveBase.SetActive(true);
			AchieveText.text			= null != text ? text : string.Empty;
			relocateBtnParentTrans		= AchieveBtnTrans;
			AchieveTitle.SetActive(!data.IsUnlockReward);
			UnlockTitle.SetActive(data.IsUnlockReward);
			AchieveBackAnim.SetActive(!data.IsUnlockReward);
			PopupType	= POPUP_TYPE.AchieveBox;
		}
		else if(null != extra && extra is CouponData)
		{
			CouponData data		= (CouponData)extra;
			CouponBase.SetActive(true);
			CouponCodeInput.SetTextForce(null != text ? text : string.Empty);
			CouponCodeInput.collider.enabled	= data.IsEnabled;
			CouponCodeInput.selected			= data.IsEnabled && data.IsAutoInput;
			// The input may change the text given to SetTextForce, so the tag is read back from
			// the input rather than taken from the argument.
			TempData.tag				= CouponCodeInput.text;
			relocateBtnParentTrans		= CouponBtnTrans;
			PopupType	= POPUP_TYPE.CouponBox;
		}
		else if(null != extra && extra is DownloadInterface)
		{
			// download
			DownloadBase.SetActive(true);
			DownloadText.text			= text;
			TempData.tag				= (DownloadInterface)extra;
			UpdateDownloadText();
			relocateBtnParentTrans		= DownloadBtnTrans;
			PopupType	= POPUP_TYPE.DownloadBox;
		}
		else if(null != extra && extra is RecommendData)
		{
			// recommend
			RecommendData data			= (RecommendData)extra;
			// Clears the shared StringBuilder before AppendFormat, which would otherwise append to
			// text from an earlier call.
			SB.Length					= 0;
			RecommendBase.SetActive(true);
			RecommendCount.text			= SB.AppendFormat(StringTable.Inst[StringTable.ID.SETTINGS_RECOMMEND_001_MESSAGE], data.RecommendCount, data.RecommendMaxCount).ToString();
			RecommendCodeInput.SetTextForce(null != text ? text : string.Empty);
			RecommendCodeInput.collider.enabled	= data.IsEnabled;
			RecommendCodeInput.selected			= data.IsEnabled && data.IsAutoInput;
			TempData.tag				= RecommendCodeInput.text;
			relocateBtnParentTrans		= RecommendBtnTrans;
			PopupType	= POPUP_TYPE.RecommendBox;
		}
		else if(null != extra && extra is ScrollBoxData)
		{
			// scroll box
			ScrollBoxData data		= (ScrollBoxData)extra;
			ScrollBoxBase.SetActive(true);
			ScrollBoxTitle.text	    = null != title ? title : string.Empty;
			if(null != data.Token)
			{
				ScrollBoxTextList.ListSorter.SetText(null != text ? text : string.Empty, data.Token, ScrollBoxLabelPrefab.transform.localPosition, ScrollBoxLabelPrefab);
			}
			else
			{
				ScrollBoxTextList.ListSorter.SetTexts(data.ParsingList, ScrollBoxLabelPrefab.transform.localPosition, ScrollBoxLabelPrefab);
			}
			ScrollBoxTextList.Reset();
			relocateBtnParentTrans		= ScrollBoxBtnTrans;
			PopupType	= POPUP_TYPE.ScrollBox;
		}
		else if(!string.IsNullOrEmpty(title))
		{
			// title box
			TitleBoxBase.SetActive(true);
			TitleBoxTitle.text	= title;
			TitleBoxText.text	= null != text ? text : string.Empty;
			relocateBtnParentTrans	= TitleBoxBtnTrans;
			PopupType	= POPUP_TYPE.MessageBox;
		}
		else
		{
			// default box
			DefaultBoxBase.SetActive(true);
			DefaultBoxText.text	= null != text ? text : string.Empty;
			relocateBtnParentTrans	= DefaultBoxBtnTrans;
			PopupType	= POPUP_TYPE.MessageBox;
		}

		IsNegative	= false;
		Transform relocateTrans	= null;	
		// A non-empty cancel text alone is enough for two buttons. A null OK text then falls back
		// to the label "OK".
		if(!string.IsNullOrEmpty(btnCancelText))
		{
			// Two buttons
			TwoButtonBase.SetActive(true);
			relocateTrans			= TwoButtonBase.transform;
			string okTitle			= null != btnOkText ? btnOkText : "OK";
			TwoButtonGrayText.text	= useNegative ? okTitle : btnCancelText;
			TwoButtonGreenText.text	= useNegative ? btnCancelText : okTitle;
			IsNegative				= useNegative;
		}
		else if(!string.IsNullOrEmpty(btnOkText))
		{
			// One button
			OneButtonBase.SetActive(true);
			relocateTrans		= OneButtonBase.transform;
			// Any type except Green, including None, shows the gray button.
			OneButtonGray.SetActive(BUTTON_TYPE.Green != oneBtnType);
			OneButtonGreen.SetActive(BUTTON_TYPE.Green == oneBtnType);
			OneButtonText.text	= btnOkText;
		}
		else
		{
			// no button
			BtnAnythingTouch.SetActive(true);
		}
		// Moves the chosen button group to the layout's own anchor position. The no-button case
		// has nothing to move.
		if(null != relocateBtnParentTrans && null != relocateTrans)
		{
			relocateTrans.localPosition	= relocateBtnParentTrans.localPosition;
		}


		// reset animation
		if(useAnim)
		{
			// A popup that is already open and not in repaint mode keeps its current animation
			// instead of restarting.
			if(IsRepaintMode || !IsOpened)
			{
				AnimState.normalizedTime	= 0.0f;
				Anim.Sample();
				Anim.wrapMode	= WrapMode.Once;
				Anim.Play();
			}
		}
		else
		{
			// Jumps to the last frame and stops, so the popup appears in its final pose without
			// playing the animation.
			AnimState.normalizedTime	= 1.0f;
			Anim.Sample();
			Anim.Play();
			Anim.Stop();
		}

		// Replaces any earlier callback that has not run yet, so that callback is never called.
		OnResult	= resultCallback;

		SetVisible(true);
		SetDisable(false);
		FireOpen(true);
		if(useOpenSound) { CommonSfxs.Play(CommonSfxs.ID.Popup); }

		IsUsingBtnOkSound		= useBtnOkSound;
		IsUsingBtnCancelSound	= useBtnCancelSound;
	}

	/// <summary>
	/// Activating or deactivating the whole object is what IsOpened reports. The same flag is
	/// passed to SceneUnity.LockInputForceDisable.
	/// </summary>
	protected void FireOpen(bool open)
	{
		gameObject.SetActive(open);
		SceneUnity.LockInputForceDisable(open);
	}

	protected void SetVisible(bool visible)
	{
		Visible.SetActive(visible);
	}

	protected void SetDisable(bool on)
	{
		Disable.SetActive(on);
	}

	protected void OnClose()
	{
		FireOpen(false);
		OnSend();
	}

	/// <summary>
	/// The callback is cleared and TempData reset before the call, so a callback that opens a new
	/// popup keeps its new callback and tag. The sender's id and tag are cleared after the call
	/// returns, while its ok value is left as it was.
	/// </summary>
	protected void OnSend()
	{
		if(null != OnResult)
		{
			OnResultCallback temp		= OnResult;
			TempDataSender.ok			= TempData.ok;
			TempDataSender.id			= TempData.id;
			TempDataSender.tag			= TempData.tag;
			OnResult					= null;
			TempData.id					= 0;
			TempData.tag				= null;
			temp(TempDataSender);
			TempDataSender.id			= 0;
			TempDataSender.tag			= null;
		}
		else
		{
			TempData.id					= 0;
			TempData.tag				= null;
		}
	}

	/// <summary>
	/// Input is accepted once the open animation has stopped or is more than 0.3 seconds in.
	/// </summary>
	static public bool IsEventEnabled
	{
		get
		{
			return IsOpened && (!Inst.Anim.isPlaying || 0.3f < Inst.AnimState.time);
		}
	}

	static public bool OnEvent(int what)
	{
		if(!IsOpened)
		{
			return false;
		}

		switch(what)
		{
		// Back is always reported as handled while the popup is open, even during the open
		// animation when it does nothing. This keeps the scene behind from acting on it.
		case Scene.EVENT_BACK:
			{
				if(IsEventEnabled)
				{
					CommonSfxs.Play(CommonSfxs.ID.Esc);
					CANCEL();
					return true;
				}
				else
				{
					return true;
				}
			}
		}
		return false;
	}


	static public bool OnMessage(int what, object data)
	{
		if(!IsOpened)	return false;

		switch(what)
		{
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_RELEASE:
			{
				CommonPopup popup			= Inst;
				GameObject argGameObject	= (GameObject)data;
				// The green buttons and the tap-anywhere area form the positive group. The tap
				// area counts only when no button layout is shown.
				if(argGameObject == popup.OneButtonGreen || argGameObject == popup.TwoButtonGreen || (argGameObject == popup.BtnAnythingTouch && IsNoButton))
				{
					if(argGameObject == popup.TwoButtonGreen)
					{
						// 2버튼일 때
						if(IsNegative)
						{
							if(IsUsingBtnCancelSound)
							{
								CommonSfxs.Play(CommonSfxs.ID.Esc);
							}
							CANCEL();
						}
						else
						{
							if(IsUsingBtnOkSound)
							{
								CommonSfxs.Play(CommonSfxs.ID.Ok1);
							}
							OK();
						}
					}
					else	// 1 버튼
					{
						if(IsUsingBtnOkSound) { CommonSfxs.Play(CommonSfxs.ID.Ok1); }
						OK();
					}
					return true;
				}
				// The gray buttons and the close button form the negative group. A one-button
				// popup plays the Esc sound if either sound flag is set.
				if(argGameObject == popup.OneButtonGray || argGameObject == popup.BtnClose || argGameObject == popup.TwoButtonGray)
				{
					if(argGameObject == popup.TwoButtonGray)
					{
						// 2버튼일 때
						if(IsNegative)
						{
							if(IsUsingBtnOkSound) { CommonSfxs.Play(CommonSfxs.ID.Ok1); }
							OK();
						}
						else
						{
							if(IsUsingBtnCancelSound) { CommonSfxs.Play(CommonSfxs.ID.Esc); }
							CANCEL();
						}
					}
					else	// 1 버튼
					{
						if(IsUsingBtnOkSound || IsUsingBtnCancelSound) { CommonSfxs.Play(CommonSfxs.ID.Esc); }
						CANCEL();
					}
					return true;
				}
				// Presses on other objects fall through and return false, so the caller can handle
				// them.
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Refreshes the download detail every frame while the popup is open. Other layouts are skipped
	/// inside UpdateDownloadText.
	/// </summary>
	public void Update()
	{
		if(!IsOpened)	return;

		UpdateDownloadText();
	}

	public void UpdateDownloadText()
	{
		// Does nothing unless the current tag is a DownloadInterface, which only the download
		// layout stores.
		if(null == TempData.tag || !(TempData.tag is DownloadInterface))	return;

		DownloadInterface itf	= (DownloadInterface)TempData.tag;
		if(itf.IsRepaint)
		{
			DownloadDetail.text	= itf.MakeDetailText;
		}
	}
}
