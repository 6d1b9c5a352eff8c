/*
 * Fills one shop slot from a music pack's info and its product info, or hides the slot when the
 * pack is disabled. An enabled slot shows a white button, a hidden purchased mark, the selection
 * mark, four artist and title lines and the pack image. It then shows one badge: sale with percent
 * off, or else hot, new or best in that priority, or no badge.
 */
using UnityEngine;

/// <summary>
/// 音楽パックスロット
/// </summary>
public class ShopMusicPackSlot : MonoBehaviour
{
	/// <summary>楽曲数</summary>
	public const int N_MUSIC_COUNT = 4;

	public UIButton     Btn;               // ボタン本体（子オブジェクトの色変更用に使う）
	public UISprite     Image;             // 商品画像
	public GameObject   IconNew;           // 新商品アイコンの親オブジェクト
	public UISprite     IconTag;           // 新商品アイコンの子オブジェクト
	public GameObject   IconSale;          // セールアイコン
	public UILabel      TextSalePercent;   // セール割引率
	public GameObject   Select;
	public UILabel[]    TextArtists;
	public UILabel[]    TextNames;
	public GameObject   Purchased;         // 購入済み表示
	

	/// <summary>
	/// スロット更新
	/// </summary>
	public void UpdateSlot(MusicPackInfo mpi, ProductInfo pi, bool isSelected)
	{
		if (mpi.IsEnabled)
		{
			gameObject.SetActive(true);
			Btn.defaultColor = Color.white;
			Btn.UpdateColor(true, true);
			Purchased.SetActive(false);
			Select.SetActive(isSelected);
            
			// TextArtists and TextNames each need at least N_MUSIC_COUNT entries, and indexes 0 to
			// 3 are read from the pack.
			for (int i = 0; i < N_MUSIC_COUNT; i++)
			{
				TextArtists[i].text = mpi.GetDiscArtist(i);
				TextNames[i].text = mpi.GetDiscName(i);
			}
			UIDlcSpriteExtension.SetDlcSpriteNameAndAutoVisible(Image, mpi.Item.ImageName);

			// アイコン取得
		    if (pi.IsSale)
			{
				IconNew.SetActive(false);
				IconSale.SetActive(true);
				// The discount is truncated, not rounded. Example: 450 against 600 is 75 percent,
				// so the label reads 25%. 100 against 150 is 66.67 percent, so 33.33 becomes 33%.
				float percent = float.Parse(pi.Price.ValueSale) / float.Parse(pi.Price.Value) * 100.0f;
				TextSalePercent.text = ((int)(100.0f - percent)).ToString() + "%";
			}
			else if (pi.IsHot)
			{
				IconNew.SetActive(true);
				IconSale.SetActive(false);
				IconTag.spriteName = "cover_hot";
			}
			else if (pi.IsNew)
			{
				IconNew.SetActive(true);
				IconSale.SetActive(false);
				IconTag.spriteName = "cover_new";
			}
			else if (pi.IsBest)
			{
				IconNew.SetActive(true);
				IconSale.SetActive(false);
				IconTag.spriteName = "cover_best";
			}
			else
			{
				IconNew.SetActive(false);
				IconSale.SetActive(false);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
