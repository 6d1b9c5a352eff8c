/*
 * Loads a fixed set of game tables and player info one stage at a time inside a coroutine, exposes
 * them through static properties, and releases them on close. Open sets IsOpened, bumps a
 * generation counter and queues OpenDatas. After each wait, OpenDatas stops if the manager was
 * closed or reopened. IsDone becomes true, and the callback runs, only after every stage and the
 * item collection finish.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Table Data Manager 
/// </summary>
public sealed class	TDM
{
	private TDM() { }

	public static DiscStock DiscStock { get; private set; }
	public static AchieveTable AchieveTable { get; private set; }
	public static QuestTable QuestTable { get; private set; }
	public static ItemTable ItemTable { get; private set; }
	public static MyInfo My { get; private set; }
	public static PlayInfo PlayInfo { get; private set; }

	public static bool IsOpened { get; private set; }
	/// <summary>
	/// Generation counter; OpenDatas captures it so a load begun by an earlier Open gives up once a
	/// newer Open has run.
	/// </summary>
	private static int openCount;
	public static void Open(System.Action callback)
	{
		if (IsOpened)
		{
			throw new System.Exception("already open TDM");
		}

		IsOpened = true;
		IsDone = false;
		openCount++;

		CoroutineTaskManager.AddTask(OpenDatas(callback));
	}

	public static void Close()
	{
		// Closing an unopened manager does nothing, while opening twice without Close throws.
		if (!IsOpened)
		{
			return;
		}

		IsOpened = false;
		IsDone = false;

		CloseDatas();
	}

	public static bool IsDone { get; private set; }

	private static System.Collections.IEnumerator	OpenDatas(System.Action callback)
	{
		// Example: Open (count 1), Close, Open (count 2) leaves the first coroutine holding 1, so
		// it exits at its next check.
		int openId = openCount;
		yield return NFLU.LoadListYield(new[]{
			new NFL.List(1, 0, "r/kr/table/item_desc_kr.csv"),
			}, (ret) =>
				{
					ItemTable = new ItemTable();
					ItemTable.Open(ret[0].Bytes);
				});
		
		if (IsOpened == false || openId != openCount)
		{
			yield break;
		}

		yield return NFLU.LoadYield(1, 0, "r/kr/table/song_desc_kr.csv",
				(ret) =>
				{
					DiscStock = new DiscStock();
					DiscStock.Open(ret[0].Bytes);
				});

		if (IsOpened == false || openId != openCount)
		{
			yield break;
		}

		yield return NFLU.LoadYield(1, 0, "r/kr/table/acievement_desc_kr.csv",
				(ret) =>
				{
					AchieveTable = new AchieveTable();
					AchieveTable.Open(ret[0].Bytes);
				});

		if (IsOpened == false || openId != openCount)
		{
			yield break;
		}

		// Results arrive in list order, so index 0 is quest data and index 1 is missions.
		yield return NFLU.LoadListYield(new[]{
			new NFL.List(1, 0, "r/kr/table/quest_desc_kr.csv"),
			new NFL.List(1, 0, "r/kr/table/quest_mission_desc_kr.csv"),
			}, (ret) =>
				{
					QuestTable = new QuestTable();
					QuestTable.Open(ret[0].Bytes, ret[1].Bytes);
				});

		if (IsOpened == false || openId != openCount)
		{
			yield break;
		}

		My = new MyInfo();

		yield return My.Open();
		if (IsOpened == false || openId != openCount)
		{
			yield break;
		}

		PlayInfo = new PlayInfo();
		PlayInfo.Clear();

		// Polls every 0.1 seconds, rechecking the session each time.
		while (false == My.ItemCollection.IsLoadDone)
		{
			yield return new WaitForSeconds(0.1f);
			if (IsOpened == false || openId != openCount)
			{
				yield break;
			}
		}

		IsDone = true;

		if (null != callback)
		{
			callback();
		}
	}

	private static void CloseDatas()
	{
		// PlayInfo is only dropped; the other objects are closed before being dropped.
		if (null != PlayInfo)
		{
			PlayInfo = null;
		}

		if (null != My)
		{
			My.Close();
			My = null;
		}

		if (null != AchieveTable)
		{
			AchieveTable.Close();
			AchieveTable = null;
		}

		if (null != QuestTable)
		{
			QuestTable.Close();
			QuestTable = null;
		}

		if (null != ItemTable)
		{
			ItemTable.Close();
			ItemTable = null;
		}

		if (null != DiscStock)
		{
			DiscStock.Close();
			DiscStock = null;
		}
	}
}
