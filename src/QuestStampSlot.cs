/*
 * Shows or hides one mission stamp with its completion mark; IsOpened reads the slot's own active
 * state.
 */
using UnityEngine;

public class QuestStampSlot : MonoBehaviour
{
	public GameObject ImgComplete;
	public UILabel    TextLabel;
	
	public bool IsOpened { get{ return this.gameObject.activeSelf; } }

	public void Open( bool isCompleted )
	{
		this.gameObject.SetActive( true );
		ImgComplete.SetActive( isCompleted );
	}
	public void Close()
	{
		this.gameObject.SetActive( false );
	}
}
