/*
 * Holds the UI references that TitleScene uses; on awake it wraps TouchToStart_ in a
 * CachedGameObjectForNGUI, exposed as TouchToStart.
 */
using UnityEngine;


public class TitleSceneConfig : SceneUnityConfig
{
	public UIPanel MainPanel;
	
	public UITexture BackgroundVideoRenderer;
	
	public GameObject btnNextSceneRect;
	
	public GameObject TouchToStart_;
	public CachedGameObjectForNGUI TouchToStart;
	
	
	public GameObject AnimObj;
	
	public Animation Anim;
	public AnimationClip AnimClip;
	
	
	protected override void OnAwake()
	{
		TouchToStart = new CachedGameObjectForNGUI(TouchToStart_);
	}

}
