/*
 * Full-screen movie view for one disc. Open writes the title and credit line, opens the disc's
 * .a.ogg audio and creates a GPUVForCS background video; Close tears both down. UpdateMovie must
 * run every frame: it starts the audio once the video is ready and seeks the audio whenever it
 * drifts more than 0.1 s from the video clock. Button messages arrive through OnMessage, and the
 * video callback also returns to the album page when it reports state 104.
 */
using System;
using System.Text;
using UnityEngine;

public sealed class AlbumSceneMoviePage : MonoBehaviour
{
	public GameObject BtnZoomIn;
	public GameObject BtnZoomOut;
	public GameObject BtnClose;
	public GameObject BtnView;

	public LLAudio Audio = new LLAudio();
	/// <summary>
	/// Play id returned by Audio.Play, or -1 while no audio playback has started; UpdateMovie,
	/// Pause and Close test for -1.
	/// </summary>
	private int AudioPCMPlayId = -1;
	StringBuilder SB = new StringBuilder(256);

	private GPUVForCS.Video BackgroundVideo = null;
	public UITexture BackgroundVideoRenderer;
	public Transform BackgroundVideoAspectRatio;

	private Vector3 BgaZoomOutSize;

	public UILabel TextName;
	public UILabel TextDesc;
	public GameObject ObjTopBar;
	public GameObject ObjBottomBar;
	//---------------------------

	public bool IsOpen
	{
		get
		{
			return gameObject.activeSelf;
		}
	}

	public bool IsTopBarOpen
	{
		get
		{
			return ObjTopBar.activeSelf;
		}
	}

	public bool IsBottomBarOpen
	{
		get
		{
			return ObjBottomBar.activeSelf;
		}
	}

	public bool IsEnd
	{
		get
		{
			return (null != BackgroundVideo && BackgroundVideo.IsEnd);
		}
	}

	public int DiscId { get; private set; }
	//------------------------------------

	private void Awake()
	{
		BgaZoomOutSize.x = 1f;
		// Only y is scaled for the zoomed-out view, by the current aspect ratio over the manual
		// one; for example, 1.5 over 1.0 gives a y scale of 1.5.
		BgaZoomOutSize.y = NGUIScreen.Inst.AspectRatioCurrent / NGUIScreen.Inst.AspectRatioManual;
		BgaZoomOutSize.z = 1f;
		BackgroundVideoAspectRatio.localScale = BgaZoomOutSize;
	}
	//------------------------------------

	public void Open(int discId)
	{
		// A second Open while the page is visible is ignored, so Close must run before another
		// disc can be shown.
		if (IsOpen)
			return;

		DiscId = discId;
		DiscInfo discInfo = TDM.DiscStock[discId];

		TextName.text = discInfo.FullName;

		SB.Length = 0;

		string composedBy = discInfo.ComposedBy;
		string musicArtist = discInfo.MusicArtist;
		string visualizedBy = discInfo.VisualizedBy;

		bool hasComsedBy = !string.IsNullOrEmpty(composedBy);
		bool hasMusicArtist = !string.IsNullOrEmpty(musicArtist);
		bool hasVisualizedBy = !string.IsNullOrEmpty(visualizedBy);

		// When composer and artist are identical the name prints once as "Composed by"; when they
		// differ, only the artist is printed. For example, composer A, artist B and visualizer C
		// give "Music artist by B, Visualized by C".
		if (hasComsedBy && hasMusicArtist)
		{
			if (0 == musicArtist.CompareTo(composedBy))
				SB.Append("Composed by ").Append(composedBy);
			else
				SB.Append("Music artist by ").Append(musicArtist);
		}
		else if (hasComsedBy)
		{
			SB.Append("Composed by ").Append(composedBy);
		}
		else if (hasMusicArtist)
		{
			SB.Append("Music artist by ").Append(musicArtist);
		}

		if (hasVisualizedBy)
		{
			// The comma is added only when a credit was already written before it.
			if (hasComsedBy || hasMusicArtist)
				SB.Append(", ");

			SB.Append("Visualized by ").Append(visualizedBy);
		}

		TextDesc.text = SB.ToString();

		gameObject.SetActive(true);

		// Each Open starts zoomed out with both bars hidden.
		SetZoomIn(false);
		SetBarVisible(false);

		// Audio
		SB.Length = 0;
		discInfo.OpenPack();

		// Unlike AlbumSceneAudioPlayer, this uses PackHostFolder and passes the path through
		// NFL.MakeUrl before opening.
		string url = SB.Append(discInfo.PackHostFolder).Append(discInfo.Name).Append(".a.ogg").ToString();
		Audio.Open(NFL.MakeUrl(2, url), false);

		// Movie
		BackgroundVideoRenderer.gameObject.SetActive(false);

		BackgroundVideo = GPUVForCS.Create(discInfo.BgaUriFull, false, false, 0d, delegate(GPUVForCS.Video v, int s)
		{
			if (102 == s)
			{
				BackgroundVideoRenderer.gameObject.SetActive(true);
				BackgroundVideoRenderer.mainTexture = v.Texture;
				// The negative height flips the image vertically, and the width and height tex
				// coords limit the sampled area of the texture.
				BackgroundVideoRenderer.uvRect = new Rect(0f, v.HeightTexCoord, v.WidthTexCoord, -v.HeightTexCoord);
			}
			else if (104 == s)
			{
				var scene = (AlbumScene)SceneManager.GetCurrentScene();
				scene.OpenAlbumPage();
			}
		});
		
		// The pack is closed right after both the audio and the video have been opened in this
		// method.
		discInfo.ClosePack();
	}
	//------------------------------------

	public void Close()
	{
		if (!IsOpen)
			return;

		// The texture is detached from the renderer before the video is disposed.
		if (null != BackgroundVideo)
		{
			BackgroundVideoRenderer.gameObject.SetActive(false);
			BackgroundVideoRenderer.mainTexture = null;

			BackgroundVideo.Dispose();
			BackgroundVideo = null;
		}

		if (-1 != AudioPCMPlayId)
		{
			LLAudio.Stop(AudioPCMPlayId);
			AudioPCMPlayId = -1;
		}
		// The audio object is closed even when no play id was ever recorded.
		Audio.Close();

		gameObject.SetActive(false);
	}
	//------------------------------------

	public bool OnMessage(int what, object data)
	{
		switch (what)
		{
			// ChangeFrame
			case SceneButton.MSG_SCENEBTN_PRESS:
			case SceneButton.MSG_SCENEBTN_RELEASE:
			case SceneButton.MSG_SCENEBTN_CLICK:
			{
				// Press, release and click all reach this same branch, so a matched button acts on
				// each of the three messages.
				var go = (GameObject)data;

				if (BtnZoomIn == go)
				{
					SetZoomIn(true);
				}
				else if (BtnZoomOut == go)
				{
					SetZoomIn(false);
				}
				else if (BtnClose == go)
				{
					CommonSfxs.Play(CommonSfxs.ID.Esc);

					var scene = (AlbumScene)SceneManager.GetCurrentScene();
					scene.OpenAlbumPage();
				}
				else if (BtnView == go)
				{
					OnMovieViewTouchToggle();
				}
				else
				{
					// An object that matches no button leaves the switch, and the method returns
					// false.
					break;
				}

				return true;
			}
		}

		return false;
	}
	//------------------------------------

	public void SetZoomIn(bool on)
	{
		BtnZoomOut.SetActive(on);
		BtnZoomIn.SetActive(!on);

		// Zoomed in uses unit scale; zoomed out uses the BgaZoomOutSize computed in Awake.
		BackgroundVideoAspectRatio.localScale = (on) ? Vector3.one : BgaZoomOutSize;
	}
	//------------------------------------

	public void OnMovieViewTouchToggle()
	{
		// The top bar's state decides the toggle, and SetBarVisible always moves both bars
		// together.
		bool open = !IsTopBarOpen;
		SetBarVisible(open);
	}
	//----

	public void SetBarVisible(bool open)
	{
		ObjTopBar.SetActive(open);
		ObjBottomBar.SetActive(open);
	}
	
	public void UpdateMovie()
	{
		if (null == BackgroundVideo)
			return;

		//----

		// Check play
		if (!BackgroundVideo.Play && BackgroundVideo.IsPreparePlay)
		{
			// Video playback starts only once the video reports it is ready to play. Audio starts
			// in the same step, and only if Audio.PlayType is non-zero.
			BackgroundVideo.Play = true;

			if (0 != (int)Audio.PlayType)
				AudioPCMPlayId = Audio.Play(1f, 0.5f, 0f, false);
		}

		//----

		// Check audio
		if (BackgroundVideo.Play && (-1 != AudioPCMPlayId))
		{
			double video_sec = BackgroundVideo.Time;
			double audio_sec = LLAudio.GetSecTime(AudioPCMPlayId);

			// Example: a video time of 10.00 s and an audio time of 10.25 s give a disparity of
			// 0.25, outside ±0.1, so the audio is seeked to 10.00; an audio time of 10.05 is left
			// alone.
			double disparity = audio_sec - video_sec;

			if (disparity < -0.1 || 0.1 < disparity)
			{
				// A seek that throws is only logged; the drift check runs again on the next
				// UpdateMovie call.
				try
				{
					LLAudio.SetSecTime(AudioPCMPlayId, (float)video_sec);
					UnityEngine.Debug.Log("audio seek = " + video_sec + ", distance = " + disparity);
				}
				catch (Exception ex)
				{
					UnityEngine.Debug.LogWarning(ex);
				}
			}
		}
	}
	//------------------------------------

	public void Pause(bool on)
	{
		// Only audio that actually started is paused or resumed; the video's pause flag is set
		// directly.
		if (-1 != AudioPCMPlayId)
		{
			if (on)
				LLAudio.Pause(AudioPCMPlayId);
			else
				LLAudio.Resume(AudioPCMPlayId);
		}

		if (null != BackgroundVideo)
			BackgroundVideo.Pause = on;
	}
}
