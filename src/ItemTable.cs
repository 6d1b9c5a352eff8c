/*
 * Builds an in-memory catalogue of items and the products that sell them from data queried through
 * CGameSystem, then attaches names and descriptions from a CSV byte array. Open allocates the
 * dictionaries and the six per-category id lists on first use, or clears them on later calls, and
 * then hands off to Build. Build fills Items and ProductMap, then the category lists, then items
 * not sold as products, then in-game inventory items. BuildDescription runs last because it needs
 * both Items and the category lists to decide which rows become bundle or music pack entries.
 * Close empties everything but keeps it allocated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------------------
/*!
    @class      ItemTable
    @date   11/09/20
*/
//--------------------------------------------------------------------------------
public sealed class ItemTable
{
    /// <summary>
    /// CATEGORY values double as indexes: BundlePack through Point (0 to 5) index
    /// ItemListByCategoryType and E_CATS, and ShopCategoryMaxNum equals IngameBuff (6), the count
    /// of those shop lists. None (-1), IngameBuff and later values have no list.
    /// </summary>
    public enum CATEGORY
    {
        None    = -1,

        BundlePack,
        MusicPack,

        Music,
        Partner,
        NoteAndSkin,
        Point,

        IngameBuff,
        Gift,

        MaxNum,

        ShopCategoryMaxNum = IngameBuff,
    }

    /// <summary>
    /// Column positions in each CSV row read by BuildDescription: id at 0, name at 1, description
    /// at 2 and summary at 3, so the description column comes before the summary column.
    /// </summary>
    public enum BUILD_DESC_IDX
    {
        N_ID    = 0,
        N_NAME,
        N_DESC,
        N_SUMMARY,

        MaxNum
    }

    /// <summary>
    /// Category number of the first shop list; Build queries CGameSystem with 101 for list 0
    /// (BundlePack) and adds one per list, reaching 106 for Point.
    /// </summary>
    public const int N_CATEGORY_START   = 101;
    public const int N_ID_RANGE         = 10000;

    /// <summary>
    /// Entry i names the category of ItemListByCategoryType[i], so BuildDescription turns the index
    /// of the list holding an id into a CATEGORY; it must keep the same order and length as that
    /// array.
    /// </summary>
    public readonly CATEGORY[] E_CATS = new CATEGORY[] //@note 備忘録 Indexの追加/変更時はここの編集も忘れずに
    {
        CATEGORY.BundlePack,
        CATEGORY.MusicPack,

        CATEGORY.Music,
        CATEGORY.Partner,
        CATEGORY.NoteAndSkin,   //see:GetItemsSizeByCategoryをみよ
        CATEGORY.Point,
    };

    //--------------------------------------------------------------------------------
    /*!
        @brief      アイテム一覧
        @parama     void
        @retval     Dictionary<int,ItemInfo>
    */
    //--------------------------------------------------------------------------------
    public Dictionary<int, ItemInfo> Items { get; private set; }

    //--------------------------------------------------------------------------------
    /*!
        @brief      商品一覧
        @parama     void
        @retval     Dictionary<int,ProductInfo>
    */
    //--------------------------------------------------------------------------------
    public Dictionary<int, ProductInfo> ProductMap { get; private set; }

    //--------------------------------------------------------------------------------
    /*!
        @brief      バンドルパック一覧
        @parama     void
        @retval     Dictionary<int,BundlePackInfo>
    */
    //--------------------------------------------------------------------------------
    public Dictionary<int, BundlePackInfo> Bundles { get; private set; }

    //--------------------------------------------------------------------------------
    /*!
        @brief      ミュージックパック一覧
        @parama     void
        @retval     Dictionary<int,MusicPackInfo>
    */
    //--------------------------------------------------------------------------------
    public Dictionary<int, MusicPackInfo> MusicPacks { get; private set; }

    //--------------------------------------------------------------------------------
    /*!
        @brief      ゲーム中で利用できるバフ
        @parama     void
        @retval     FastValueArray<int>
    */
    //--------------------------------------------------------------------------------
    public FastValueArray<int> IngameBuffIds { get; private set; }

    public ItemInfo IngameBuff_Refill { get; private set; }
    public ItemInfo IngameBuff_Antibreak { get; private set; }
    public ItemInfo IngameBuff_FeverPlus { get; private set; }

    public FastValueArray<int> Gifts { get; private set; }

    //--------------------------------------------------------------------------------
    /*!
        @brief      指定した商品を返す。なければdefaultValueを返す
        @parama     int pid 商品id
        @retval     ProductInfo
    */
    //--------------------------------------------------------------------------------
    public ProductInfo GetProductSafe(int pid, ProductInfo defaultValue)
    {
        ProductInfo product;

        // TryGetValue means a missing id never throws; the caller supplies the fallback.
        if (ProductMap.TryGetValue(pid, out product)) {
            return product;
        }

        return defaultValue;
    }

    //--------------------------------------------------------------------------------
    /*!
        @brief      指定したアイテムが入手できる商品を返す。
        @parama     int id アイテムid
        @retval     ProductInfo
    */
    //--------------------------------------------------------------------------------
    public ProductInfo GetSimpleProductByItemId(int id) {
        // Discards the item found by the two-argument overload and keeps only the product.
        ItemInfo item = null;

        return GetSimpleProductByItemId(id, out item);
    }
    public static ProductInfo GetSimpleProductByItemId(long id) { return TDM.ItemTable.GetSimpleProductByItemId((int)id); } // for callers that name the type: the open table

    //--------------------------------------------------------------------------------
    /*!
        @brief      指定したアイテムが入手できる商品を返す。
        @parama     int id アイテムid
        @retval     ProductInfo
    */
    //--------------------------------------------------------------------------------
    public ProductInfo GetSimpleProductByItemId(int id, out ItemInfo item) {
        item = null;
        // Id 0 is treated as no item, as is any id Build did not load; both give ProductInfo.None
        // rather than null.
        if (id == 0 || !Items.TryGetValue(id, out item))
        {
            return ProductInfo.None;
        }

        ProductInfo product;

        // Only the first entry of item.Products is looked up; if that id is not in ProductMap the
        // result is ProductInfo.None.
        if (ProductMap.TryGetValue(item.Products[0], out product))
        {
            return product;
        }

        return ProductInfo.None;
    }

    /// <summary>
    /// One id list per shop category, in E_CATS order, filled by Build from category numbers 101
    /// upward.
    /// </summary>
    public FastValueArray<int>[] ItemListByCategoryType {get; private set;}
    public FastValueArray<int> GetItemListByCategoryType(CATEGORY category) {
        // The category is used directly as an index, so only BundlePack through Point are valid;
        // None, IngameBuff and above fall outside the six lists and throw
        // IndexOutOfRangeException.
        return ItemListByCategoryType[(int)category];
    }

    //--------------------------------------------------------------------------------
    /*!

        @brief      リソース構築
        @parama     csvバイナリデータ
        @retval     void

        @note       csv読み込みの結果
    */
    //--------------------------------------------------------------------------------
    public void Open(byte[] csvFileByte)
    {
        // First call allocates every collection with capacity hints; later calls keep the same
        // instances and only clear them.
        if (Items == null)
        {
            Items = new Dictionary<int, ItemInfo>(512);
            ProductMap = new Dictionary<int, ProductInfo>(512);

            Bundles = new Dictionary<int, BundlePackInfo>(32);
            MusicPacks = new Dictionary<int, MusicPackInfo>(128);

            // 商品カテゴリ用
            ItemListByCategoryType = new FastValueArray<int>[] {
                new FastValueArray<int>(32),
                new FastValueArray<int>(128),
                new FastValueArray<int>(512),
                new FastValueArray<int>(512),
                new FastValueArray<int>(128),
                new FastValueArray<int>(32),
            };
        }
        else
        {
            Close();
        }

        // Build clears again before filling, so the result reflects only this call's sources.
        Build(csvFileByte);
    }

    //--------------------------------------------------------------------------------
    /*!

        @brief      リソース構築
        @parama     バイナリデータ
        @retval     void

        @note       csv読み込みの結果
    */
    //--------------------------------------------------------------------------------
    void Build(byte[] csvFileByte)
    {
        // Every rebuild starts empty; the Dictionary.Add calls below would otherwise throw on ids
        // left from an earlier build.
        Close();

        //! アイテム、商品
        for (int idx = 0, max = CGameSystem.GetItemsSize(); idx < max; ++idx)
        {
            // Ids come from CGameSystem by position; -1 marks a position with no usable id and is
            // skipped with a warning.
            int iid = CGameSystem.GetItemIdxById(idx);
            if (iid == -1)
            {
                Debug.LogWarning("bad logic !!! item id is '-1',,,,,,," + idx);
                continue;
            }

            // アイテム
            ItemInfo item = null;

            // An id seen earlier is logged and skipped together with its products, so the first
            // occurrence wins. If the ItemInfo constructor throws, the item is left out and its
            // products are not read.
            if (Items.ContainsKey(iid) == false)
            {
                try {
                    item = new ItemInfo(iid);
                    Items.Add(iid, item);
                }
                catch (Exception e) {
                    Debug.LogWarning(e);
                    Debug.LogWarning("failed add item = " +iid);
                    continue;   //無視
                }
            }
            else
            {
                Debug.LogWarning("duplicate item = " +iid);
                continue;   //無視
            }

            // 商品
            for (int idp = 0, maxp = CGameSystem.GetProductSizeByItemIdx(iid); idp < maxp; ++idp)
            {
                int pid = CGameSystem.GetProductID(iid, idp);
                if (pid == -1)
                {
                    continue;
                }

                // Each product keeps a reference to its item. ProductMap.Add is not guarded, so a
                // product id repeated across items throws ArgumentException and stops Build.
                ProductInfo product = new ProductInfo(pid,item);
                ProductMap.Add(pid, product);
            }
        }

        // catS walks the category numbers in step with the list index: list 0 reads category 101,
        // list 5 reads category 106.
        int catS = N_CATEGORY_START;

        //! 商品索引初期化
        for (int cat=0, max=ItemListByCategoryType.Length; cat<max; ++cat)
        {
            FastValueArray<int> items = ItemListByCategoryType[cat];

            for (int idx = 0, max2=CGameSystem.GetItemsSizeByCategory(catS); idx < max2; ++idx)
            {
                int iid = CGameSystem.GetItemIdx(catS, idx);
                // This query uses 0, not -1, as its empty marker. Ids here are stored as given and
                // are not checked against Items.
                if (iid == 0)
                {
                    Debug.LogWarning("bad logic !!! item id is '0' (GetItemsSizeByCategory), idx = " + idx + ", category = " + catS);
                    continue;
                }

                items.Add(iid);
            }

            ++catS;
        }

        //! 商品以外のアイテム
        for (int idx = 0, max = CGameSystem.GetUnexposedItemSize(); idx < max; ++idx)
        {
            // These ids join Items with no ProductMap entries; an id already added by the product
            // loop counts as a duplicate and is skipped.
            int iid = CGameSystem.GetUnexposedItemIdx(idx);
            if (iid == -1)
            {
                Debug.LogWarning("bad logic !!! item id is '0'");
                continue;
            }

            // アイテム
            ItemInfo item = null;

            if (Items.ContainsKey(iid) == false)
            {
                try
                {
                    item = new ItemInfo(iid);
                    Items.Add(iid, item);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                    Debug.LogWarning("failed add item = " + iid);
                    continue;   //無視
                }
            }
            else
            {
                Debug.LogWarning("duplicate item = " + iid);
                continue;   //無視
            }
        }


        // インゲームインベントリ
        for (int type = 0, _max = 3; type < _max; ++type)
        {
            // Three inventory types with ten slots each, 30 lookups in all; ids already in Items
            // from earlier loops are logged as duplicates and skipped.
            for (int slot = 0; slot < 10; ++slot)
            {
                int iid = CGameSystem.GetInGameItemItemID(type, slot);
                if (iid == -1)
                {
                    Debug.LogWarning("bad logic !!! item id is '0'");
                    continue;
                }

                // アイテム
                ItemInfo item = null;

                if (Items.ContainsKey(iid) == false)
                {
                    try
                    {
                        item = new ItemInfo(iid);
                        Items.Add(iid, item);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                        Debug.LogWarning("failed add item = " + iid);
                        continue;   //無視
                    }
                }
                else
                {
                    Debug.LogWarning("duplicate item = " + iid);
                    continue;   //無視
                }
            }
    	}

        // Runs after all loops because it needs the finished Items and category lists.
        BuildDescription(csvFileByte);
    }


    void BuildDescription(byte[] csvFileByte)
    {
        // One table is reused for every row; it is cleared before each query-string parse so keys
        // from an earlier row do not carry over.
        var qTable = new Dictionary<string, string>();
        
        CSVParser csv = new CSVParser(csvFileByte);
        string[] csvParam;
        while (null != (csvParam = csv.ReadLine()))
        {
            // int.Parse throws FormatException on a non-numeric id, which aborts the whole pass.
            int iid = int.Parse(csvParam[(int)BUILD_DESC_IDX.N_ID]);

            //!カテゴリの特定
            CATEGORY cat = CATEGORY.None;
            int catIdx = 0;

            bool catExitFlag = false;
            // Linear search over the six lists; the first list containing the id decides its
            // category, and an id in none stays CATEGORY.None.
            for (catIdx = 0; catIdx < ItemListByCategoryType.Length; ++catIdx)
            {
                if (ItemListByCategoryType[catIdx].Contains(iid))
                {
                    catExitFlag = true;
                    break;
                }
            }

            if (catExitFlag) 
            {
                cat = E_CATS[catIdx];
            }

            // 整合性チェック
            if (Items.ContainsKey(iid) == false)
            {
                // Rows for ids that Build did not load are ignored, even if the id sits in a
                // category list.
                continue;
            }

            ItemInfo item = Items[iid];
            string name = csvParam[(int)BUILD_DESC_IDX.N_NAME];
            string summary = csvParam[(int)BUILD_DESC_IDX.N_SUMMARY];
            string desc = csvParam[(int)BUILD_DESC_IDX.N_DESC];

            // 何かしら特別なカテゴリだったら専用処理
            // なければ旧式の処理
            if (cat != CATEGORY.None)
            {
                // バンド
                if (cat == CATEGORY.BundlePack)
                {
                    var bitem = new BundlePackInfo(item);

                    // メモ欄の
                    string _name;
                    string[] _songs;
                    // For bundles the description column is split by UriQuery.ParseSimplyToken
                    // with ',' into a leading name, stored as the bundle's Summary, and song ids,
                    // each later parsed with int.Parse.
                    UriQuery.ParseSimplyToken(desc, out _name, out _songs, ',');
                    bitem.Summary = _name;

                    // クエリ文字列の
                    qTable.Clear();
                    string _summary;
                    // The summary column carries a query string; UriQuery.Parse returns its text
                    // part in _summary and the key-value pairs in qTable.
                    UriQuery.Parse(summary, out _summary, ref qTable);

                    int dates = 0, datee=0;
                    // A "date" value holds two comma-separated numbers: "100,200" gives dates 100
                    // and datee 200. If absent both stay 0; a value with fewer than two parts
                    // throws.
                    if (qTable.TryGetValue("date", out _name))
                    {
                        var buf = _name.Split(',');
                        dates=int.Parse(buf[0]);
                        datee=int.Parse(buf[1]);
                    }

                    // A missing "mb" defaults to 0 for bundles.
                    int mb = qTable.ContainsKey("mb") ? int.Parse(qTable["mb"]) : 0;

                    int[] songs = new int[_songs.Length];
                    for (int i = 0, max = _songs.Length; i < max; ++i) {
                        songs[i] = int.Parse(_songs[i]);
                    }

                    bitem.BuildDescription(_summary, mb, dates, datee, songs);
                    // Packs give the item the summary without its query part, while other
                    // categories get the raw summary column.
                    item.BuildDescription(name, _summary, desc);
                    // Bundles.Add throws ArgumentException if the CSV repeats a bundle id.
                    Bundles.Add(iid, bitem);
                }
                // ミュージックパック
                else if (cat == CATEGORY.MusicPack)
                {
                    // Music pack rows need at least four comma-separated integers in the
                    // description column, passed to the MusicPackInfo constructor in order; fewer
                    // throw IndexOutOfRangeException.
                    string[] param = desc.Split(',');
                    var mitem = new MusicPackInfo(item, int.Parse(param[0]), int.Parse(param[1]), int.Parse(param[2]), int.Parse(param[3]));

                    // クエリ文字列の
                    qTable.Clear();
                    string _summary;
                    UriQuery.Parse(summary, out _summary, ref qTable);


                    // Unlike bundles, "mb" is required here: the indexer throws
                    // KeyNotFoundException when the key is absent.
                    mitem.BuildDescription(_summary, int.Parse(qTable["mb"]));
                    item.BuildDescription(name, _summary, desc);
                    MusicPacks.Add(iid, mitem);
                }
                else
                {
                    // Music, Partner, NoteAndSkin and Point rows get no extra object and are
                    // handled like uncategorised items.
                    item.BuildDescription(name, summary, desc);
                }
            }
            else
            {
                item.BuildDescription(name, summary, desc);
            }
        }
    }


    //--------------------------------------------------------------------------------
    /*!

        @brief      データ解放
        @parama     void
        @retval     void
    */
    //--------------------------------------------------------------------------------
    public void Close()
    {
        // Clears contents but keeps the instances so Open can refill them. This needs a prior
        // Open, since the collections stay null until then.
        Items.Clear();
        ProductMap.Clear();
        Bundles.Clear();
        MusicPacks.Clear();

        for (int i = 0, max = ItemListByCategoryType.Length; i < max; ++i) {
            ItemListByCategoryType[i].Clear();
        }
    }
}
