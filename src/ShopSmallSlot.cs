/*
 * Shows one product in a shop grid cell. UpdateSlot fills the badge, the coloured price, the level
 * lock, the selection marker, the type frame and the image from a ProductInfo, or hides the whole
 * cell when the product is disabled. ItemId tells callers which item the cell shows, or -1 when it
 * is hidden. SB is static, so every slot reuses one builder for the lock text.
 */
using UnityEngine;
using System;
using System.Text;


public class ShopSmallSlot : MonoBehaviour
{
	public UISprite Image;

	public GameObject IconNew;
	public UISprite IconTag;

	public GameObject IconSale;
	public UILabel TextSalePercent;

	public UILabel TextPrice;

	public GameObject IconLock;
	public UILabel TextLock;

	public UISprite ImgStroke;

	public GameObject Select;
	public GameObject SelectAnim_;
	public CachedGameObjectForNGUI SelectAnim { get; protected set; }
	/// <summary>
	/// Selection is read back from Select's active state, which UpdateSlot sets.
	/// </summary>
	public bool IsSelect { get { return Select.activeSelf; } }

	static StringBuilder SB = new StringBuilder(32);
	

	void Awake()
	{
		SelectAnim = new CachedGameObjectForNGUI(SelectAnim_);
	}

	public int ItemId { get; protected set; }


	public void UpdateSlot(ProductInfo pi, bool isSelect)
	{
		// Reset first so a disabled product leaves the slot reporting -1.
		ItemId = -1;
		
		if(pi.IsEnabled){
			gameObject.SetActive(true);
			
			ItemId = pi.Item.Id;
			
			// Badges are checked in the order sale, hot, new, best, and only the first match
			// shows. Sale uses IconSale; the other three share IconNew and swap the tag sprite.
			if(pi.IsSale){
				IconNew.SetActive(false);
				IconSale.SetActive(true);
				// Discount from the sale-to-regular ratio: Value "1000" and ValueSale "700" give s
				// = 70 and "30%". With a ratio of 1/3, s is 33.3, so 100 - s is 66.7 and the int
				// cast shows "66%".
				float s = (float.Parse(pi.Price.ValueSale)/float.Parse(pi.Price.Value))*100;
				TextSalePercent.text = ((int)(100 - s)).ToString()+"%";
			}else if(pi.IsHot){
				IconNew.SetActive(true);
				IconSale.SetActive(false);
				IconTag.spriteName = "cover_hot";
			}else if(pi.IsNew){
				IconNew.SetActive(true);
				IconSale.SetActive(false);
				IconTag.spriteName = "cover_new";
			}else if(pi.IsBest){
				IconNew.SetActive(true);
				IconSale.SetActive(false);
				IconTag.spriteName = "cover_best";
			}else{
				IconNew.SetActive(false);
				IconSale.SetActive(false);
			}
			
			// An NGUI colour tag prefixes the price text, with one colour for real money, one for
			// QPoint and one for every other price type.
			if(pi.Price.Type == Price.TYPE.RealMoney){
				TextPrice.text = "[ff6600]"+pi.Price.ToString();
			}else if(pi.Price.Type == Price.TYPE.QPoint){
				TextPrice.text = "[f4ec0b]"+pi.Price.ToString();
			}else{
				TextPrice.text = "[3AFF85]"+pi.Price.ToString();
			}
			
			// Locked only when the product is not unlocked and the item's level exceeds the
			// player's DJ level. Item level 10 against player level 8 shows "LV.10".
			bool isLockLevel = (!pi.IsUnlock && pi.Item.Level > TDM.My.DJ.Level);
			IconLock.SetActive(isLockLevel);
			if(isLockLevel){
				SB.Length = 0;
				TextLock.text = SB.Append("LV.").Append(pi.Item.Level).ToString();	
			}
			
			Select.SetActive(isSelect);
			
			// A selected slot hides the type frame. Otherwise the frame sprite depends on the item
			// type, and types without a frame hide it.
			if(isSelect){
				ImgStroke.gameObject.SetActive(false);
			}else{
				if(pi.Item.Type == ItemInfo.TYPE.Drone){
					ImgStroke.gameObject.SetActive(true);
					ImgStroke.spriteName = "boxt_useline2";
				}else if(pi.Item.Type == ItemInfo.TYPE.AddOn){
					ImgStroke.gameObject.SetActive(true);
					ImgStroke.spriteName = "boxt_useline";
				}else if(pi.Item.Type == ItemInfo.TYPE.NoteSkin || pi.Item.Type == ItemInfo.TYPE.StatusBarSkin){
					ImgStroke.gameObject.SetActive(true);
					ImgStroke.spriteName = "boxt_useline3";
				}else{
					ImgStroke.gameObject.SetActive(false);					
				}
			}

			Image.SetDlcSpriteNameAndAutoVisible(pi.Item.ImageName);
			
		}else{
			gameObject.SetActive(false);
	
		}		
	}
	
}
