/*
 * Holds one achievement's text and completion state. Open stores them and CheckCompleted refreshes
 * them, while the image URI, point and tier are fetched from CGameSystem by Id on every read. Open
 * must run first so that Id and both text variants are set.
 */
using UnityEngine;
using System;

public sealed class AchieveData {
	#region property
	/// <summary>
	/// 해금 여부.
	/// </summary>
	public bool IsCompleted { get; private set; }
	
	/// <summary>
	/// 이름.
	/// </summary>
	public string Title { get; private set; }
	
	/// <summary>
	/// 내용.
	/// </summary>
	public string Contents {
		get {
			// Shows the completed text only after CheckCompleted has found the achievement
			// unlocked.
			return IsCompleted ? ContentsCompleted : ContentsNotCompleted;
		}
	}
	
	/// <summary>
	/// 이미지 URI.
	/// </summary>
	public string Uri {
		get {
			return CGameSystem.ToStr(CGameSystem.GetAchievementInfo_Img_url(Id));
		}
	}
	
	/// <summary>
	/// 획득 포인트.
	/// </summary>
	public int Point {
		get {
			return CGameSystem.GetAchievementInfo_Obtain_Point(Id);
		}
	}

	/// <summary>
	/// 해금 일자.
	/// </summary>
	public string Date { get; private set; }

	/// <summary>
	/// 티어.
	/// </summary>
	public int Tier {
		get {
			return CGameSystem.GetAchievementInfo_tier(Id);
		}
	}
	
	#region field
	private int Id;
	private string ContentsNotCompleted;
	private string ContentsCompleted;
	#endregion
	#endregion

	#region operations
	public void Open(int id, string title, string contentsNotCompleted, string contentsCompleted) {
		Id = id;

		Title = title;
		ContentsNotCompleted = contentsNotCompleted;
		ContentsCompleted = contentsCompleted;

		CheckCompleted();
	}
	
	public void CheckCompleted() {
		int completed = CGameSystem.IsCompletedAchievement(Id);

		// A result of -1 means locked, and any other value is formatted as the unlock date.
		IsCompleted = !(-1 == completed);
		Date = IsCompleted ? completed.ToDateString() : string.Empty;
	}
	#endregion
}
