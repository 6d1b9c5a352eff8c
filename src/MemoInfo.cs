/*
 * A plain data holder for one memo: a TYPE value, an Int32 id and a text string, all public fields
 * with no behavior.
 */
using System;

/// <summary>
/// お知らせメモ
/// </summary>
public class MemoInfo {

	//================================================================================
	#region enum

	public enum TYPE {
		None = -1,

		Message,
		Gift,

		MaxNum
	}

	#endregion
	//================================================================================

	public MemoInfo.TYPE Type;
	public Int32 MemoId;
	public String ColoredFormatText;
}
