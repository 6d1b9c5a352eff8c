/*
 * Fills one shop slot from a bundle pack's info and its product info, or hides the slot when the
 * pack is disabled. An enabled slot gets a white button, a hidden purchased mark, the selection
 * mark, the name, summary and image. It then shows one badge: sale with percent off, or else hot,
 * new or best in that priority, or no badge.
 */
using UnityEngine;

/// <summary>
/// バンドルパックスロット
/// </summary>
public class ShopBundlePackSlot : MonoBehaviour
{
	/// <summary>楽曲数</summary>
	public const int N_MUSIC_COUNT = 4;

	public UIButton     Btn;               // ボタン本体（子オブジェクトの色変更用に使う）
	public UISprite     Image;             // 商品画像
	public GameObject   IconNew;           // 新商品アイコンの親オブジェクト
	public UISprite     IconTag;           // 新商品アイコンの子オブジェクト
	public GameObject   IconSale;          // セールアイコン
	public UILabel      TextSalePercent;   // セール割引率
	public UILabel      Name;
	public UILabel      Overview;
	public GameObject   Select;
	public GameObject   Purchased;         // 購入済み表示
	

	/// <summary>
	/// スロット更新
	/// </summary>
	public void UpdateSlot(BundlePackInfo bpi, ProductInfo pi, bool isSelected)
	{
		if (bpi.IsEnabled)
		{
			gameObject.SetActive(true);
			Btn.defaultColor = Color.white;
			Btn.UpdateColor(true, true);
		    Purchased.SetActive(false);
		    Select.SetActive(isSelected);
		    
			Name.text = bpi.Name;
			Overview.text = bpi.Summary;
			UIDlcSpriteExtension.SetDlcSpriteNameAndAutoVisible(Image, bpi.Item.ImageName);

			// アイコン取得
			if (pi.IsSale)
			{
				IconNew.SetActive(false);
				IconSale.SetActive(true);
				// Prices are parsed from strings as floats, and the discount is truncated to an
				// integer. Example: a sale price of 80 against 120 is 66.67 percent, so 100 -
				// 66.67 = 33.33 and the label reads 33%.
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
