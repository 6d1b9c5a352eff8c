/*
 * Provides shop-side views of sellable items. Bundle and music packs wrap an ItemInfo with
 * description text and purchase checks. Price holds amount strings that are already formatted and
 * renders them through the string table. ProductInfo ties an item to a product id and derives its
 * Price from CGameSystem costs and the in-app price dictionaries. The pack and product structs
 * expose a static None that is their default value, with a null Item or zero id, which IsEnabled
 * reports as false.
 */
using System;
using System.Text;

public struct BundlePackInfo
{
    public ItemInfo Item;
    public string Description;
    public string Warning;
    public string Date;
    public string Summary;

    public int[] SubItems;

    public BundlePackInfo(ItemInfo item)
    {
        Item = item;
        Description = null;
        Warning = null;
        Date = null;
        Summary = null;
        SubItems = null;
    }

    /// <summary>
    /// For None, Id is 0 and IsEnabled is false, but Name dereferences Item and throws
    /// NullReferenceException.
    /// </summary>
    public int Id { get { return (null != Item ? Item.Id : 0); } }
    public bool IsEnabled { get { return (null != Item); } }
    public string Name { get { return Item.Name; } }

    public void BuildDescription(string description, int mb, int dateStart, int dateEnd, int[] subItems)
    {
        Description = description;
        Warning = string.Format(StringTable.Inst[StringTable.ID.ITEMSHOP_006_MB], mb);
        // A start date of zero or less leaves Date empty; otherwise both dates are formatted into
        // the template.
        Date = (0 < dateStart ? string.Format(StringTable.Inst[StringTable.ID.ITEMSHOP_005_DATE], dateStart.ToDateString(), dateEnd.ToDateString()) : string.Empty);
        SubItems = subItems;
    }

    /// <summary>
    /// Purchased means every sub item is owned as either a song or an item; a null list gives false
    /// and an empty list gives true.
    /// </summary>
    public bool CheckPurchased()
    {
        if (null == SubItems)
            return false;

        for (int i = 0, e = SubItems.Length; i < e; ++i)
        {
            int itemId = SubItems[i];
            if (!CGameSystem.IsOwnSong(itemId) && !CGameSystem.IsOwnItem(itemId))
                return false;
        }

        return true;
    }

    private static BundlePackInfo None_;
    public static BundlePackInfo None { get { return None_; } }
}



public struct MusicPackInfo
{
    public ItemInfo Item;
    public string Description;
    public string Warning;

    /// <summary>
    /// Holds four entries when built by the constructor; for the default value it is null, so the
    /// disc accessors need a constructed instance.
    /// </summary>
    private int[] DiscIds;

    public MusicPackInfo(ItemInfo item, int disc1, int disc2, int disc3, int disc4)
    {
        Item = item;
        Description = null;
        Warning = null;

        DiscIds = new int[] { disc1, disc2, disc3, disc4 };
    }

    public int Id { get { return (null != Item ? Item.Id : 0); } }
    public bool IsEnabled { get { return (null != Item); } }
    public string Name { get { return Item.Name; } }

    public int GetDiscId(int idx)
    {
        return DiscIds[idx];
    }
    public DiscInfo GetDiscInfo(int idx)
    {
        // Each disc is looked up in TDM.DiscStock by id; GetDiscName and GetDiscArtist reach the
        // same entry through GetDiscId.
        return TDM.DiscStock[DiscIds[idx]];
    }
    public string GetDiscName(int idx)
    {
        return TDM.DiscStock[GetDiscId(idx)].FullName;
    }
    public string GetDiscArtist(int idx)
    {
        return TDM.DiscStock[GetDiscId(idx)].MusicArtist;
    }
    public int GetDiscCount()
    {
        return DiscIds.Length;
    }

    /// <summary>
    /// Sums each disc's ByteSize into a long; for example, four discs of 30,000,000 bytes give
    /// 120,000,000.
    /// </summary>
    public long CalcByteSize()
    {
        long byteSize = 0;

        for (int i = 0, e = DiscIds.Length; i < e; ++i)
        {
            int discId = DiscIds[i];
            byteSize += TDM.DiscStock[discId].ByteSize;
        }

        return byteSize;
    }

    public void BuildDescription(string description, int mb)
    {
        Description = description;
        Warning = string.Format(StringTable.Inst[StringTable.ID.ITEMSHOP_006_MB], mb);
    }

    /// <summary>
    /// True only when every disc reports IsPurchased; the first unpurchased disc ends the loop.
    /// </summary>
    public bool CheckPurchased()
    {
        for (int i = 0, e = GetDiscCount(); i < e; ++i)
        {
            DiscInfo discInfo = GetDiscInfo(i);
            if (!discInfo.IsPurchased)
                return false;
        }

        return true;
    }

    private static MusicPackInfo None_;
    public static MusicPackInfo None { get { return None_; } }
}



public struct Price
{
    /// <summary>
    /// Amounts are stored as strings: the int and float constructors format with ToString and the
    /// string ones take the text as given. Only the two-value overloads set IsSale and ValueSale.
    /// </summary>
    public TYPE Type;
    public string Value;
    public bool IsSale;
    public string ValueSale;

    /// <summary>
    /// Gives the sale amount when on sale, else the regular one; ToValueString uses it by default.
    /// </summary>
    public string ValueConfirm
    {
        get { return (IsSale ? ValueSale : Value); }
    }

    public Price(TYPE type, int value)
    {
        Type = type;
        Value = value.ToString();
        IsSale = false;
        ValueSale = null;
    }
    public Price(TYPE type, float value)
    {
        Type = type;
        Value = value.ToString();
        IsSale = false;
        ValueSale = null;
    }
    public Price(TYPE type, string value)
    {
        Type = type;
        Value = value;
        IsSale = false;
        ValueSale = null;
    }
    public Price(TYPE type, int value, int valueSale)
    {
        Type = type;
        Value = value.ToString();
        IsSale = true;
        ValueSale = valueSale.ToString();
    }
    public Price(TYPE type, float value, float valueSale)
    {
        Type = type;
        Value = value.ToString();
        IsSale = true;
        ValueSale = valueSale.ToString();
    }
    public Price(TYPE type, string value, string valueSale)
    {
        Type = type;
        Value = value;
        IsSale = true;
        ValueSale = valueSale;
    }

    public static Price Default;
    /// <summary>
    /// One builder is shared by every Price; each method resets it first and returns a fresh
    /// string, so results from earlier calls stay intact.
    /// </summary>
    private static StringBuilder SBPrice = new StringBuilder(64);

    public override string ToString()
    {
        SBPrice.Length = 0;
        // Sale templates receive Value and then ValueSale as format arguments; a type outside the
        // three cases returns an empty string.
        switch (Type)
        {
            case TYPE.MaxPoint:
                if (IsSale)
                    SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_008_PRICE_MAX_SALE], Value, ValueSale);
                else
                    SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_007_PRICE_MAX], Value);
                break;
            case TYPE.QPoint:
                if (IsSale)
                    SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_010_PRICE_Q_SALE], Value, ValueSale);
                else
                    SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_009_PRICE_Q], Value);
                break;
            case TYPE.RealMoney:
                if (IsSale)
                    SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_014_PRICE_KRW_SALE], Value, ValueSale);
                else
                    SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_013_PRICE_KRW], Value);
                break;
        }

        return SBPrice.ToString();
    }

    public string ToValueString()
    {
        return ToValueString(ValueConfirm);
    }
    /// <summary>
    /// Formats any given amount with the non-sale template for this price's type; for example, a
    /// QPoint price given "120" uses the Q template.
    /// </summary>
    public string ToValueString(string value)
    {
        SBPrice.Length = 0;
        switch (Type)
        {
            case TYPE.MaxPoint:
                SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_007_PRICE_MAX], value);
                break;
            case TYPE.QPoint:
                SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_009_PRICE_Q], value);
                break;
            case TYPE.RealMoney:
                SBPrice.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_013_PRICE_KRW], value);
                break;
        }

        return SBPrice.ToString();
    }

    public string ToPointTypeSting()
    {
        switch (Type)
        {
            case TYPE.MaxPoint: return StringTable.Inst[StringTable.ID.PRICE_TYPE_001_MAX];
            case TYPE.QPoint: return StringTable.Inst[StringTable.ID.PRICE_TYPE_002_Q];
            case TYPE.RealMoney: return StringTable.Inst[StringTable.ID.PRICE_TYPE_004_KRW];
            default: return string.Empty;
        }
    }

    public enum TYPE
    {
        MaxPoint,
        QPoint,
        RealMoney,
        MaxNum
    }
}



public struct ProductInfo
{
    public int Id;
    public ItemInfo Item;

    public ProductInfo(int pid, ItemInfo item)
    {
        Id = pid;
        Item = item;
        Item.BindProduct(pid);
    }

    public bool IsEnabled { get { return (0 != Id); } }

    public string Store_product_id { get { return CGameSystem.ToStr(CGameSystem.GetStoreProductID(Item.Id, Id)); } }

    public int Platfrom_product_id { get { return CGameSystem.GetPlatformProductID(Item.Id, Id); } }

    public Price Price
    {
        get
        {
            // Cost order: a positive game-money cost gives a MaxPoint price, else a positive
            // game-cash cost gives QPoint, else the in-app price found by platform product id
            // gives RealMoney. For example, costs 0 and 50 give a QPoint price of "50".
            int gemeMoney = CGameSystem.GetCostGamePoint(Item.Id, Id);
            int gameCash = CGameSystem.GetCostGameCash(Item.Id, Id);
            string cash = "0";

            string platformId;
            if (IsSale)
            {
                string sale = "0";
                // TryGetValue writes null to its out argument when the key is absent, so the "0"
                // initial values do not survive a miss.
                PPResDelegate.m_DicInappSales.TryGetValue((platformId = Platfrom_product_id.ToString()), out sale);

                // In this branch the sale entry is passed as the first value and the game cost as
                // the sale value for point prices; the real-money price passes the regular in-app
                // price first and the sale entry second.
                if (0 < gemeMoney)
                    return new Price(Price.TYPE.MaxPoint, sale, gemeMoney.ToString());
                if (0 < gameCash)
                    return new Price(Price.TYPE.QPoint, sale, gameCash.ToString());

                PPResDelegate.m_DicInapp.TryGetValue(platformId, out cash);
                return new Price(Price.TYPE.RealMoney, cash, sale);
            }
            else
            {
                if (0 < gemeMoney)
                    return new Price(Price.TYPE.MaxPoint, gemeMoney);
                if (0 < gameCash)
                    return new Price(Price.TYPE.QPoint, gameCash);

                PPResDelegate.m_DicInapp.TryGetValue((platformId = Platfrom_product_id.ToString()), out cash);
                return new Price(Price.TYPE.RealMoney, cash);
            }
        }
    }

    public bool IsUnlock
    {
        get
        {
            // Only IsUnlock and IsNew guard against a null Item, logging the product id and
            // returning false; the other flags dereference Item directly.
            if (null == Item)
            {
                UnityEngine.Debug.LogWarning("item is null !!! = " + Id);
                return false;
            }

            return CGameSystem.GetProductIsUnlock(Item.Id, Id);
        }
    }
    public bool IsNew
    {
        get
        {
            if (null == Item)
            {
                UnityEngine.Debug.LogWarning("item is null !!! = " + Id);
                return false;
            }

            return CGameSystem.GetProductIsNew(Item.Id, Id);
        }
    }
    public bool IsHot { get { return CGameSystem.GetProductIsHot(Item.Id, Id); } }
    public bool IsBest { get { return CGameSystem.GetProductIsBest(Item.Id, Id); } }
    /// <summary>
    /// A product is on sale exactly when its platform product id, as a string, is a key of the
    /// in-app sales dictionary; Price checks this first.
    /// </summary>
    public bool IsSale { get { return PPResDelegate.m_DicInappSales.ContainsKey(Platfrom_product_id.ToString()); } }
    public bool IsDisplayorder { get { return CGameSystem.GetProductDisPlayorder(Item.Id, Id); } }
    /// <summary>
    /// Ownership is checked by the item id, not the product id.
    /// </summary>
    public bool IsPurchased { get { return CGameSystem.IsOwnItem(Item.Id); } }

    private static ProductInfo None_;
    public static ProductInfo None { get { return None_; } }
}
