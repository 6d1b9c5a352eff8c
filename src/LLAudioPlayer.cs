/*
 * Keeps a static table of players indexed by slot, and each player owns a list of LLAudio objects.
 * Open creates the table once. OpenPlayer pads the table with null slots up to the index and
 * replaces any player already there, closing its audio first. CleanUp closes every slot and drops
 * the table, so Open must run again before the next OpenPlayer.
 */
using UnityEngine;

public class LLAudioPlayer
{
	protected LLAudioPlayer(int idx, int capacity)
	{
		Idx = idx;
		AudioList = new System.Collections.Generic.FastArray<LLAudio>(capacity);
	}

	protected static System.Collections.Generic.FastArray<LLAudioPlayer> PlayerList = null;
	
	public int Idx { get; protected set; }
	public System.Collections.Generic.FastArray<LLAudio> AudioList { get; protected set; }

	/// 使用開始呼び出しリソースの確保
	public static void Open()
	{
		if (PlayerList == null)
		{
			PlayerList = new System.Collections.Generic.FastArray<LLAudioPlayer>(4);
		}
	}

	/// プレイヤーを取得
	public static LLAudioPlayer GetPlayer(int idx)
    {
		if (PlayerList == null) return null;
		if (PlayerList.Count <= idx) return null;

		return PlayerList[idx];
    }

	/// プレイヤーを開く
	public static LLAudioPlayer OpenPlayer(int idx, int capacity)
	{
		// Reserve reads PlayerList directly, so Open must have been called first.
		Reserve(idx);

		if (PlayerList[idx] != null)
		{
			ClosePlayer(idx);
		}

		LLAudioPlayer player = new LLAudioPlayer(idx, capacity);
		PlayerList[idx] = player;

		return player;
	}

	/// 予約
	protected static void Reserve(int idx)
	{
		if (PlayerList.Capacity < idx)
		{
			PlayerList.Reserve(idx);
		}
		// Appends null until Count reaches idx + 1; e.g. Count 2 and idx 4 add slots 2, 3 and 4.
		for (int i = PlayerList.Count; i <= idx; i++)
		{
			PlayerList.Add(null);
		}
	}
	/// プレイヤーを閉じる
	public static bool ClosePlayer(int idx)
	{
		if (PlayerList != null && idx < PlayerList.Count)
		{
			if (PlayerList[idx] != null)
			{
                PlayerList[idx].SetEmpty();
				PlayerList[idx] = null;
				return true;
			}
		}
		return false;
	}
	/// 片付け
	public static void CleanUp()
	{
		if (PlayerList != null)
		{
			for (int i = 0, l = PlayerList.Count; i < l; ++i)
			{
				ClosePlayer(i);
			}

			PlayerList = null;
		}
	}

	//空にする
	public void SetEmpty()
	{
		for (int i = 0, l = AudioList.Count; i < l; ++i)
		{
			LLAudio audio = AudioList[i];
			if (audio != null)
			{
				audio.Close();
			}
		}
		AudioList.Clear();
	}
	//このプレイヤーを閉じる
	public void Close()
	{
		// Acts only while this instance still occupies its slot, so a player already replaced
		// through OpenPlayer cannot close its successor.
		if (GetPlayer(this.Idx) == this)
		{
			ClosePlayer(this.Idx);
		}
	}
}
