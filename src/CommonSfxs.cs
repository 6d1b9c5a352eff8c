/*
 * Static set of shared sound effects. Setup stores the base path, Restore opens player 0 and loads
 * each effect, and Play uses the ID value as an index into that player's list. Setup must run
 * before Restore or PlayOneShot, because both build file paths from SB.
 */
using System.Text;
using UnityEngine;

public class CommonSfxs
{
	public enum ID
	{
		Esc,
		Ok1,
		Ok2,
		AllRight,
		Popup,

		Effector,
		Mount,
		Unmount,

		MaxNum,

		None = -1,
	}
	//------------------------------------

	public static string STR_SFX_PATH;
	public static StringBuilder SB;
	//------------------------------------

	public static LLAudioPlayer Player
	{
		get
		{
			return LLAudioPlayer.GetPlayer(0);
		}
	}
	//------------------------------------

	public static void Setup(string sfxBasePath)
	{
		STR_SFX_PATH = sfxBasePath;
		SB = new StringBuilder(STR_SFX_PATH, 256);
	}
	//------------------------------------

	public static void Restore()
	{
		LLAudioPlayer p = LLAudioPlayer.OpenPlayer(0, 32);

		// The load order must match the ID enum, since each file's list index is its ID: Esc is 0
		// and Unmount is 7.
		MacroAdd(p, "com_btn_esc");
		MacroAdd(p, "com_btn_ok_1");
		MacroAdd(p, "com_btn_ok_2");
		MacroAdd(p, "com_start");
		MacroAdd(p, "com_popup");

		MacroAdd(p, "com_effector");
		MacroAdd(p, "com_mount");
		MacroAdd(p, "com_unmount");
	}
	//------------------------------------

	public static void Close()
	{
		var p = Player;

		if (null == p)
			return;

		p.Close();
	}
	//------------------------------------

	public static void MacroAdd(LLAudioPlayer p, string file)
	{
		// Cutting SB back to the base path length drops the previous file name but keeps the
		// prefix. For example, base "sfx/" plus "com_popup" gives "sfx/com_popup.ogg".
		SB.Length = STR_SFX_PATH.Length;
		LLAudio a = LLAudio.OpenOneshot(SB.Append(file).Append(".ogg").ToString(), false);

		if (a == null)
		{
			Debug.Log(file + " is null");
		}

		// A null result is still added, so the later indices stay aligned with the ID enum.
		p.AudioList.Add(a);
	}
	//------------------------------------

	public static int Play(ID id)
	{
		LLAudio aud = Player.AudioList[(int)id];

		// Returns the play id from LLAudio.Play, or -1 when the slot's sound failed to load in
		// Restore.
		if (null != aud)
			return aud.Play(1f, 0f, 0f, false);

		return -1;
	}
	//----

	public static int PlayAdvanced(ID id, float vol, float off, float pan)
	{
		LLAudio aud = Player.AudioList[(int)id];

		if (null != aud)
			return aud.Play(vol, pan, off, false);

		return -1;
	}
	//----

	public static int PlayOneShot(string file)
	{
		SB.Length = STR_SFX_PATH.Length;
		return LLAudio.OpenAndPlayOneshot(SB.Append(file).Append(".ogg").ToString(), 1f, 0f, 0f);
	}
}
