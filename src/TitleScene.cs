/*
 * Runs the title screen through the scene lifecycle. OnOpen creates LoadedData and lays out the
 * config's panel. OnStart plays the title music and, from a delay event, shows the touch-to-start
 * prompt plus a platform background: a looping video on Windows PC, or a replayed animation on
 * phones. OnStop releases the video and music, and OnClose drops LD. Any press, release or click
 * on the start rectangle calls OnClickTouchToStart, which fades out and opens the main menu.
 */
using UnityEngine;


public sealed class TitleScene : SceneUnity
{
	public sealed class LoadedData
	{
		public TitleSceneConfig Config;

		public GPUVForCS.Video BackgroundVideo;
	}

	public LoadedData LD;


	// ctor
	public TitleScene() : base(GameDefine.ENUM_SCENE_TITLE)
	{
	}


	protected override bool OnOpen(object[] param)
	{
		// 画面半分征服対策
		NGUIScreen.Inst.CameraUI.allowMultiTouch = false;


		if(base.OnOpen(param) == false){
			return false;
		}


		LD = new LoadedData();
		
		var conf = LD.Config = this.GetSceneConfigComponent<TitleSceneConfig>();
		NGUIScreen.Inst.RepositionAndResize(conf.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

		return true;

	}


	protected override void OnStart(object[] param)
	{
		base.OnStart(param);



		var conf = LD.Config;

		// On phones the animation is stopped at once and is only played again when the delayed
		// event runs.
		if(GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Phone){
			conf.Anim.ForceStop(true);
		}

		BgmPlayer.Play("bgm/bgm_title.ogg", true);

		AddDelayEvent(null, 100, 4, (_)=>{
			conf.TouchToStart.AnimationPlayAndShow(true);

			if(GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.WinPC){
				var path = NFL.MakePath((int)NFLU.PATH_T.StreamingAssets, "bga/title.webm");
				// The renderer stays hidden until the decoder reports READY_TO_PLAY. The uvRect
				// then starts at HeightTexCoord with a negative height, which flips the image
				// vertically and limits it to the used part of the texture.
				conf.BackgroundVideoRenderer.gameObject.SetActive(false);
				LD.BackgroundVideo = GPUVForCS.Create(path, true, true, 0, (v, s)=> {
					if(s == (int)GPUVForCS.State.READY_TO_PLAY){
						conf.BackgroundVideoRenderer.gameObject.SetActive(true);
						conf.BackgroundVideoRenderer.mainTexture = v.Texture;
						conf.BackgroundVideoRenderer.uvRect = new Rect(0, v.HeightTexCoord, v.WidthTexCoord, -v.HeightTexCoord);
					}
				});
			}else if(GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Phone){
				conf.Anim.ForcePlay(false);
			}
		});
	}
	
	protected override void OnStop()
	{
		base.OnStop();

		var conf = LD.Config;

		if(GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.WinPC){
			// The null check covers a stop that comes before the delayed event has created the
			// video.
			if(LD.BackgroundVideo != null){
				conf.BackgroundVideoRenderer.gameObject.SetActive(false);
				conf.BackgroundVideoRenderer.mainTexture = null;
				LD.BackgroundVideo.Dispose();
				LD.BackgroundVideo = null;
			}
		}

		BgmPlayer.Stop("bgm/bgm_title.ogg");
	}
	
	protected override void OnClose()
	{
		LD = null;
		
		base.OnClose();
	}



	public override bool OnMessage(int what, object data)
	{
		if(base.OnMessage(what, data)){
			return true;
		}
		
		switch(what){
		// Press, release and click all reach the same handler, whose guard ignores input until the
		// prompt is visible.
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_CLICK:
			var go = (GameObject)data;
			if(go == LD.Config.btnNextSceneRect){
				OnClickTouchToStart();
				return true;
			}
			break;
		}
		
		return false;
	}


#region callback

	public void OnClickTouchToStart()
	{
		// Touches before the prompt appears are ignored. Turning the collider off below prevents a
		// second start while the fade runs.
		if(!LD.Config.TouchToStart.gameObject.activeSelf){ return; }
		
		LD.Config.btnNextSceneRect.collider.enabled = false;
		
		BgmPlayer.Stop("bgm/bgm_title.ogg");
		CommonSfxs.PlayOneShot("title_start");

		LD.Config.TouchToStart.AnimationPlayAndShow(false);
		
		SceneUnity.OpenFadeOut(0.7f, 0f, 1.2f, _=>
		{
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_MAIN_MENU, true);
		}, null);
	}

#endregion
	
}
