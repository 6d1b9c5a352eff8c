/*
 * Fills one shop slot for a single track. The product's item id looks up the track in
 * TDM.DiscStock, and that entry supplies the purchased mark, the genre and artist line and the
 * full name. A disabled product hides the slot. After the text, one badge is shown: sale with
 * percent off, or else hot, new or best in that priority, or no badge.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// 楽曲スロット
/// </summary>
public class ShopMusicSlot : MonoBehaviour
{
	public UIButton     Btn;               // ボタン本体（子オブジェクトの色変更用に使う）
	public GameObject   IconNew;           // 新商品アイコンの親オブジェクト
	public UISprite     IconTag;           // 新商品アイコンの子オブジェクト
	public GameObject   IconSale;          // セールアイコン
	public UILabel      TextSalePercent;   // セール割引率
	public GameObject   Select;
	public UILabel      TextGenreAndArtist;
	public UILabel      TextName;
	public GameObject   Purchased;         // 購入済み表示


	/// <summary>
	/// フォーマット済み文字作成バッファ
	/// </summary>
	private static StringBuilder SB = new StringBuilder();

		   
	/// <summary>
	/// スロット更新
	/// </summary>
	public void UpdateSlot(ProductInfo pi, bool isSelected)
	{
		if (pi.IsEnabled)
		{
			gameObject.SetActive(true);
		    int administration = pi.Item.Id;
		    // The item id is used directly as the DiscStock key, so a product whose id has no
		    // entry fails here.
		    DiscInfo musicInfo = TDM.DiscStock[administration];
		    Purchased.SetActive(musicInfo.IsHaved);
			Btn.defaultColor = Color.white;
			Btn.UpdateColor(true, true);
			Select.SetActive(isSelected);

			// The shared static buffer is reset before each use. The result is genre, then " / ",
			// then artist, for example "Pop / Singer".
			SB.Length = 0;
			TextGenreAndArtist.text = SB.Append(musicInfo.Genre).Append(" / ").Append(musicInfo.MusicArtist).ToString();
			TextName.text = musicInfo.FullName;
			// アイコン取得
			if (pi.IsSale)
			{
				IconNew.SetActive(false);
				IconSale.SetActive(true);
				// Both prices are strings parsed as floats, and the shown discount is truncated.
				// Example: 90 against 120 is 75 percent, so the label reads 25%.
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
