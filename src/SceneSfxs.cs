/*
 * Static helpers over the shared sound-effect player. Open empties an existing player or opens a
 * new one, then adds the given files; Append adds one file, Reset empties the player and Close
 * closes it. Play and PlayAdvanced look up a sound by its index in the player's list and return -1
 * when that entry is null.
 */
using UnityEngine;

public class SceneSfxs
{
	/// <summary>Slots of the sounds a scene opens, in the order it hands them to Open (the pattern popup's three).</summary>
	public static class ID { public const int CPat0_Original = 0, CPat1_Premium = 1, CPat2_Signature = 2; }
	public static LLAudioPlayer Player { get{ return(LLAudioPlayer.GetPlayer(LLAudio.TYPE.SE)); } }
	public static void Open(params string[] files)
	{
		LLAudioPlayer player = Player;
		if(null == player)
		{
			player = LLAudioPlayer.OpenPlayer(LLAudio.TYPE.SE, 32);
		}
		else
		{
			Reset();
		}
		if(null != files)
		{
			for(int i=0, size=files.Length; i<size; ++i)
			{
				CommonSfxs.MacroAdd(player, files[i]);
			}
		}
	}
	public static void Append(string file)
	{
		LLAudioPlayer player = Player;
		if(null == player)
		{
			player = LLAudioPlayer.OpenPlayer(LLAudio.TYPE.SE, 32);
		}
		CommonSfxs.MacroAdd(player, file);
	}
	public static void Reset()
	{
		LLAudioPlayer player = Player;
		if(null == player)
		{
			return;
		}
		player.SetEmpty();
	}
	public static void Close()
	{
		LLAudioPlayer player = Player;
		if(null == player)
		{
			return;
		}
		player.Close();
	}
	//--------------------------------------------------------------------------
	public static int Play(int idx)
	{
		// Player must already exist here, created through Open or Append.
		LLAudio audio = Player.AudioList[idx];
		if(null != audio)
		{
			return(audio.Play(1.0f/*vol*/, 0.0f/*pan*/, 0.0f/*off*/, false));
		}
		return(-1);
	}
	public static int PlayAdvanced(int idx, float vol, float off, float pan)
	{
		LLAudio audio = Player.AudioList[idx];
		if(null != audio)
		{
			// Arguments arrive as volume, offset, pan and are passed on in Play's order of volume,
			// pan, offset.
			return(audio.Play(vol, pan, off, false));
		}
		return(-1);
	}
}
