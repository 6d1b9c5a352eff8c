/*
 * One row of the album list, showing a disc's name, artist, favorite star, selection highlight and
 * an inert question-mark state. Its owner fills the row with OpenAndUpdate and empties it with
 * Close. The Update* methods return early when the value is unchanged, so they depend on the
 * cached IsFavorite, IsInert and the active flag of ImgSelect matching what is on screen.
 */
using UnityEngine;

public sealed class AlbumSceneCell : MonoBehaviour
{
	public UIButton BtnStarComponent { get; private set; }

	public UISprite BtnStarSpr { get; private set; }
	//---------------------------

	public GameObject CellBase;
	public UILabel TextName;
	public UILabel TextArtist;

	public UILabel TextDisableName;
	public UILabel TextDisAbleArtist;
	public GameObject DisableObject;
	public GameObject EnableObject;
	public GameObject BtnCell;
	public UISprite IconQuestion;
	public GameObject BtnStar;
	public GameObject ImgSelect;
	//---------------------------

	public int DiscId { get; private set; }

	public bool IsFavorite { get; private set; }

	public bool IsSelect
	{
		get
		{
			return ImgSelect.activeSelf;
		}
	}

	public bool IsInert { get; private set; }
	//---------------------------

	private void Awake()
	{
		IsFavorite = false;
		BtnStarComponent = BtnCell.GetComponent<UIButton>();
		BtnStarSpr = BtnStar.GetComponent<UISprite>();

		IsInert = false;
		// -1 marks a row with no disc, and Close sets it back to that.
		DiscId = -1;
	}
	//------------------------------------

	public void OpenAndUpdate(int discId, int selectedDiscId, bool inert)
	{
		if (!CellBase.activeSelf)
			CellBase.SetActive(true);

		DiscId = discId;
		DiscInfo discInfo = TDM.DiscStock[discId];
			
		TextName.text = discInfo.FullName;
		TextArtist.text = discInfo.MusicArtist;

		TextDisableName.text = discInfo.FullName;
		TextDisAbleArtist.text = discInfo.MusicArtist;

		// The favorite flag is read from the collection array at the same discId index used for
		// DiscStock.
		bool fav = TDM.My.DiscCollection.AlbumFavoriteValues[discId];
		UpdateFavorite(fav);

		UpdateSelect(discId == selectedDiscId);
		UpdateInert(inert);
		// A purchased but uninstalled disc shows the disabled variant. When neither purchase
		// branch matches, EnableObject and DisableObject keep whatever UpdateInert or an earlier
		// call left.
		if(TDM.DiscStock[DiscId].IsPurchased && !TDM.DiscStock[DiscId].IsInstalled){
			EnableObject.SetActive(false);
			DisableObject.SetActive(true);
		}
		else if(TDM.DiscStock[DiscId].IsPurchased && TDM.DiscStock[DiscId].IsInstalled){
			EnableObject.SetActive(true);
			DisableObject.SetActive(false);
		}

		// Force
		BtnStarComponent.UpdateColor(true, true);
	}
	//------------------------------------

	public void Close()
	{
		if (CellBase.activeSelf)
			CellBase.SetActive(false);

		DiscId = -1;
	}
	//------------------------------------

	public void UpdateFavorite(bool fav)
	{
		// The sprite is swapped only when the flag changes. Because Awake starts IsFavorite at
		// false, a first call with false leaves the sprite as authored.
		if (fav == IsFavorite)
			return;

		IsFavorite = fav;

		BtnStarSpr.spriteName = fav ? "btn_star_on" : "btn_star_off";
	}

	public void UpdateSelect(bool on)
	{
		if (on == IsSelect)
			return;

		ImgSelect.SetActive(on);
	}

	public void UpdateInert(bool inert)
	{
		// Skips when unchanged; IsInert starts false in Awake, so a first call with false does not
		// touch the four objects.
		if (inert == IsInert)
			return;

		IsInert = inert;

		IconQuestion.gameObject.SetActive(inert);
		BtnStarSpr.gameObject.SetActive(!inert);
		EnableObject.SetActive(!inert);
		DisableObject.SetActive(inert);
	}
}
