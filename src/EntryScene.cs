/*
 * Opening splash scene. It blocks touch input, allows landscape orientation only and shows a
 * texture at full alpha. A delay event then makes OnUpdate the per-frame state, and OnUpdate fades
 * the texture out over DelayTime seconds. Once alpha reaches zero it clears the state and
 * schedules opening the login scene. LD holds the config component fetched in OnOpen, which
 * OnStart, OnStop and OnUpdate read, so OnOpen must run first.
 */
using UnityEngine;

public class EntryScene : SceneUnity
{
	public sealed class LoadedData
	{
		public EntrySceneConfig		Config;
	}
	public EntryScene.LoadedData LD = null;
	/// <summary>Frame counts the delayed steps wait at least (AddDelayEvent's delayFrameCount).</summary>
	private enum SEQ { OPEN = 1, }
	/// <summary>
	/// Seconds the fade takes from alpha 1 to 0; OnUpdate subtracts deltaTime divided by this value
	/// each frame.
	/// </summary>
	private float DelayTime = 1.4f;

#region ◆メソッド
	public EntryScene() : base(GameDefine.ENUM_SCENE_ENTRY)														{}
	protected override bool OnOpen(object[] param)
	{
		if(!base.OnOpen(param))		{ return(false); }
		
		NGUIScreen.Inst.CameraUI.allowMultiTouch = false;		//マルチタッチ禁止
		NGUIScreen.Inst.Camera.eventMask = 0;					//タッチも禁止
		
		this.LD = new EntryScene.LoadedData();
		EntrySceneConfig cfg = this.LD.Config = this.GetSceneConfigComponent<EntrySceneConfig>();
		
		NGUIScreen.Inst.RepositionAndResize(cfg.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;

		cfg.BITexture.alpha = 1.0f;	//これを表示で始める
		this.AddDelayEvent( null, 2000, (int)SEQ.OPEN, delegate( object x ) 
							{	
								this.SetState( this.OnUpdate ); });
		return(true);
	}
	protected override void OnStart(object[] param)
	{
		base.OnStart(param);
		
		EntrySceneConfig cfg = this.LD.Config;
		
		SceneUnity.CloseFadeOut(false);	//初回は暗転からのオープン
	}
	protected override void OnStop()
	{
		base.OnStop();
		EntrySceneConfig cfg = this.LD.Config;
	}
	protected override void OnClose()
	{
		base.OnClose();
	}
#endregion
#region ◆成長用
	public void OnUpdate()
	{
		EntrySceneConfig cfg = this.LD.Config;
		
		float a = cfg.BITexture.alpha;
		// Example: at 60 frames per second deltaTime is about 0.0167, so each frame removes about
		// 0.012 and the fade ends after roughly 84 frames; Clamp01 stops at exactly 0, which the
		// check below relies on.
		cfg.BITexture.alpha = Mathf.Clamp01(a - (Time.deltaTime / this.DelayTime));
		
		if(cfg.BITexture.alpha <= 0)	//消えたらopen
		{
			// Clearing the state stops OnUpdate from running again, so the login scene is
			// scheduled only once.
			this.SetState( (SceneUnity.State)null );
			this.AddDelayEvent( null, 300, (int)SEQ.OPEN, delegate( object x ) 
								{	
									SceneManager.OpenScene(GameDefine.ENUM_SCENE_LOGIN, false);
								});
		}
	}
#endregion
}
