/*
 * Wraps one LLAudio object to play, pause, resume, seek and stop a single disc track for the album
 * screen. Play finds the disc in TDM.DiscStock, builds the track URL through Open2Track, opens it
 * and then starts it. The state and time members all read through the same Audio.Handle, so they
 * only describe the track opened most recently.
 */
using System.Text;
using UnityEngine;
using Music = LLAudio;

public sealed class AlbumSceneAudioPlayer
{
	static int check = 0;
	Music Audio;
	/// <summary>
	/// Shared by every URL build; Open2Track sets its length to zero first, so text from an earlier
	/// disc never ends up in a new URL.
	/// </summary>
	StringBuilder SB = new StringBuilder(256);
	//------------------------------------

	public AlbumSceneAudioPlayer()
	{
		Audio = new Music();
	}
	//------------------------------------

	// State
	public bool IsPlaying
	{
		get
		{
			int rv = LLAudio.GetState(Audio.Handle);

			return (101 == rv);
		}
	}
	//----

	public bool IsPaused
	{
		get
		{
			int rv = LLAudio.GetState(Audio.Handle);

			return (102 == rv);
		}
	}
	//----

	public bool IsOpened
	{
		get
		{
			return (-1 != Audio.Handle);
		}
	}
	//----

	public bool IsEnd
	{
		get
		{
			if (IsOpened)
			{
				int rv = LLAudio.GetState(Audio.Handle);

				// A state of 103, or -1 from GetState, both count as ended; a player with no open
				// handle reports false, not ended.
				return (rv == 103) || (-1 == rv);
			}

			return false;
		}
	}
	//------------------------------------

	// Play
	public bool Play(int discId)
	{
		// Returns false, without starting playback, if either the open fails or Audio.Play returns
		// -1.
		if (!Open2Track(TDM.DiscStock[discId]))
			return false;

		//------------------------------------

		if (-1 == Audio.Play(1f, 0.5f, 0f, false))
			return false;

		//------------------------------------

		return true;
	}
	//----

	public void Stop()
	{
		Audio.Close();
	}
	//----

	public void Pause()
	{
		LLAudio.Pause(Audio.Handle);
	}
	//----

	public void Resume()
	{
		LLAudio.Resume(Audio.Handle);
	}
	//------------------------------------

	private bool Open2Track(DiscInfo discInfo)
	{
		SB.Length = 0;
		// The pack is opened before PackUriHeader is read. For a disc named X the URL is
		// PackUriHeader + "X" + ".a.ogg".
		discInfo.OpenPack();

		string url = SB.Append(discInfo.PackUriHeader).Append(discInfo.Name).Append(".a.ogg").ToString();

		return Audio.Open(url, true);
	}
	//------------------------------------

	public void UpdateProcessing()
	{
	}
	//------------------------------------

	// Playback status
	public float NormalizedTime
	{
		get
		{
			return LLAudio.GetNormalizedTime(Audio.Handle);
		}
		set
		{
			LLAudio.SetNormalizedTime(Audio.Handle, value);
		}
	}
	//----

	public float SecTime
	{
		get
		{
			return LLAudio.GetSecTime(Audio.Handle);
		}
		set
		{
			LLAudio.SetSecTime(Audio.Handle, value);
		}
	}
}
