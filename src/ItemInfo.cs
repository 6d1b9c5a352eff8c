/*
 * Holds an item's data and turns its effect into display text. ItemInfo reads type, image names,
 * level and repeat count from CGameSystem by item id, falling back to the "Unexposed" queries when
 * the first query has no answer. Its effect is stored as an ItemBuffInfo, which formats text from
 * StringTable templates or from item table entries. For the three in-game item types, the header,
 * body and tail methods find a specific item through CGameSystem.GetInGameItemItemID.
 */
using System;
using System.Text;
using UnityEngine;

public struct ItemBuffInfo
{
	public enum TYPE
	{
		None = -1,

		ExpPlus,
		MaxPointPlus,
		Recover,
		HpPlus,
		LuckyPlus,
		FeverPlus,
		GaugeRefill,
		BreakShield,
		AntiGameOver,
		AntiEffector,
		MaxPoint,
		QPoint,


		MaxNum
	};

	/// <summary>
	/// One builder shared by every ItemBuffInfo value, and cleared at the start of each formatting
	/// method.
	/// </summary>
	static StringBuilder SB = new StringBuilder(64);
	public ItemBuffInfo.TYPE Type;
	public int Value;
	public int ItemId;

	public ItemBuffInfo(ItemBuffInfo.TYPE type, int value, int ItemId)
	{
		this.Type = type;
		this.Value = value;
		this.ItemId = ItemId;
	}

	/// <summary>
	/// A default struct, so Type is 0 (ExpPlus) and not TYPE.None, and Value and ItemId are 0.
	/// </summary>
	static readonly ItemBuffInfo None_ = new ItemBuffInfo();
	public static ItemBuffInfo None { get { return None_; } }

	public override string ToString()
	{
		SB.Length = 0;
		switch (Type)
		{
			case ItemBuffInfo.TYPE.ExpPlus:
				// Templates take Value as argument {0}. Types without a case here, including None,
				// FeverPlus, GaugeRefill and BreakShield, fall through to the item table Summary
				// for ItemId.
				return SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEM_BUFF_001_E], Value).ToString();
			case ItemBuffInfo.TYPE.MaxPointPlus:
				return SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEM_BUFF_002_M], Value).ToString();
			case ItemBuffInfo.TYPE.Recover:
				return SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEM_BUFF_003_R], Value).ToString();
			case ItemBuffInfo.TYPE.HpPlus:
				return SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEM_BUFF_004_H], Value).ToString();
			case ItemBuffInfo.TYPE.LuckyPlus:
				return SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEM_BUFF_005_L], Value).ToString();

			case ItemBuffInfo.TYPE.AntiGameOver:
				return StringTable.Inst[StringTable.ID.ITEM_BUFF_009_AG];
			case ItemBuffInfo.TYPE.AntiEffector:
				return StringTable.Inst[StringTable.ID.ITEM_BUFF_0010_AE];
			case ItemBuffInfo.TYPE.MaxPoint:
				return SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEM_BUFF_0011_MP], Value).ToString();
			case ItemBuffInfo.TYPE.QPoint:
				return SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEM_BUFF_0012_QP], Value).ToString();

			default:
				return TDM.ItemTable.Items[ItemId].Summary;
		}
	}

	public string ToStringByHeader(ItemBuffInfo.TYPE type, int iValue)
	{
		SB.Length = 0;
		// Only the three in-game item types have a header; every other type returns an empty
		// string.
		switch (type)
		{
			case ItemBuffInfo.TYPE.FeverPlus:
				return StringTable.Inst[StringTable.ID.ITEM_BUFF_006_FPH];
			case ItemBuffInfo.TYPE.GaugeRefill:
				return StringTable.Inst[StringTable.ID.ITEM_BUFF_007_GRH];
			case ItemBuffInfo.TYPE.BreakShield:
				return StringTable.Inst[StringTable.ID.ITEM_BUFF_008_ABH]; 
			default:
				return string.Empty;
		}
	}

	public string ToStringByBody(ItemBuffInfo.TYPE type, int iValue)
	{
		// Lowered by one before the lookup, so with the same iValue the body reads the slot one
		// below the one the tail reads. Example: iValue 3 reads slot 2 here and slot 3 in
		// ToStringByTail.
		iValue--;
		string strRet = string.Empty;
		int nNum = 0;
		SB.Length = 0;
		switch (type)
		{
			case ItemBuffInfo.TYPE.FeverPlus:
				strRet = StringTable.Inst[StringTable.ID.ITEM_BUFF_006_FPB];
				nNum = 0;
				break;
			case ItemBuffInfo.TYPE.GaugeRefill:
				strRet = StringTable.Inst[StringTable.ID.ITEM_BUFF_007_GRB];
				nNum = 1;
				break;
			case ItemBuffInfo.TYPE.BreakShield:
				// The shield template is always formatted with 1, not with iValue.
				strRet = SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEM_BUFF_008_ABB], 1).ToString();
				nNum = 2;
				break;
			default:
				return string.Empty;
		}
		// -1 means there is no item for this type and slot, so only the template text is returned.
		// Otherwise the item's description follows on a new line.
		if(-1 == CGameSystem.GetInGameItemItemID(nNum, iValue))
		{
			return strRet;
		}
		strRet += "\n" + TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(nNum, iValue)].Description;
		return strRet;
	}

	public string ToStringByTail(ItemBuffInfo.TYPE type, int iValue)
	{
		int nNum = 0;
		switch (type)
		{
			case ItemBuffInfo.TYPE.FeverPlus:
				nNum = 0;
				break;
			case ItemBuffInfo.TYPE.GaugeRefill:
				nNum = 1;
				break;
			case ItemBuffInfo.TYPE.BreakShield:
				nNum = 2;
				break;
			default:
				return string.Empty;
		}
		// Values above 9 return an empty string before any lookup.
		if(iValue > 9)
		{
			return string.Empty;
		}
		if(-1 == CGameSystem.GetInGameItemItemID(nNum, iValue))
		{
			return string.Empty;
		}
		return TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(nNum, iValue)].Description;
	}

}

public class ItemInfo
{
	/// <summary>
	/// Each END value equals the next START value for the partner and add-on ranges and for the two
	/// skin ranges.
	/// </summary>
	public const int N_ID_PARTNER_START = 30000;  
	public const int N_ID_PARTNER_END = 40000;  
	public const int N_ID_ADD_ON_START = 40000;  
	public const int N_ID_ADD_ON_END = 50000;  
	public const int N_ID_NOTE_SKIN_START = 90000;  
	public const int N_ID_NOTE_SKIN_END = 100000;  
	public const int N_ID_STATUSBAR_SKIN_START = 100000;  
	public const int N_ID_STATUSBAR_SKIN_END = 110000;  

	/// <summary>
	/// Partner through Etc run from 0 to 11, and MaxNum is 12.
	/// </summary>
	public enum TYPE {
		None					= -1,
		Partner					= 0,
		AddOn							,
		NoteSkin						,
		StatusBarSkin					,
		Music							,
		MusicPack						,
		ItemPack						,
		MaxPoint						,
		QPoint							,
		Unlock							,
		Ingame							,
		Etc								,
		MaxNum							,
		Character = Partner, Drone = Partner, // other names of the partner slot (ItemPopup, ShopSmallSlot)
	};

	public int Id { get; protected set; }
	public ItemInfo.TYPE Type { get; protected set; }
	public FastValueArray<int> Products { get; protected set; }

	private string ImageName_;
	public string ImageName
	{
		get
		{
			// Cached only once a non-empty name is found, so the CGameSystem queries run again
			// while both return empty.
			if (string.IsNullOrEmpty(ImageName_))
			{
				ImageName_ = CGameSystem.ToStr(CGameSystem.GetItemURL_1(Id));

				if(string.IsNullOrEmpty(ImageName_))
				{
					ImageName_ = CGameSystem.ToStr(CGameSystem.GetUnexposedItemURL_1ByItemIdx(Id));
				}
			}
			return ImageName_;
		}
	}
	private string ImageSelectedName_;
	public string ImageSelectedName
	{
		get
		{
			// Tries four sources in turn: URL_2, URL_1, the unexposed URL_2 and then the unexposed
			// URL_1. It keeps the first non-empty result.
			if (string.IsNullOrEmpty(ImageSelectedName_))
			{
				ImageSelectedName_ = CGameSystem.ToStr(CGameSystem.GetItemURL_2(Id));
				if (string.IsNullOrEmpty(ImageSelectedName_))
				{
					ImageSelectedName_ = CGameSystem.ToStr(CGameSystem.GetItemURL_1(Id));
				}
				if (string.IsNullOrEmpty(ImageSelectedName_))
				{
					ImageSelectedName_ = CGameSystem.ToStr(CGameSystem.GetUnexposedItemURL_2ByItemIdx(Id));
				}
				if (string.IsNullOrEmpty(ImageSelectedName_))
				{
					ImageSelectedName_ = CGameSystem.ToStr(CGameSystem.GetUnexposedItemURL_1ByItemIdx(Id));
				}
			}
			return ImageSelectedName_;
		}
	}

	public string Name { get; protected set; }
	public string Description { get; protected set; }
	public string Summary { get; protected set; }

	public int Level
	{
		get
		{
			// -1 from the regular query means no answer there, so the unexposed query is used. The
			// value is not cached.
			var n = CGameSystem.GetItemBuyLevel(Id);
			if(n == -1)
			{
				n = CGameSystem.GetUnexposedItemBuyLevelByItemIdx(Id);
			}
			return n;
		}
	}
	public int StaminaMax
	{
		get
		{
			var n = CGameSystem.GetItemRepeatCount(Id);
			if(n == -1)
			{
				n = CGameSystem.GetUnexposedItemRepeatCountByItemIdx(Id);
			}
			return n;
		}
	}

	public ItemBuffInfo Buff { get; protected set; }

	public ItemInfo(int id)
	{
		this.Id = id;
		// A type of None (-1) from the regular query falls back to the unexposed query.
		this.Type = (TYPE)CGameSystem.GetItemType(Id);

		if(this.Type == TYPE.None)
		{
			this.Type = (TYPE)CGameSystem.GetUnexposedItemTypeByItemIdx(Id);
		}

		this.Products = new FastValueArray<int>(4);
		// The effect type and value are read only from the regular item queries, with no unexposed
		// fallback.
		this.Buff = new ItemBuffInfo((ItemBuffInfo.TYPE)CGameSystem.GetItemEffectType(Id), CGameSystem.GetItemEffectValue(Id), Id);
	}

	public void BuildDescription(string name, string description, string summary)
	{
		this.Name = name;
		this.Description = description;
		this.Summary = summary;
	}

	public void BindProduct(int productId)
	{
		this.Products.Add(productId);
	}

	/// <summary>
	/// Built with id -1 when the class is first used, so its constructor queries CGameSystem at
	/// that moment.
	/// </summary>
	private static readonly ItemInfo Empty_ = new ItemInfo(-1);
	public static ItemInfo Empty { get { return Empty_; } }

	public override string ToString()
	{
		// Reading StaminaMax and Buff here runs CGameSystem, string table or item table lookups on
		// every call.
		return "" + Id + ", " + Type + ", " + Name + ", " + Description + ", " + StaminaMax + ", " + Buff.ToString();
	}
}
