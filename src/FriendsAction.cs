/*
 * Holds references to the present-send and select-all buttons and their check-state objects.
 */
using UnityEngine;

public sealed class FriendsAction : MonoBehaviour
{
	public GameObject BtnSendPresent		= null;	//!< プレゼント送信ボタン
	public GameObject BtnSelectAll			= null;	//!< プレゼント全員選択ボタン
	public GameObject BtnSelectAllCheck		= null;
	public GameObject BtnSelectAllUnCheck	= null;
}
