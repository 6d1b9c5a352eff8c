/*
 * Full-screen level-up notice. Load instantiates the prefab under the UI camera, Start hides it
 * and marks it ready, and Open shows it with the intro clip, the player's current level and a
 * sound while input is locked. The touch-anywhere collider stays disabled until the intro clip
 * stops, so early taps are ignored. A tap routed through OnMessage starts Close, which plays the
 * out clip. Update then waits for that clip to end and calls CloseImmediate, which fires the
 * callback, destroys the object and unlocks input.
 */
using UnityEngine;

//-----------------------------------------------------------------
public class LevelupPopup : MonoBehaviour, ISceneMessage
{
	//-----------------------------------------------------------------
	public delegate void OnCloseCallback();

	//-----------------------------------------------------------------
	public AnimationClip	AnimIn;
	public AnimationClip	AnimOut;
	public Animation		Anim;
	protected AnimationState AnimState = null;
	public GameObject		BtnAnythingTouch = null;
	public UILabel			TextDetail;
	public UINumber			NumLevel;
	
	public Collider			BtnAnythingTouchCollider{ get; protected set; }
	public bool				IsReady		{ get; protected set; }
	/// <summary>
	/// IsReady is set only in Start, so a popup that has not yet run Start counts as not opened.
	/// </summary>
	public bool				IsOpened	{ get{ return(IsReady && gameObject.activeSelf); } }
	public bool				IsOpenCompleted	{ get{ return(IsOpened && !Anim.isPlaying); } }
	public bool				IsActive	{ get{ return(IsOpened && !IsClosing); } }
	public bool				IsClosing	{ get; protected set; }
	public static bool		IsLoaded	{ get; protected set; }
	
	protected LevelupPopup.OnCloseCallback OnClose;

	//-----------------------------------------------------------------
	public static LevelupPopup Load()
	{
		GameObject obj = (GameObject)Instantiate(ResourcesLoader.Load(("Prefabs/CommonWindow/LevelupPopup")));
		LevelupPopup popup = obj.GetComponent<LevelupPopup>();
		// IsLoaded marks that a popup exists; CloseImmediate clears it.
		LevelupPopup.IsLoaded = true;

		popup.name = "LevelupPopup";
		// The local position is saved before reparenting and restored after, because setting
		// parent keeps the world position and would change the local one.
		Vector3 pos = popup.transform.localPosition;
		popup.transform.parent = NGUIScreen.Inst.CameraTrans;
		popup.transform.localPosition = pos;
		popup.transform.localScale = new Vector3(1,1,1);
		NGUIScreen.Inst.RepositionAndResize(popup.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

		return(popup);
	}

	//-----------------------------------------------------------------
	void Awake()
	{
		// Editor向けの初期化
		if(!Application.isPlaying) return;
		
		this.BtnAnythingTouchCollider = this.BtnAnythingTouch.collider;
		this.Anim.clip = this.AnimIn;
		this.AnimState = this.Anim[this.AnimIn.name];
		this.TextDetail.text = StringTable.Inst[StringTable.ID.RESULT_POPUP_005_LEVELUP];
	}

	//-----------------------------------------------------------------
	void Start()
	{
		this.gameObject.SetActive(false);
		// Start deactivates the object, so Open must be called only once IsReady is true, or the
		// popup would be hidden again.
		this.IsReady = true;
	}
	
	//-----------------------------------------------------------------
	public void Open(LevelupPopup.OnCloseCallback callback)
	{
		this.OnClose = callback;
		
		this.gameObject.SetActive(true);
		this.BtnAnythingTouchCollider.enabled = false;
		this.Anim.Play();
		this.NumLevel.Value = (uint)TDM.My.DJ.Level;
		// Paired with the false calls in Close and CloseImmediate.
		SceneUnity.LockInputForceDisable(true);
		CommonSfxs.PlayOneShot("result_levelup");
	}

	//-----------------------------------------------------------------
	public void Close()
	{
		this.IsClosing = true;
		this.BtnAnythingTouchCollider.enabled = false;
		SceneUnity.LockInputForceDisable(false);

		float time = 0f;
		if(this.Anim.isPlaying && null != this.AnimState)
		{
			// Example: a close at 30% of the intro clip starts the out clip at 70%; if nothing is
			// playing, time stays 0 and the out clip runs from its start.
			time = 1f - this.AnimState.normalizedTime;
			this.Anim.Stop();
		}

		this.Anim.clip = this.AnimOut;
		this.AnimState = this.Anim[this.AnimOut.name];
		this.Anim.Play();
		this.AnimState.normalizedTime = time;
	}

	//-----------------------------------------------------------------
	public void CloseImmediate()
	{
		this.gameObject.SetActive(false);
		// The callback runs before the object is destroyed and before input is unlocked.
		if(this.OnClose != null)	{ this.OnClose(); }
		try
		{
			Destroy(this.gameObject);
		}
		catch(System.Exception e)
		{
			Debug.LogWarning(e);
		}
		SceneUnity.LockInputForceDisable(false);
		IsLoaded = false;
	}

	//-----------------------------------------------------------------
	public bool OnMessage(int what, object data)
	{
		if(!this.IsOpened)	{ return(false); }

		switch(what)
		{
			case SceneButton.MSG_SCENEBTN_PRESS:
			case SceneButton.MSG_SCENEBTN_RELEASE:
			case SceneButton.MSG_SCENEBTN_CLICK:
			{
				GameObject obj = (GameObject)data;
				if(obj == this.BtnAnythingTouch)
				{
					CommonSfxs.Play(CommonSfxs.ID.Ok1);
					this.Close();
					return(true);
				}
			}
			break;
		}
		return(false);
	}
	
	//-----------------------------------------------------------------
	void Update()
	{
		if(!this.IsOpened)	{ return; }
		
		if(this.IsClosing)
		{
			if(false == this.Anim.isPlaying)
			{
				this.CloseImmediate();
			}
		}
		else
		{
			if(!this.BtnAnythingTouchCollider.enabled &&
				false == this.Anim.isPlaying)
			{
				this.BtnAnythingTouchCollider.enabled = true;
			}
		}
	}
}
