/*
 * Shows one gift row: item name, DLC image and a selection marker with its animation.
 */
using UnityEngine;

public sealed class GiftSlot : MonoBehaviour
{
	// Fields
	public UISprite Image;
	public UILabel TextPrice;
	public GameObject Select;
	public GameObject SelectAnim_;
	public CachedGameObjectForNGUI SelectAnim { get; private set; }

	void Awake()
	{
		// Wraps the animation object once so it can be reused.
		SelectAnim = new CachedGameObjectForNGUI(SelectAnim_);
	}

	// Public Operations
	public void UpdateSlot(string ItemName, string ImageName, bool selected)
	{
		TextPrice.text = ItemName;
		Select.SetActive(selected);
		// An update can come before Awake has run, so the wrapper is created here in that case.
		if(SelectAnim == null)
			Awake();
		SelectAnim.AnimationPlayAndShow(true);
		Image.SetDlcSpriteNameAndAutoVisible(ImageName);
	}
}
