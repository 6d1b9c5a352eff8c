/*
 * Component that only holds a locked song's label and disc id.
 */
using UnityEngine;

public sealed class LockedSong : MonoBehaviour
{
	public UILabel  MainText; // ロック部分の文字
	public int		discId;
}
