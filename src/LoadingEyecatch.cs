/*
 * Full-screen loading cover created from a prefab. Open instantiates it under a parent, fits its
 * two screen layers to the display, sets the box image and returns it hidden. Show reveals it with
 * a random tip, Hide stops its animation, and Close hides and destroys it. Find locates an
 * existing cover by the fixed name that Open assigns. Update restarts the looping animation
 * whenever it has stopped while enabled.
 */
using System;
using UnityEngine;

public class LoadingEyecatch : MonoBehaviour
{
	//============================= Instance =============================
	public CachedGameObjectForNGUI Cache;
	protected UIPanel Panel;

	public UITexture Black;
	public UITexture BoxImg;

	public GameObject BlackObj;
	public GameObject BoxImgObj;

	public Transform BlackTrs;
	public Transform BoxImgTrs;

	public GameObject LoadingTipBase;
	public UILabel TextLoadingTip;

	public Animation LoadingLoopingAnim;
	protected UISpriteColorGroup LoadingColor;

	public GameObject FullScreen;
	public GameObject AspectRatioScreen;
	//---------------------------


	private void Awake()
	{
		// Open reads Cache right after Instantiate, so it relies on this Awake having already run.
		Cache = new CachedGameObjectForNGUI(gameObject);
		Panel = Cache.gameObject.GetComponent<UIPanel>();
		LoadingColor = LoadingTipBase.GetComponent<UISpriteColorGroup>();
	}
	//============================= Static =============================

	public static LoadingEyecatch Open(Transform baseObject, Texture mainTexture = null)
	{
		// Load model
		UnityEngine.Object loading = ResourcesLoader.Load("Prefabs/GUI/LoadingEyecatch");
		
		GameObject gameObj = UnityEngine.Object.Instantiate(loading) as GameObject;
		LoadingEyecatch loadingEyecatch = gameObj.GetComponent<LoadingEyecatch>();
		
		// Find looks up exactly this name under the parent.
		loadingEyecatch.name = "LoadingEyecatch";
		
		
		// Initialize
		loadingEyecatch.Cache.transform.parent = baseObject;
		loadingEyecatch.Cache.transform.localPosition = -NGUIScreen.Inst.CameraTrans.localPosition;
		loadingEyecatch.Cache.transform.localScale = Vector3.one;
		NGUIScreen.Inst.RepositionAndResize(loadingEyecatch.FullScreen.transform, NGUIScreen.Inst.RootPosition, true, NGUIScreen.OPTION.Default);
		
		// On phones a custom scale is built, with x from ScaleVector entry 18 and y from entry 0,
		// and used for both reposition and resize. Other platforms use the game's standard screen
		// option instead.
		if (GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Phone)
		{
			Vector3 v;
			v.x = NGUIScreen.Inst.ScaleVector[18].x;
			v.y = NGUIScreen.Inst.ScaleVector[0].y;
			v.z = 1f;
			NGUIScreen.Inst.FireReposition(loadingEyecatch.AspectRatioScreen.transform, NGUIScreen.Inst.RootPosition, v);
			NGUIScreen.Inst.FireResize(loadingEyecatch.AspectRatioScreen.transform, true, v);
		}
		else
		{
			NGUIScreen.Inst.RepositionAndResize(loadingEyecatch.AspectRatioScreen.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		}

		loadingEyecatch.BoxImg.mainTexture = mainTexture;
		// Both textures start disabled and the object inactive; Show turns them all on.
		loadingEyecatch.Black.enabled = false;
		loadingEyecatch.BoxImg.enabled = false;
		
		loadingEyecatch.gameObject.SetActive(false);
		
		return loadingEyecatch;
	}

	//============================= Public =============================
	
	public void Close()
	{
		Hide();

		// A failure to destroy the object is logged instead of being thrown.
		try
		{
			UnityEngine.Object.Destroy(Cache.gameObject);
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogWarning(ex);
		}
	}
	//------------------------------------

	public void Show()
	{
		// The tip group starts at alpha 0.
		LoadingColor.ForceUpdate(new Color(1f, 1f, 1f, 0f));
		
		BoxImg.enabled = true;
		Black.enabled = true;
		
		Cache.AnimationPlayAndShow(true);
		// The loop animation is stopped here, and Update starts it again on a later frame.
		LoadingLoopingAnim.ForceStop(true);
		
		// The integer overload of Range excludes its upper bound, so the tip is one of string
		// table entries 36 to 65.
		int randomTipsNum = UnityEngine.Random.Range(36, 66);
		TextLoadingTip.text = StringTable.Inst[randomTipsNum];
		Panel.Refresh();
	}
	//----
	
	public void Hide()
	{
		LoadingLoopingAnim.Stop();
		Cache.AnimationPlayAndShow(false);
	}
	//------------------------------------

	void Update()
	{
		bool isPlaying = LoadingLoopingAnim.isPlaying;
		
		// Auto play
		if (!isPlaying && LoadingLoopingAnim.enabled)
			LoadingLoopingAnim.ForcePlay(false);
	}
	
	public static LoadingEyecatch Find(Transform baseObject)
	{
		Transform t = baseObject.Find("LoadingEyecatch");
		
		// Transform.Find with a plain name searches only direct children of baseObject.
		if (t)
		{
			return t.GetComponent<LoadingEyecatch>();
		}
		
		return null;
	}
}
