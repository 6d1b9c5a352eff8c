/*
 * Shows a popup with two checkboxes and two scrolling text lists, built from a prefab under the
 * NGUI camera. Open creates the single instance and starts a coroutine that loads both texts from
 * cache before showing it and calling the state callback with true. Each checkbox handler writes a
 * static acceptance flag; once both are set, Close destroys the popup and calls the callback with
 * false. When the animation is used, the checkboxes and lists stay hidden until Update reveals
 * them partway through the clip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class AccessTermsPopup : MonoBehaviour
{
	public GameObject ChkAccessTermsBase = null, ChkPrivacyPolicyBase = null;
	public UICheckbox ChkAccessTerms = null, ChkPrivacyPolicy = null;
	public UIDraggableWidgetList AccessTermsTextList = null, PrivacyPolicyTextList = null;
	public UILabel LabelPrefab = null;
	public Animation Anim = null;
	public AnimationState AnimState = null;

	public static AccessTermsPopup Inst = null;
	private static OnStateCallback Callback = null;

	public static bool IsAcceptAccessTerms = false, IsAcceptPrivacyPolicy = false;
	public static bool UseAnim { get; private set; }

	public delegate void OnStateCallback(bool visible);

	public static bool IsOpened
	{
		get { return null != Inst && Inst.gameObject.activeSelf; }
	}
	public static bool IsAnimating
	{
		get { return null != Inst && Inst.Anim.isPlaying; }
	}

	public static void Open(bool useAnim, OnStateCallback callback)
	{
		// A popup that is already visible, or still loading its texts, is not created twice.
		if (null != Inst) { return; }

		// 약관 팝업 로드 생성
		GameObject go = (GameObject)ResourcesLoader.Load("Prefabs/CommonWindow/AccessTermsPopup");
		Inst = ((GameObject)Instantiate(go, Vector3.zero, Quaternion.identity)).GetComponent<AccessTermsPopup>();
		Inst.transform.name = "AccessTermsPopup";
		Inst.transform.parent = NGUIScreen.Inst.CameraTrans;
		Inst.transform.localPosition = go.transform.localPosition;
		Inst.transform.localScale = Vector3.one;
		NGUIScreen.Inst.RepositionAndResize(Inst.transform,
			NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOptionUsingZ);

		UseAnim = useAnim;
		// Update reads the default clip's normalizedTime from this state to decide when to reveal
		// the controls.
		Inst.AnimState = Inst.Anim[Inst.Anim.clip.name];
		Callback = callback;
		CoroutineTaskManager.AddTask(Inst.OnLoadTextList());

		Inst.ChkAccessTerms.onStateChange = delegate(UICheckbox.FLAG flag)
		{
			// Only changes that do not carry FROM_INSPECTOR play the click sound; the acceptance
			// flag updates either way.
			if ((UICheckbox.FLAG.FROM_INSPECTOR & flag) != UICheckbox.FLAG.FROM_INSPECTOR)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
			}
			IsAcceptAccessTerms = !(0 == (UICheckbox.FLAG.CURRENT_IS_ON & flag));
			OnCheckAcceptAll();
		};
		Inst.ChkPrivacyPolicy.onStateChange = delegate(UICheckbox.FLAG flag)
		{
			if ((UICheckbox.FLAG.FROM_INSPECTOR & flag) != UICheckbox.FLAG.FROM_INSPECTOR)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
			}
			IsAcceptPrivacyPolicy = !(0 == (UICheckbox.FLAG.CURRENT_IS_ON & flag));
			OnCheckAcceptAll();
		};
	}

	IEnumerator OnLoadTextList()
	{
		// The two loads run one after the other, and the popup is activated only after both
		// callbacks have filled their lists.
		yield return NFLU.LoadYield((int)NFLU.PATH_T.Cache, 0, "policy/access_terms_kr.txt", delegate(NFL.Result r)
		{
			string text = r[0].Utf8WithoutBom;
			AccessTermsTextList.ListSorter.SetText(text, "\n@BLOCK@\n", new Vector3(-160, 120, 0), LabelPrefab);
			AccessTermsTextList.Reset();
		});
		yield return NFLU.LoadYield((int)NFLU.PATH_T.Cache, 0, "policy/privacy_policy_kr.txt", delegate(NFL.Result r)
		{
			string text = r[0].Utf8WithoutBom;
			PrivacyPolicyTextList.ListSorter.SetText(text, "\n@BLOCK@\n", new Vector3(-160, 120, 0), LabelPrefab);
			PrivacyPolicyTextList.Reset();
		});

		gameObject.SetActive(true);
		if (UseAnim)
		{
			// The controls are hidden before the clip starts, and Sample applies its current pose
			// before Play begins.
			SetVisible(false);
			animation.Sample();
			animation.Play();
		}
		CommonSfxs.Play(CommonSfxs.ID.Popup);
		if (null != Callback) { Callback(true); }
	}

	public static void Close()
	{
		if (Inst)
		{
			// Deactivating first hides the popup at once, because Destroy only takes effect later
			// in the frame.
			Inst.gameObject.SetActive(false);
			try
			{
				Destroy(Inst.gameObject);
			}
			catch (Exception e)
			{
				Debug.LogWarning(e);
			}
			// Inst is cleared before the callback runs, so the callback sees IsOpened as false and
			// a new Open can proceed.
			Inst = null;

			if (null != Callback) { Callback(false); }
			Callback = null;
		}
	}

	private static void OnCheckAcceptAll()
	{
		// Ticking either box while the other is already ticked closes the popup.
		if (IsAcceptAccessTerms && IsAcceptPrivacyPolicy)
		{
			Close();
		}
	}

	private void Update()
	{
		// The inactive checkbox base shows that the controls are not yet revealed, so this runs
		// only until the reveal. For example, at normalizedTime 0.35, or once the clip has
		// stopped, SetVisible(true) runs.
		if (UseAnim && !ChkAccessTermsBase.activeSelf)
		{
			if (0.3f < AnimState.normalizedTime || !Anim.isPlaying)
			{
				SetVisible(true);
			}
		}
	}

	private void SetVisible(bool on)
	{
		ChkAccessTermsBase.SetActive(on);
		ChkPrivacyPolicyBase.SetActive(on);
		AccessTermsTextList.ListSorter.gameObject.SetActive(on);
		PrivacyPolicyTextList.ListSorter.gameObject.SetActive(on);
	}
}
