/*
 * Runs a static state machine that buys a shop product and can then download the music it
 * contains. Open stores the product, item, extra parameter and callback in shared static fields,
 * checks ownership and opens a question popup. Popup answers start a store purchase, a point
 * purchase or a server request. An outside owner calls Update regularly, and Update polls
 * CGameSystem.UpdateGS for the current State until a result arrives. Music, music pack and item
 * pack results lead into MusicDownloader, whose state callbacks drive a progress popup fed through
 * DownloadPopupItf. Most paths end in Close, which clears State to None and hands the last state
 * to the caller's callback.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using UnityEngine;
using Procurios.Public;

public sealed partial class TPM
{
    /// <summary>
    /// Set to true only just before the unlock purchase is sent from OpenQuestionPopup_Unlock.
    /// UpdateNetworkProcess reads it to show the unlock success popup instead of the normal one.
    /// Open and Terminate clear it.
    /// </summary>
    private static bool IsPurchaseUnlockItem = false;    //!< 해금도 구매함.

    /// <summary>
    /// One buffer is shared by every message built in this class. Each use first sets Length to 0,
    /// so text from the previous message never leaks into the next one.
    /// </summary>
    private static StringBuilder SB = new StringBuilder(512);
    /// <summary>
    /// This single instance is shared with CommonPopup's download popup. OpenDownloadProcessPopup
    /// writes the name, count and type, UpdateDownloadProcess writes the percent, and Clear runs
    /// before each download so the popup repaints from scratch.
    /// </summary>
    public static MusicDownloadPopupInterface DownloadPopupItf = new MusicDownloadPopupInterface(); //!< 다운로드에 사용될 인터페이스


    //-------------------------------------------------------FLOW

    public static void Open(ProductInfo pi, object extraParam, OnResultCallback callback)
    {
        // An open flow is closed first, so its callback receives its final state before the new
        // product and callback overwrite the shared fields.
        if (IsOpened)
        {
            Close();
        }

        // Guest accounts only get an error popup. Product, Item and Callback are not assigned on
        // this path, so they keep whatever values they held before.
        if (GuestLogin)
        {
            OnException_GuestLogin();
            return;
        }

        // The indicator stays up until the first popup or exception handler of the flow closes it.
        if (!LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Open(true, true);
        }

        // These fields must be set before BuildStrings and CheckPurchased, since both the
        // ownership check and every popup read Product and Item.
        Product = pi;
        Item = pi.Item;
        ExtraParam = extraParam;
        Callback = callback;
        IsPurchaseUnlockItem = false;

        // BuildStrings only loads the string table on the first call, while
        // STR_QUESTION_ITEM_FORMAT is still empty.
        BuildStrings();

        // The ownership result is cached here and read by OpenQuestionPopup to choose between the
        // download path and the buy path.
        IsPurchased = CheckPurchased();

        OpenQuestionPopup();
    }

    public static void Close()
    {
        // Close does nothing when State is already None. Negative exception states still pass this
        // check, so their popups can close the flow and report to the callback.
        if (State != STATE.None)
        {
            if (LoadingIndicator.IsOpened)
            {
                LoadingIndicator.Close();
            }

            // The state and callback are copied before the fields are cleared. The callback
            // therefore sees the final state, and it can call Open again without this method
            // wiping the new flow's fields afterwards.
            STATE state = State;
            OnResultCallback callback = Callback;

            State = STATE.None;
            ExtraParam = null;
            Callback = null;
            IsPurchased = false;

            // The downloader is only shut down when the flow was still downloading. DownloadCancel
            // and DownloadSucceed paths have already finished with it.
            if (state == STATE.DownloadProcess)
            {
                MusicDownloader.Close();
            }

            if (callback != null)
            {
                callback(state);
            }
        }
    }

    /// <summary>
    /// Terminate is a hard reset that, unlike Close, never invokes the callback. It also clears
    /// Product, Item and GuestLogin, which Close leaves in place.
    /// </summary>
    public static void Terminate()
    {
        STATE state = State;

        Product = ProductInfo.None;
        Item = null;
        State = STATE.None;
        ExtraParam = null;
        Callback = null;
        GuestLogin = false;
        IsPurchaseUnlockItem = false;

        if (state == STATE.DownloadProcess)
        {
            MusicDownloader.Close();

            // A download progress popup still on screen is closed immediately, since no download
            // stands behind it any more.
            if (CommonPopup.IsDownloadPopupOpened(DownloadPopupItf))
            {
                CommonPopup.CloseImmediate();
            }
        }
    }

    /// <summary>
    /// Decides ownership by item type. Partner, add-on, note skin, point, unlock and ingame items
    /// always report not purchased, and so do unknown types. Status bar skins are searched in the
    /// owned item list. Packs trust the product flag first and then their table entry, and music
    /// asks DiscStock.
    /// </summary>
    private static bool CheckPurchased()
    {
        switch (Item.Type)
        {
            case ItemInfo.TYPE.Partner:
            case ItemInfo.TYPE.AddOn:
            case ItemInfo.TYPE.NoteSkin:
            case ItemInfo.TYPE.MaxPoint:
            case ItemInfo.TYPE.QPoint:
            case ItemInfo.TYPE.Unlock:
                return false;

            case ItemInfo.TYPE.StatusBarSkin:
                {
                    // This is a linear scan over the owned item indices. For example, owned ids
                    // {3, 7, 12} with Item.Id 7 return true on the second step.
                    for (int i = 0; i < CGameSystem.GetOwnItemSize(); i++)
                    {
                        if (CGameSystem.GetOwnItemIdx(i) == Item.Id)
                        {
                            return true;
                        }
                    }
                }
                return false;

            case ItemInfo.TYPE.MusicPack:
            case ItemInfo.TYPE.ItemPack:
                {
                    if (Product.IsPurchased)
                    {
                        return true;
                    }

                    if (Item.Type == ItemInfo.TYPE.ItemPack)
                    {
                        return TDM.ItemTable.Bundles[Item.Id].CheckPurchased();
                    }

                    if (Item.Type == ItemInfo.TYPE.MusicPack)
                    {
                        return TDM.ItemTable.MusicPacks[Item.Id].CheckPurchased();
                    }
                }
                return false;

            case ItemInfo.TYPE.Music:
                return TDM.DiscStock[Item.Id].IsHaved;

            case ItemInfo.TYPE.Ingame:
                return false;
        }

        return false;
    }

    private static void OpenQuestionPopup()
    {
        // State is set before any branch, so an early exception popup still closes with a non-None
        // state.
        State = STATE.Question;

        // CheckPurchased only returns true for status bar skins, music and the two pack types, so
        // every owned product leaves this method inside this switch.
        if (IsPurchased)
        {
            switch (Item.Type)
            {
                case ItemInfo.TYPE.StatusBarSkin:
                    OnException_Duplicate();
                    return;

                case ItemInfo.TYPE.Music:
                case ItemInfo.TYPE.MusicPack:
                case ItemInfo.TYPE.ItemPack:
                    OpenQuestionPopup_Download();
                    return;
            }
        }
        else
        {
            //!< NOTE 잠금 해제
            if (Product.Item.Level > TDM.My.DJ.Level)
            {
                // An item above the player's DJ level needs an unlock first. For example, item
                // level 20 and DJ level 15 with IsUnlock false sends the unlock request. Update
                // then polls UpdateNetworkProcess_Unlock, which opens the unlock question. Equal
                // levels skip this step.
                if (!Product.IsUnlock)
                {
                    State = STATE.NetworkProcess_Unlock;

                    if (!LoadingIndicator.IsOpened)
                    {
                        LoadingIndicator.Open(true, true);
                    }

                    CGameSystem.Req_GetProductForUnlock(Product.Id);

                    return;
                }
            }

            // Point prices are checked against the balance before any question is shown.
            // ValueConfirm must parse as an int, otherwise int.Parse throws. For example, a price
            // of 500 against a balance of 300 opens the charge popup. Real money prices are not
            // checked here.
            switch (Product.Price.Type)
            {
                case Price.TYPE.MaxPoint:
                    if (int.Parse(Product.Price.ValueConfirm) > TDM.My.Point)
                    {
                        OnException_Cash();
                        return;
                    }
                    break;

                case Price.TYPE.QPoint:
                    if (int.Parse(Product.Price.ValueConfirm) > TDM.My.Cash)
                    {
                        OnException_Cash();
                        return;
                    }
                    break;
            }
        }

        // Items, unlocks, music and upgrades open their question popup right away. Packs first ask
        // the server which of their items the player lacks, and UpdateNetworkProcess_Package later
        // picks the popup.
        switch (Item.Type)
        {
            case ItemInfo.TYPE.Partner:
            case ItemInfo.TYPE.AddOn:
            case ItemInfo.TYPE.NoteSkin:
            case ItemInfo.TYPE.StatusBarSkin:
            case ItemInfo.TYPE.MaxPoint:
            case ItemInfo.TYPE.QPoint:
                OpenQuestionPopup_Item();
                break;
            case ItemInfo.TYPE.Unlock:
                OpenQuestionPopup_Unlock();
                break;
            case ItemInfo.TYPE.MusicPack:
            case ItemInfo.TYPE.ItemPack:
                {
                    // Switching State hands control to UpdateNetworkProcess_Package through Update
                    // until the package list reply arrives.
                    State = STATE.NetworkProcess_Package;

                    if (!LoadingIndicator.IsOpened)
                    {
                        LoadingIndicator.Open(true, true);
                    }

                    //NOTE 서버에서 해당 팩에서 소유하지 않은 아이템들이 넘어옴. (에러처리도 여기서....)
                    CGameSystem.Req_GetPackageItemList(Product.Id);
                }
                break;
            case ItemInfo.TYPE.Music:
                OpenQuestionPopup_Music();
                break;
            case ItemInfo.TYPE.Ingame:
                OpenQuestionPopup_Upgrade();
                break;
            default:
                OnException_Unknown("Unknown Item Type = " + Item.Type);
                break;
        }
    }

    /// <summary>
    /// Confirming starts the purchase for the current price type. Cancelling closes with State
    /// still Question, so the callback receives Question.
    /// </summary>
    private static void OpenQuestionPopup_Item()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        SB.Length = 0;
        var msg = SB.AppendFormat(STR_QUESTION_ITEM_FORMAT, Item.Name, Product.Price.ToValueString()).ToString();
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_ITEM_BUY, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
        {
            if (ret.ok)
            {
                StartNetworkProcess();
            }
            else
            {
                Close();
            }
        });
        #endregion
    }

    /// <summary>
    /// Builds the unlock question from the item level. The unlock price is formatted with the price
    /// text first, and that result is then nested into the button label format.
    /// </summary>
    private static void OpenQuestionPopup_Unlock()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        SB.Length = 0;
        var msg = SB.AppendFormat(STR_QUESTION_UNLOCK_FORMAT, Product.Item.Level).ToString();

        SB.Length = 0;
        string cash = SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_009_PRICE_Q], CGameSystem.GetUnlockItemPrice()).ToString();

        SB.Length = 0;
        string qpoint = SB.AppendFormat(STR_BTN_UNLOCK_PRICE_FORMAT, cash).ToString();
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenTwoBtnAnim(null, msg, true, qpoint, STR_BTN_CLOSE, delegate(CommonPopup.PopupData ret)
        {
            if (ret.ok)
            {
                // The balance is checked again when the button is pressed, against the unlock
                // price from CGameSystem rather than the product price.
                if (CGameSystem.GetUnlockItemPrice() > TDM.My.Cash)
                {
                    OnException_UnlockCash();
                    return;
                }

                State = STATE.NetworkProcess;

                if (!LoadingIndicator.IsOpened)
                {
                    LoadingIndicator.Open(true, true);
                }
                // This flag must be set before the purchase call, because UpdateNetworkProcess
                // uses it to route the success to the unlock popup.
                IsPurchaseUnlockItem = true;
                // The payload is a JSON object with type "UNLOCK" and this product's id, the same
                // shape StartNetworkProcess builds for unlock items.
                string json = string.Empty;
                Hashtable hashTable = new Hashtable();
                hashTable.Add("type", "UNLOCK");
                hashTable.Add("product_id", Product.Id);
                json = JSON.JsonEncode(hashTable);

                // This purchase uses the unlock product's platform id from CGameSystem, not
                // Product.Platfrom_product_id. Its result comes back through PurchaseState in
                // UpdateNetworkProcess.
                PPPlugController.purchaseProductsSingleId(CGameSystem.GetUnlockItemPlatformProductID(), 526, 1, json);
            }
            else
            {
                Close();
            }
        });
        #endregion
    }

    /// <summary>
    /// isOwnSong comes from UpdateNetworkProcess_Package and is true when the player already owns
    /// some, but not all, of the pack's items. If the pack item itself is owned, the player is only
    /// offered a download.
    /// </summary>
    private static void OpenQuestionPopup_pack(bool isOwnSong)
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        bool isItemOwn = CGameSystem.IsOwnItem(Item.Id);

        if (isItemOwn)
        {
            Debug.Log("OpenQuestionPopup_pack1");
            SB.Length = 0;
            string msg = SB.AppendFormat(STR_QUESTION_DOWNLOAD_FORMAT, Item.Name).ToString();
            #region POPUP ASSET 1.2.3
            CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_OK, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
            {
                if (ret.ok)
                {
                    StartDownloadProcess();
                }
                else
                {
                    Close();
                }
            });
            #endregion
        }
        else //아이템 구매 창을 띄운다.
        {
            Debug.Log("OpenQuestionPopup_pack2");
            SB.Length = 0;
            string msg = SB.AppendFormat(STR_QUESTION_ITEM_FORMAT, Item.Name, Product.Price.ToValueString()).ToString();
            #region POPUP ASSET 1.2.3
            CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_ITEM_BUY, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
            {
                if (ret.ok)
                {
                    // When part of the pack is already owned, a second popup asks for confirmation
                    // before the purchase starts. Cancelling either popup closes the flow.
                    if (isOwnSong)
                    {
                        SB.Length = 0;
                        msg = SB.AppendFormat(STR_QUESTION_PACK_DPLICATE_FORMAT).ToString();
                        CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_ITEM_BUY, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret2)
                        {
                            if (ret2.ok)
                            {
                                StartNetworkProcess();
                            }
                            else
                            {
                                Close();
                            }

                        });
                    }
                    else
                    {
                        StartNetworkProcess();
                    }
                }
                else
                {
                    Close();
                }
            });
            #endregion
        }
    }

    /// <summary>
    /// This runs only when CheckPurchased found the disc not owned. The owned item list is scanned
    /// again, and a match there turns the buy prompt into a download prompt.
    /// </summary>
    private static void OpenQuestionPopup_Music()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        bool isItemOwn = false;

        for (int i = 0; i < CGameSystem.GetOwnItemSize(); i++)
        {
            int ownItemId = CGameSystem.GetOwnItemIdx(i);

            if (Item.Id == ownItemId)
            {
                isItemOwn = true;
                break;
            }
        }

        if (isItemOwn)
        {
            SB.Length = 0;
            string msg = SB.AppendFormat(STR_QUESTION_DOWNLOAD_FORMAT, Item.Name).ToString();
            #region POPUP ASSET 1.2.3
            CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_OK, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
            {
                if (ret.ok)
                {
                    StartDownloadProcess();
                }
                else
                {
                    Close();
                }
            });
            #endregion
        }
        else
        {
            SB.Length = 0;
            string msg = SB.AppendFormat(STR_QUESTION_ITEM_FORMAT, Item.Name, Product.Price.ToValueString()).ToString();
            #region POPUP ASSET 1.2.3
            CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_ITEM_BUY, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
            {
                if (ret.ok)
                {
                    StartNetworkProcess();
                }
                else
                {
                    Close();
                }
            });
            #endregion
        }
    }

    /// <summary>
    /// Used for Ingame items. It has the same confirm-or-close shape as OpenQuestionPopup_Item,
    /// with the upgrade message format.
    /// </summary>
    private static void OpenQuestionPopup_Upgrade()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        SB.Length = 0;
        var msg = SB.AppendFormat(STR_QUESTION_UPGRADE_FORMAT, Item.Name, Product.Price.ToValueString()).ToString();
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_ITEM_BUY, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
        {
            if (ret.ok)
            {
                StartNetworkProcess();
            }
            else
            {
                Close();
            }
        });
        #endregion
    }

    /// <summary>
    /// Starts the purchase and leaves State at NetworkProcess, so Update keeps calling
    /// UpdateNetworkProcess until PurchaseState changes.
    /// </summary>
    private static void StartNetworkProcess()
    {
        State = STATE.NetworkProcess;

        if (!LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Open(true, true);
        }

        switch (Product.Price.Type)
        {
            // Real money purchases pass the user id and the price value to CGameSystem before
            // starting the store purchase by Store_product_id.
            case Price.TYPE.RealMoney:
                CGameSystem.SetUserID(CGameSystem.ToStr(CSNSSystem.GetUserID(0)));
                if (Product.Price.Value != null)
                {
                    CGameSystem.SetPrice(Product.Price.Value);
                }
                PPPlugController.purchase(Product.Store_product_id);
                break;
            case Price.TYPE.QPoint:
                string json = string.Empty;
                // The type field is "UNLOCK" only for unlock items and an empty string otherwise.
                // The rest of the payload matches the one built in OpenQuestionPopup_Unlock.
                if (Item.Type == ItemInfo.TYPE.Unlock)
                {
                    Hashtable hashTable = new Hashtable();
                    hashTable.Add("type", "UNLOCK");
                    hashTable.Add("product_id", Product.Id);
                    json = JSON.JsonEncode(hashTable);
                }
                else
                {
                    Hashtable hashTable = new Hashtable();
                    hashTable.Add("type", string.Empty);
                    hashTable.Add("product_id", Product.Id);
                    json = JSON.JsonEncode(hashTable);
                }
                Debug.Log("purchaseProductsSingleId");
                PPPlugController.purchaseProductsSingleId(Product.Platfrom_product_id, 526, 1, json);
                break;
            // A point purchase has no external store result, so PurchaseState is marked successful
            // right away. UpdateNetworkProcess then polls UpdateGS for the server reply to
            // Req_buyItem.
            case Price.TYPE.MaxPoint:
                CGameSystem.Req_buyItem(Product.Id);
                CGameSystem.PurchaseState = CGameSystem.TYPE.SUCCESSED_PURCHASE; //인앱 구매 결과과 마일샵일때는 성공처리
                break;
        }
    }

    /// <summary>
    /// UpdateGS returns -1 while the reply is pending, and the method then polls again on the next
    /// Update. 0 means success. Any code that IsError rejects leaves State unchanged, so polling
    /// continues.
    /// </summary>
    private static void UpdateNetworkProcess_Unlock()
    {
        int errCode = CGameSystem.UpdateGS();

        if (errCode == -1)
        {
            return;
        }

        if (errCode == 0)
        {
            OpenQuestionPopup_Unlock();
        }
        else if (CGameSystem.IsError(errCode)) //네트워크 에러
        {
            OnException_Network(null);
        }
    }

    private static void UpdateNetworkProcess_Package()
    {
        //Item을 구매하기 전에 패키지 아이템 안에 해당 곡을 팔지 모르기 때문에 꼼수를 쓴다.
        int errCode = CGameSystem.UpdateGS();

        if (errCode == -1)
        {
            return;
        }

        if (errCode == 0)
        {
            CGameSystem.OWN_STATE installedItem, installedSong;
            // Both out values describe the package item list returned by Req_GetPackageItemList,
            // one for items and one for songs.
            CGameSystem.IsOwnItemOrSongInPackage(out installedItem, out installedSong);

            // The buy question opens unless both items and songs are OwnAll. For example, items
            // OwnAll with songs None opens it with isOwnSong true, because installedItem is not
            // None. When everything is owned, only the download question is offered.
            if (installedItem != CGameSystem.OWN_STATE.OwnAll || installedSong != CGameSystem.OWN_STATE.OwnAll)
            {
                Debug.Log("OpenQuestionPopup_pack2");

                OpenQuestionPopup_pack(installedItem != CGameSystem.OWN_STATE.None);
            }
            else
            {
                Debug.Log("OpenQuestionPopup_pack3");
                OpenQuestionPopup_Download();
            }
        }
        else if (CGameSystem.IsError(errCode)) //네트워크 에러
        {
            OnException_Network(null);
        }
    }

    private static void UpdateNetworkProcess()
    {
        // Nothing happens until the purchase result arrives in PurchaseState.
        if (CGameSystem.PurchaseState == CGameSystem.TYPE.NONE_PURCHASE)
        {
            return;
        }

        if (CGameSystem.PurchaseState == CGameSystem.TYPE.SUCCESSED_PURCHASE)
        {
            int errCode = CGameSystem.UpdateGS();

            if (errCode == -1)
            {
                return;
            }

            if (errCode == 0)
            {
                // The top bar is refreshed with the new point and cash values, and the item
                // collection is reloaded before any new mark is set.
                if (MainFrame.Inst)
                {
                    MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
                }

                TDM.My.ItemCollection.LoadAll();

                //NOTE 잠금 해제
                if (Product.Item.Level > TDM.My.DJ.Level && IsPurchaseUnlockItem)
                {
                    IsPurchaseUnlockItem = false;
                    OpenSucceedPopup_Unlock();
                    CGameSystem.PurchaseState = CGameSystem.TYPE.NONE_PURCHASE;
                    return;
                }

                IsPurchaseUnlockItem = false;

                switch (Item.Type)
                {
                    case ItemInfo.TYPE.Partner:
                    case ItemInfo.TYPE.AddOn:
                    case ItemInfo.TYPE.NoteSkin:
                    case ItemInfo.TYPE.StatusBarSkin:
                        {
                            TDM.My.ItemCollection.SetNewMark(Item.Id);
                        }
                        break;
                    case ItemInfo.TYPE.MaxPoint:
                    case ItemInfo.TYPE.QPoint:
                        break;
                    case ItemInfo.TYPE.Unlock:
                        break;
                    case ItemInfo.TYPE.MusicPack:
                    case ItemInfo.TYPE.ItemPack:
                        {
                            // After a pack purchase, each entry in the package item list that is
                            // not a song gets a new mark. Songs are handled by the download that
                            // follows.
                            for (int i = 0; i < CGameSystem.GetPackageItemListSize(); i++)
                            {
                                if (!CGameSystem.IsSongInPackageItemList(i))
                                {
                                    TDM.My.ItemCollection.SetNewMark(CGameSystem.GetItemIdxInPackageItemList(i));
                                }
                            }
                        }
                        break;
                    case ItemInfo.TYPE.Music:
                        break;
                    case ItemInfo.TYPE.Ingame:
                        break;
                    default:
                        OnException_Unknown("Unknown Item Type = " + Item.Type);
                        return;
                }

                OpenSucceedPopup();
            }
            else //네트워크 에러
            {
                OnException_Network(null);
            }

            // Resetting PurchaseState stops the next Update from processing the same result again.
            CGameSystem.PurchaseState = CGameSystem.TYPE.NONE_PURCHASE;
        }
        else if (CGameSystem.PurchaseState == CGameSystem.TYPE.FAILED_PURCHASE)	    // 결제 실패
        {
            // The state is cleared before the popup, so the failure is reported only once.
            CGameSystem.PurchaseState = CGameSystem.TYPE.NONE_PURCHASE;

            OnException_Purchased();
        }
    }

    /// <summary>
    /// Marks success, refreshes badges and points, and then opens the success popup for the item
    /// type. Music and pack successes continue straight into the download flow instead of
    /// completing.
    /// </summary>
    private static void OpenSucceedPopup()
    {
        State = STATE.Succeed;

        if (MainFrame.Inst)
        {
            MainFrame.Inst.SubMemuFrame.ResetBadges();
        }

        if (MainFrame.Inst)
        {
            MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
        }

        switch (Item.Type)
        {
            case ItemInfo.TYPE.Partner:
            case ItemInfo.TYPE.AddOn:
            case ItemInfo.TYPE.NoteSkin:
            case ItemInfo.TYPE.StatusBarSkin:
            case ItemInfo.TYPE.MaxPoint:
            case ItemInfo.TYPE.QPoint:
                OpenSucceedPopup_Item();
                break;
            case ItemInfo.TYPE.Unlock:
                OpenSucceedPopup_Unlock();
                break;
            case ItemInfo.TYPE.Music:
            case ItemInfo.TYPE.MusicPack:
            case ItemInfo.TYPE.ItemPack:
                OpenSucceedPopup_Download();
                break;
            case ItemInfo.TYPE.Ingame:
                OpenSucceedPopup_Upgrade();
                break;
            default:
                OnException_Unknown("Unknown Item Type = " + Item.Type);
                break;
        }
    }

    private static void OpenSucceedPopup_Item()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }
        #region POPUP ASSET 1.2.3
        // Pressing OK completes the flow, so the callback receives Complete.
        CommonPopup.OpenOneBtnAnim(null, STR_SUCCEED_ITEM, true, STR_BTN_OK, delegate(CommonPopup.PopupData ret)
        {
            Complete();
        });
        #endregion
    }

    private static void OpenSucceedPopup_Unlock()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }
        #region POPUP ASSET 1.2.3
        // Reached both from UpdateNetworkProcess after a level unlock and from OpenSucceedPopup
        // for unlock items.
        CommonPopup.OpenOneBtnAnim(null, STR_SUCCEED_UNLOCK, true, STR_BTN_OK, delegate(CommonPopup.PopupData ret)
        {
            Complete();
        });
        #endregion
    }

    private static void OpenQuestionPopup_Download()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        #region POPUP ASSET 1.2.3
        // Offered when the content is already owned. Confirming runs StartDownloadProcess, and
        // cancelling closes with State still Question.
        CommonPopup.OpenTwoBtnAnim(null, StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_016_DOWNLOAD_QUESTION], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL], delegate(CommonPopup.PopupData x)
        {
            if (x.ok)
            {
                StartDownloadProcess();
            }
            else
            {
                Close();
            }
        });
        #endregion
    }

    private static void OpenSucceedPopup_Download()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }
        #region POPUP ASSET 1.2.3
        // The only button starts the download, so a purchased song or pack always moves on to
        // downloading.
        CommonPopup.OpenOneBtnAnim(null, STR_SUCCEED_DOWNLOAD, true, STR_BTN_OK, delegate(CommonPopup.PopupData ret)
        {
            StartDownloadProcess();
        });
        #endregion
    }

    private static void OpenSucceedPopup_Upgrade()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenOneBtnAnim(null, STR_SUCCEED_UPGRADE, true, STR_BTN_OK, delegate(CommonPopup.PopupData ret)
        {
            Complete();
        });
        #endregion
    }

    /// <summary>
    /// Collects the discs to download. Music gives one disc, a music pack gives all of its discs,
    /// and an item pack gives only the sub item ids below 1024, looked up in DiscStock. Other types
    /// show the unknown error and return null.
    /// </summary>
    private static FastArray<DiscInfo> MakeDownloadSongList()
    {
        FastArray<DiscInfo> songList = new FastArray<DiscInfo>(32);

        switch (Item.Type)
        {
            case ItemInfo.TYPE.Music:
                {
                    int s1 = Item.Id;
                    songList.Add(TDM.DiscStock[s1]);
                }
                break;
            case ItemInfo.TYPE.MusicPack:
                {
                    int i0 = Item.Id;
                    MusicPackInfo music = TDM.ItemTable.MusicPacks[i0];

                    for (int i1 = 0, count = music.GetDiscCount(); i1 < count; ++i1)
                    {
                        songList.Add(music.GetDiscInfo(i1));
                    }
                }
                break;
            case ItemInfo.TYPE.ItemPack:
                {
                    int i0 = Item.Id;
                    BundlePackInfo bundle = TDM.ItemTable.Bundles[i0];

                    for (int i1 = 0; i1 < bundle.SubItems.Length; i1++)
                    {
                        int i2 = bundle.SubItems[i1];

                        if (1024 <= i2)
                        {
                            continue;
                        }

                        songList.Add(TDM.DiscStock[i2]);
                    }
                }
                break;
            default:
                OnException_Unknown("Unknown Item Type = " + Item.Type);
                return null;
        }

        return songList;
    }

    /// <summary>
    /// Each disc appends its own install entries, so the result can hold more entries than there
    /// are discs. The capacity only reserves room for one entry per disc.
    /// </summary>
    private static FastArray<MusicDownloader.DownloadData> PrepareDownloadProcess(FastArray<DiscInfo> songList)
    {
        FastArray<MusicDownloader.DownloadData> ret = new FastArray<MusicDownloader.DownloadData>(songList.Count);

        for (int i = 0, count = songList.Count; i < count; ++i)
        {
            songList[i].AppendInstall(ret);
        }

        return ret;
    }

    /// <summary>
    /// Returns true only if every disc reports installed. An empty list returns true.
    /// </summary>
    public static bool IsInstalledAll(FastArray<DiscInfo> songList)
    {
        Debug.LogWarning("COUNT = " + songList.Count);

        for (int i = 0, count = songList.Count; i < count; ++i)
        {
            if (!songList[i].IsInstalled)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Asks every disc to uninstall, then checks whether all report uninstalled. It repeats with
    /// 100 ms sleeps on the calling thread until they all do.
    /// </summary>
    public static void FireUninstalledAll(FastArray<DiscInfo> songList)
    {
        Debug.LogWarning("UNINSTALL");
        while (true)
        {
            for (int i = 0, count = songList.Count; i < count; ++i)
            {
                songList[i].Uninstall();
            }

            bool isCompleted = true;

            for (int i = 0, count = songList.Count; i < count; ++i)
            {
                if (!songList[i].IsUninstalled)
                {
                    isCompleted = false;
                    break;
                }
            }

            if (isCompleted)
            {
                break;
            }

            Thread.Sleep(100);
        }
        Debug.LogWarning("UNINSTALL - END");
    }

    public static void StartDownloadProcess()
    {
        FastArray<DiscInfo> songList = MakeDownloadSongList();

        // When everything is already installed, the player is asked before a download starts
        // again. Confirming removes the existing files first, and cancelling closes the flow.
        if (IsInstalledAll(songList))
        {
            string cautionMsg = Item.Type == ItemInfo.TYPE.Music ? STR_DOWNLOAD_RETRY_SINGLE : STR_DOWNLOAD_RETRY_PACK;

            SB.Length = 0;
            string msg = SB.AppendFormat(cautionMsg, Item.Name).ToString();
            #region POPUP ASSET 1.2.3
            CommonPopup.OpenTwoBtn(null, msg, true, STR_BTN_OK, STR_BTN_CANCEL, delegate(CommonPopup.PopupData x)
            {
                if (x.ok)
                {
                    FireUninstalledAll(songList);
                    Debug.LogWarning("FIRE DOWNLOAD");
                    FireDownloadProcess(PrepareDownloadProcess(songList));
                }
                else
                {
                    Close();
                }
            });
            #endregion
        }
        else
        {
            FireDownloadProcess(PrepareDownloadProcess(songList));
        }
    }

    public static void FireDownloadProcess(FastArray<MusicDownloader.DownloadData> downloadList)
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        // State is set before the data alert, so Close and Terminate treat an answer to that alert
        // as part of the download.
        State = STATE.DownloadProcess;

        // Any connection other than a local area network, including none at all, shows the data
        // usage alert first. Cancelling shows the cancel popup and closes with DownloadCancel.
        if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            #region POPUP ASSET 1.2.3
            CommonPopup.OpenTwoBtn
                (
                null
                , StringTable.Inst[StringTable.ID.DATA_MESSAGE_001_DATAALERT]
                , true
                , StringTable.Inst[StringTable.ID.COMMON_MB_001_OK]
                , StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL]
                , delegate(CommonPopup.PopupData x)
                {
                    if (x.ok)
                    {
                        DownloadPopupItf.Clear();
                        OpenDownloadProcessPopup(downloadList);
                    }
                    else
                    {
                        State = STATE.DownloadCancel;

                        CommonPopup.OpenOneBtnEx(0, null, null, STR_DOWNLOAD_CANCEL
                                                , true, true, true
                                                , true, false, STR_BTN_CLOSE, CommonPopup.BUTTON_TYPE.Grey
                        , delegate(CommonPopup.PopupData ret)
                        {
                            Close();
                        });
                    }
                }
                );
            #endregion
        }
        else
        {
            DownloadPopupItf.Clear();
            OpenDownloadProcessPopup(downloadList);
        }
    }

    private static void OpenDownloadProcessPopup(FastArray<MusicDownloader.DownloadData> downloadList)
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        // The downloader reports its progress through this callback. Next starts each file,
        // Completed ends the whole list, and the error states hand over to the exception popups.
        MusicDownloader.Open(downloadList, delegate(MusicDownloader.STATE s)
        {
            switch (s)
            {
                case MusicDownloader.STATE.Next:
                    {
                        MusicDownloader.DownloadData curData = MusicDownloader.DownloadCurrent;
                        DownloadPopupItf.Name = curData.name;
                        DownloadPopupItf.Percent = 0;
                        // Count is shown 1-based. For example, DownloadIdx 0 of 3 files shows 1 of
                        // 3.
                        DownloadPopupItf.Count = MusicDownloader.DownloadIdx + 1;
                        DownloadPopupItf.Max = MusicDownloader.DownloadList.Count;
                        DownloadPopupItf.Type = curData.type;

                        // The popup is opened only once. Later files only change the interface
                        // fields, and the popup redraws when IsRepaint reports a change.
                        if (!CommonPopup.IsDownloadPopupOpened(DownloadPopupItf))
                        {
                            CommonPopup.OpenDownload(0, true, STR_DOWNLOAD_PROCESS, STR_BTN_CANCEL, CommonPopup.BUTTON_TYPE.Grey, DownloadPopupItf
                            , delegate(CommonPopup.PopupData ret)
                            {
                                // The cancel button only asks the downloader to stop. Its Canceled
                                // state then shows the cancel popup and closes the flow.
                                MusicDownloader.Cancel();
                            });
                        }
                    }
                    break;
                case MusicDownloader.STATE.Succeed:
                    break;
                case MusicDownloader.STATE.Completed:
                    {
                        MusicDownloader.Close();
                        State = STATE.DownloadSucceed;
                        #region POPUP ASSET 1.2.3
                        CommonPopup.OpenOneBtnAnim(null, STR_DOWNLOAD_SUCCEED, true, STR_BTN_OK, delegate(CommonPopup.PopupData ret)
                        {
                            Complete();
                        });
                        #endregion
                    }
                    break;
                case MusicDownloader.STATE.Canceled:
                    State = STATE.DownloadCancel;

                    CommonPopup.OpenOneBtnEx(0, null, null, STR_DOWNLOAD_CANCEL
                                            , true, true, true
                                            , true, false, STR_BTN_CLOSE, CommonPopup.BUTTON_TYPE.Grey
                    , delegate(CommonPopup.PopupData ret)
                    {
                        Close();
                    });
                    break;
                case MusicDownloader.STATE.NetworkError:
                    // Retry resumes the downloader without closing the flow. Cancel shuts the
                    // downloader down, and OnException_Network then calls Close.
                    OnException_Network(delegate(bool isRetry)
                    {
                        if (isRetry)
                        {
                            MusicDownloader.Retry();
                        }
                        else
                        {
                            MusicDownloader.Close();
                        }
                    });
                    break;
                case MusicDownloader.STATE.StorageError:
                    {
                        string byteText;
                        // Bytes are turned into whole megabytes by integer division. For example,
                        // 57,000,000 bytes becomes 55664 KB and then 54 MB, and anything under 1
                        // MB shows 0 MB.
                        long byteSize = MusicDownloader.NeedByteSize / 1024 / 1024;
                        byteText = byteSize.ToString() + " MB";
                        MusicDownloader.Close();
                        OnException_Storage(byteText);
                    }
                    break;
                case MusicDownloader.STATE.AlreadyOpenError:
                    Debug.LogError("TPM Logic Error. AlreadyOpenError");
                    break;
            }
        });
    }

    private static void UpdateDownloadProcess()
    {
        if (MusicDownloader.IsOpened)
        {
            // Progress is rounded to a whole percent. For example, 0.456 becomes 46. The field is
            // only written when the value changes.
            int percent = (int)Mathf.Round(MusicDownloader.DownloadProgress * 100f);

            if (DownloadPopupItf.Percent != percent)
            {
                DownloadPopupItf.Percent = percent;
            }
        }
    }

    /// <summary>
    /// Entry point for downloading a prepared list without a purchase. Product is set to None and
    /// Item to null, and the flow goes straight to the download steps, which do not read them.
    /// </summary>
    public static void OpenCustomDownloadProcess(FastArray<MusicDownloader.DownloadData> downloadList, OnResultCallback callback)
    {
        if (IsOpened)
        {
            Close();
        }

        Product = ProductInfo.None;
        Item = null;
        ExtraParam = null;
        Callback = callback;

        BuildStrings();

        FireDownloadProcess(downloadList);
    }

    /// <summary>
    /// Sets Complete before closing, so the callback tells a finished flow apart from a cancelled
    /// one.
    /// </summary>
    private static void Complete()
    {
        State = STATE.Complete;
        Close();
    }

    private static void OnException_UnlockCash()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        State = STATE.Exception_Cash;

        string charge = string.Empty;
        Price price = Product.Price;

        SB.Length = 0;
        // The shortfall is the unlock price minus the cash balance. For example, a price of 300
        // and cash of 120 shows 180 in the price format.
        charge = SB.AppendFormat(StringTable.Inst[StringTable.ID.ITEMSHOP_009_PRICE_Q], CGameSystem.GetUnlockItemPrice() - TDM.My.Cash).ToString();

        SB.Length = 0;
        var msg = SB.AppendFormat(STR_EXCEPTION_CASH_FORMAT, charge).ToString();
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_CHARGE, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
        {
            // Choosing charge sets GoToCash, so the callback receives GoToCash. Otherwise it
            // receives Exception_Cash.
            if (ret.ok)
            {
                State = STATE.GoToCash;
            }

            Close();
        });
        #endregion
    }

    private static void OnException_Cash()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        State = STATE.Exception_Cash;

        SB.Length = 0;

        string charge = string.Empty;
        Price price = Product.Price;

        // For point prices the shortfall is shown in the price's own unit. For example, a MaxPoint
        // price of 500 with 300 points gives "200". Other price types show the price text instead.
        if (price.Type == Price.TYPE.MaxPoint || price.Type == Price.TYPE.QPoint)
        {
            charge = price.ToValueString(
                (int.Parse(price.ValueConfirm) -
                (price.Type == Price.TYPE.MaxPoint ? TDM.My.Point : TDM.My.Cash))
                .ToString());
        }
        else
        {
            charge = price.ToPointTypeSting();
        }

        var msg = SB.AppendFormat(STR_EXCEPTION_CASH_FORMAT, charge).ToString();
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenTwoBtnAnim(null, msg, true, STR_BTN_CHARGE, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
        {
            if (ret.ok)
            {
                State = STATE.GoToCash;
            }

            Close();
        });
        #endregion
    }

    private delegate void OnNetworkRetryCallback(bool isRetry);

    private static void OnException_Network(OnNetworkRetryCallback retryCallback)
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        // Exception states are negative, so IsOpened is false while this popup is shown and Update
        // stops polling. Close still runs, because it only checks for None.
        State = STATE.Exception_Network;

        // With a retry callback, the popup offers retry or cancel, and only cancel closes the
        // flow. Without one, a single button closes it.
        if (retryCallback != null)
        {
            #region POPUP ASSET 1.2.3
            CommonPopup.OpenTwoBtnAnim(null, STR_EXCEPTION_NETWORK, true, STR_BTN_RETRY, STR_BTN_CANCEL, delegate(CommonPopup.PopupData ret)
            {
                if (ret.ok)
                {
                    retryCallback(true);
                }
                else
                {
                    retryCallback(false);
                    Close();
                }
            });
            #endregion
        }
        else
        {
            #region POPUP ASSET 1.2.3
            CommonPopup.OpenOneBtnEx(0, null, null, STR_EXCEPTION_NETWORK
                                    , true, true, true
                                    , true, false, STR_BTN_OK, CommonPopup.BUTTON_TYPE.Grey
            , delegate(CommonPopup.PopupData ret)
            {
                Close();
            });
            #endregion
        }
    }

    private static void OnException_Storage(string byteText)
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        State = STATE.Exception_Storage;

        //exception_storage=기기 저장 공간이 부족 합니다.\n[0041]57MB 용량이 필요 합니다.
        SB.Length = 0;
        // byteText is the megabyte text built from MusicDownloader.NeedByteSize in the
        // StorageError case.
        string msg = SB.AppendFormat(STR_EXCEPTION_STORAGE_FORMAT, byteText).ToString();
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenOneBtnEx(0, null, null, msg
                                , true, true, true
                                , true, false, STR_BTN_OK, CommonPopup.BUTTON_TYPE.Grey
        , delegate(CommonPopup.PopupData ret)
        {
            Close();
        });
        #endregion
    }

    private static void OnException_GuestLogin()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        // Reached from Open before any product field is set. Closing reports Exception_Guestlogin
        // to the callback passed to that call.
        State = STATE.Exception_Guestlogin;
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenOneBtnEx(0, null, null
                                , STR_EXCEPTION_GUESTLOGIN
                                , true, true, true
                                , true, false, STR_BTN_OK, CommonPopup.BUTTON_TYPE.Grey
        , delegate(CommonPopup.PopupData ret)
        {
            Close();
        });
        #endregion
    }

    private static void OnException_Purchased()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        // Shown when the purchase result is FAILED_PURCHASE.
        State = STATE.Exception_Purchased;
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenOneBtnEx(0, null, null
                                , STR_EXCEPTION_PURCHASED
                                , true, true, true
                                , true, false, STR_BTN_OK, CommonPopup.BUTTON_TYPE.Grey
        , delegate(CommonPopup.PopupData ret)
        {
            Close();
        });
        #endregion
    }

    private static void OnException_Duplicate()
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        // Shown only for an already owned status bar skin, the one owned type that has nothing to
        // download.
        State = STATE.Exception_Duplicate;
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenOneBtnEx(0, null, null
                                , STR_EXCEPTION_DUPLICATE
                                , true, true, true, true
                                , false, STR_BTN_OK, CommonPopup.BUTTON_TYPE.Grey
        , delegate(CommonPopup.PopupData ret)
        {
            Close();
        });
        #endregion
    }

    private static void OnException_Unknown(string msg)
    {
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        State = STATE.Exception_Unknown;
        // The detailed message goes only to the log. The player sees the generic unknown error
        // text.
        Debug.LogError(msg);
        #region POPUP ASSET 1.2.3
        CommonPopup.OpenOneBtnEx(0, null, null
                                , STR_EXCEPTION_UNKNOWN
                                , true, true, true, true
                                , false, STR_BTN_OK, CommonPopup.BUTTON_TYPE.Grey
        , delegate(CommonPopup.PopupData ret)
        {
            Close();
        });
        #endregion
    }

    /// <summary>
    /// Update must be called regularly while a flow runs. Only the three network states and the
    /// download state poll here, and every other state waits for a popup callback. Negative
    /// exception states count as not open, so they are skipped.
    /// </summary>
    public static void Update()
    {
        if (!IsOpened)
        {
            return;
        }

        switch (State)
        {
            case STATE.NetworkProcess:
                UpdateNetworkProcess();
                break;
            case STATE.NetworkProcess_Package:
                UpdateNetworkProcess_Package();
                break;
            case STATE.NetworkProcess_Unlock:
                UpdateNetworkProcess_Unlock();
                break;
            case STATE.DownloadProcess:
                UpdateDownloadProcess();
                break;
        }
    }
}
