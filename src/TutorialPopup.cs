/*
 * Tutorial image popup kept as a single static instance under the UI camera. GetSingleton returns
 * the cached instance, finds an existing child named TutorialPopup, or instantiates the prefab,
 * whose Awake stores itself in Inst and reparents itself to the camera. Open loads the image for
 * an IMAGE_ID and plays the intro clip, and Update turns on the touch-anywhere collider once that
 * clip passes 90%. A tap routed through OnMessage calls StartClose, which plays the out clip. When
 * it stops, Update calls Close, which clears the image and hides the object.
 */
using UnityEngine;

//-----------------------------------------------------------------
public class TutorialPopup : MonoBehaviour, ISceneMessage
{
	//-----------------------------------------------------------------
	public enum IMAGE_ID
	{
		/// <summary>
		/// None marks no image; the values from MainMenu to TotalRanking index IMG_PATH in order,
		/// so the two lists must stay aligned.
		/// </summary>
		None = -1,
		MainMenu,
		QuickPlay,
		QuickPlayPatternSelect,
		QuickPlayIngameBuffSelect,
		QuickPlayEffectSelect4Mobile,
		MyPage,
		Quest,
		Shop1,
		Shop2,
		Shop3,
		Shop4,
		TotalRanking,
		MaxNum,
	};
	public static readonly string[] IMG_PATH = new string[]
	{
		"Tutorial/tutorial_mainmenu",
		"Tutorial/tutorial_quickplay",
		"Tutorial/tutorial_quickplay_pattern",
		"Tutorial/tutorial_quickplay_ingamebuff",
		"Tutorial/tutorial_quickplay_effect",
		"Tutorial/tutorial_mypage",
		"Tutorial/tutorial_quest",
		"Tutorial/tutorial_shop_1",
		"Tutorial/tutorial_shop_2",
		"Tutorial/tutorial_shop_3",
		"Tutorial/tutorial_shop_4",
		"Tutorial/tutorial_totalranking",
	};

	//-----------------------------------------------------------------
	public UITexture	Image;
	public GameObject	BtnAnythingTouch;
	
	public Collider		BtnAnythingTouchCollider{ get; protected set; }
	public bool			IsClosing		{ get; protected set; }
	public IMAGE_ID		CurrentImageId	{ get; protected set; }

	//-----------------------------------------------------------------
	protected static TutorialPopup Inst = null;
	protected AnimationState AnimState = null;

	//-----------------------------------------------------------------
	public static TutorialPopup GetSingleton()
	{
		if(Inst)
		{
			return(Inst);
		}

		Transform trans = NGUIScreen.Inst.CameraTrans.Find("TutorialPopup");
		if(trans)
		{
			Inst = trans.GetComponent<TutorialPopup>();
		}
		else
		{
			// Inst is not set here; this relies on the new instance's Awake assigning it.
			Instantiate(ResourcesLoader.Load(("Prefabs/CommonWindow/TutorialPopup")));
		}
		return(Inst);
	}

	void Awake()
	{
		// Editor向けの初期化
		if(!Application.isPlaying) return;
		
		Inst = this;
		BtnAnythingTouchCollider = BtnAnythingTouch.GetComponent<Collider>();

		this.name = "TutorialPopup";
		// Local position and scale are saved and restored around the reparent, because setting
		// parent keeps world values and would change the local ones.
		Vector3 weak = this.transform.localPosition;
		Vector3 large = this.transform.localScale;
		this.transform.parent = NGUIScreen.Inst.CameraTrans;
		this.transform.localPosition = weak;
		this.transform.localScale = large;
		NGUIScreen.Inst.RepositionAndResize(this.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOptionUsingZ);
	}
	public static bool DeleteSingleton()
	{
		if(Inst)
		{
			Inst.Close();
			try
			{
				Destroy(Inst.gameObject);
			}
			catch(System.Exception e)
			{
				Debug.LogWarning(e);
			}
			Inst = null;
			return(true);
		}

		// With no cached instance, a popup left under the camera is still found by name and
		// destroyed; false means none was found.
		Transform trans = NGUIScreen.Inst.CameraTrans.Find("TutorialPopup");
		if(trans)
		{
			Inst = trans.GetComponent<TutorialPopup>();
			try
			{
				Destroy(Inst.gameObject);
			}
			catch(System.Exception e)
			{
				Debug.LogWarning(e);
			}
			Inst = null;
			return(true);
		}
		return(false);
	}
	public static bool	IsOpened
	{
		get{ return(null!=Inst && Inst.gameObject.activeSelf); }
	}
	
	public Texture LoadImage(IMAGE_ID id)
	{
		return((Texture)ResourcesLoader.Load(IMG_PATH[(int)id]));
	}
	public void Open(IMAGE_ID id)
	{
		Image.mainTexture = LoadImage(id);
		CurrentImageId = id;
		
		gameObject.animation.clip =  gameObject.animation.GetClip("TutorialPopup");
		gameObject.animation.Sample();
		gameObject.animation.Play();
		AnimState = gameObject.animation[gameObject.animation.clip.name];
		// The collider stays off until Update enables it, so taps during the intro are ignored.
		BtnAnythingTouchCollider.enabled = false;
		
		IsClosing = false;
		this.gameObject.SetActive(true);
	}
	public void Close()
	{
		if(!IsOpened)	{ return; }

		Image.mainTexture = null;
		CurrentImageId = IMAGE_ID.None;

		this.gameObject.SetActive(false);
	}
	
	public bool OnMessage(int what, object data)
	{
		if(!IsOpened)	{ return(false); }
		
		switch(what)
		{
			case SceneButton.MSG_SCENEBTN_PRESS:
			case SceneButton.MSG_SCENEBTN_RELEASE:
			case SceneButton.MSG_SCENEBTN_CLICK:
			{
				GameObject obj = (GameObject)data;
				if(obj == BtnAnythingTouch)
				{
					StartClose();
					return(true);
				}
			}
			break;
		}
		return(false);
	}
	
	public void StartClose()
	{
		IsClosing = true;
		BtnAnythingTouchCollider.enabled = false;
		
		float time = 0f;
		if(gameObject.animation.isPlaying && null != AnimState)
		{
			// Example: closing at 40% of the intro starts the out clip at 60%; if nothing is
			// playing, the out clip starts from 0.
			time = 1f - AnimState.normalizedTime;
			gameObject.animation.Stop();
		}
		
		gameObject.animation.clip =  gameObject.animation.GetClip("TutorialPopupOut");
		gameObject.animation.Sample();
		gameObject.animation.Play();
		AnimState = gameObject.animation[gameObject.animation.clip.name];
		AnimState.normalizedTime = time;
	}
	
	void Update()
	{
		if(IsClosing)
		{
			if(false == gameObject.animation.isPlaying)
			{
				Close();
			}
		}
		else
		{
			if(!BtnAnythingTouchCollider.enabled &&
				0.9f < AnimState.normalizedTime)
			{
				BtnAnythingTouchCollider.enabled = true;
			}
		}
	}
}
