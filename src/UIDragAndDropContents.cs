/*
 * Forwards press and drag events from this object to a UIDragAndDrop, which is looked up in the
 * parents at Start if none is assigned.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
/// <summary>
/// 関連オブジェクト配下にドラッグ&ドロップして移動が可能であることを表すコンポーネント
/// </summary>
[ExecuteInEditMode()]
[AddComponentMenu("NGUI/Interaction/Drag And Drop Contents")]
// ReSharper disable once CheckNamespace
public class UIDragAndDropContents : MonoBehaviour
{
	public UIDragAndDrop				DragAndDropObject;
	
	void Start()
	{
		if (DragAndDropObject == null)
		{
			DragAndDropObject = NGUITools.FindInParents<UIDragAndDrop>(gameObject);
		}
	}
	
	void OnPress (bool pressed)
	{
		// Events stop here while this component is disabled, inactive or has no target.
		if (!enabled || !NGUITools.GetActive(gameObject) || DragAndDropObject == null)
		{
			return;
		}
		
		DragAndDropObject.OnPress(pressed);
	}
	
	void OnDrag (Vector2 delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || DragAndDropObject == null)
		{
			return;
		}
		
		DragAndDropObject.OnDrag(delta);
	}
}
