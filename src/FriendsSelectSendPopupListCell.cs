/*
 * Drives one list cell showing a disc's name and artist, with a select mark and an inert look.
 * Each update changes the sprite or objects only when the value actually differs, and Close marks
 * the cell empty by setting the id to -1.
 */
using UnityEngine;

public sealed class FriendsSelectSendPopupListCell : MonoBehaviour
{
	public GameObject CellBase;
	public UILabel TextName;
	public UILabel TextArtist;
	public GameObject BtnCell;
	public UICheckbox ChkSelector;
	public UISprite ImgSelect;

	public UIButton BtnCellComponent { get; private set; }
	public UISprite BtnCellSpr { get; private set; }

	public int GiftOrFriendId { get; private set; }
	public bool IsFavorite { get; private set; }
	/// <summary>
	/// Selection is read from whether the select image is active, so UpdateSelect is the only place
	/// it changes.
	/// </summary>
	public bool IsSelect { get { return ImgSelect.gameObject.activeSelf; } }
	public bool IsInert { get; private set; }

	private void Awake()
	{
		BtnCellComponent = BtnCell.GetComponent<UIButton>();
		BtnCellSpr = BtnCell.GetComponent<UISprite>();
		IsFavorite = false;
		GiftOrFriendId = -1;
	}

	public void OpenAndUpdate(int discId, int selectedDiscId, bool inert)
	{
		if (!CellBase.activeSelf)
		{
			CellBase.SetActive(true);
		}

		// The id is stored before the lookup, so it is set even if the DiscStock entry has no
		// name.
		GiftOrFriendId = discId;

		var info = TDM.DiscStock[discId];
		TextName.text = info.FullName;
		TextArtist.text = info.MusicArtist;

		UpdateSelect(discId == selectedDiscId);
		UpdateInert(inert);
	}

	public void Close()
	{
		if (CellBase.activeSelf)
		{
			CellBase.SetActive(false);
		}
		GiftOrFriendId = -1;
	}

	public void UpdateSelect(bool on)
	{
		// Returns early when nothing changes; otherwise the select image and the cell button are
		// shown alternately, never together.
		if (on == IsSelect)
		{
			return;
		}
		if (ImgSelect != null)
		{
			ImgSelect.gameObject.SetActive(on);
		}
		BtnCell.gameObject.SetActive(!on);
	}

	public void UpdateInert(bool inert)
	{
		// IsInert starts false, so a first call with false leaves the sprite as the prefab set it.
		if (inert == IsInert)
		{
			return;
		}
		IsInert = inert;
		BtnCellSpr.spriteName = inert ? "img_cell_inert" : "img_contentsbox_cell";
	}

	public void SetCheckBox(bool check)
	{
		ChkSelector.isChecked = check;
	}
}
