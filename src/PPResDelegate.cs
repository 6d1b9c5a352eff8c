/*
 * Responds to platform plugin callbacks, and each success handler sends the next request, so
 * startup runs as one chain: auto-login, purchase setup and product listing, game-currency
 * products, promotion banners, the cross-promotion API request, then the account list, which ends
 * in CGameSystem.PPLoginOK. The IsFirst flag separates that chain from later account refreshes,
 * which call Req_PurchaseInfo instead. Product prices, sale prices, banner keywords and
 * cross-promotions are kept in static collections. Most failures open a retry/close popup: retry
 * repeats the failed call and close quits the app.
 */
using UnityEngine;
using System.Collections;
using Procurios.Public;
using System.Collections.Generic;

public class PPResDelegate : PPDelegate
{
	public static string device_token = string.Empty;

	/// <summary>
	/// Maps product id to its standard price string. The first entry for an id wins and later
	/// duplicates are ignored.
	/// </summary>
	public static Dictionary<string, string> m_DicInapp;

	/// <summary>
	/// Maps product id to its sale price string, only for products whose sale price is non-zero.
	/// </summary>
	public static Dictionary<string, string> m_DicInappSales;

	public static FastValueArray<int> InventoryItems;

	/// <summary>
	/// Receives every keyword of every promotion banner. It is never cleared here, so a repeated
	/// listing appends the keywords again.
	/// </summary>
	public static ArrayList BannerKeywords;

	/// <summary>
	/// Maps cross-promotion name to its numeric id. It is created on first use in didRequestAPI.
	/// </summary>
	public static Dictionary<string, int> CrossPromotions;



	public static string MyRecom_code;


	/// <summary>
	/// True while the startup chain is running. didListAccounts clears it, and after that, account
	/// refreshes and purchase callbacks take the post-login paths.
	/// </summary>
	bool IsFirst = true;


	public override void didAutoLogIn (string msg)
	{

		// Reset so that a repeated auto-login runs the whole chain again and ends in PPLoginOK.
		IsFirst = true;

		// 자동 로그인 성공

		System.Collections.Hashtable data = (Hashtable)JSON.JsonDecode (msg);
		Hashtable extra = (Hashtable)data["extraInfo"];

		// An error inside extraInfo counts as a failed login even though this is the success
		// callback.
		if (extra.ContainsKey ("error"))
		{
			CommonPopup.OpenTwoBtn (null, StringTable.Inst[StringTable.ID.NETWORK_FAILED_001], true,
				StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
				StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
				(_data)=>{
					if(_data.ok){
						PPPlugController.autoLogin();
					}else{
						Application.Quit();
					}
				});
			return;
		}

		Hashtable result = (Hashtable)extra["result"];

		MyRecom_code = result["recom_code"].ToString();

		// Session credentials and the intro server come from the login result, while the nickname
		// and image URL come from CSNSSystem.
		CGameSystem.OnInit(result["API_TOKEN"].ToString(),result["SECRET_KEY"].ToString(),result["SECRET_VER"].ToString(),result["guid"].ToString(),
			CGameSystem.ToStr(CSNSSystem.GetNickName()),CGameSystem.ToStr(CSNSSystem.GetUserImgUrl()),result["INTRO_SERVER"].ToString());

		string[] key = { "involve_server", "public_key" };
		string[] value = { "true", "YOUR_STORE_PUBLIC_KEY" };
		// Purchases are initialized before listProducts, which starts the product part of the
		// chain.
		PPPlugController.initializePurchase(key, value);

		PPPlugController.listProducts ();
	}

	public override void didListProducts (string msg)
	{
		Hashtable data = (Hashtable)JSON.JsonDecode (msg);
		ArrayList products = null;

		// The list may come under "purchase" or "products". With neither key, the product step is
		// skipped and the chain still moves on.
		if(data.ContainsKey("purchase")){
			products = (ArrayList)data ["purchase"];
		}else if (data.ContainsKey ("products")){
			products = (ArrayList)data ["products"];
		}

		if (products == null)
		{
			PPPlugController.listGameCurrencyProducts ();
			return;
		}

		for (int i = 0, iMax = products.Count; i < iMax; i++)
		{
		    Hashtable product = (Hashtable)products[i];

			bool bCheckId = (product.ContainsKey ("product_id"));
			bool bCheckPrice = (product.ContainsKey ("std_price_org"));
			bool bCheckSalePrice = (product.ContainsKey ("sale_price_org"));

			// A product without product_id is stored under the key "NULL", and one without
			// std_price_org gets the price "0".
			object _id = (bCheckId == true) ? product["product_id"] : null;
			object _price = (bCheckPrice == true) ? product["std_price_org"] : null;
			object _saleprice = (bCheckSalePrice == true) ? product["sale_price_org"] : null;

            string inapp_id = (bCheckId == true) ? _id.ToString() : "NULL";
            string price_org = (bCheckPrice == true) ? _price.ToString() : "0";

			// A sale price of "0" means no sale, so only a value such as "900" is stored.
			// int.Parse throws on a non-integer value, and the chain then stops before
			// listGameCurrencyProducts.
			if(bCheckSalePrice == true && _saleprice != null && int.Parse(_saleprice.ToString()) != 0)
			{
				Debug.Log("m_DicInappSales.ContainsKey(inapp_id)" + _saleprice.ToString() + "................." + inapp_id);

				if(!m_DicInappSales.ContainsKey(inapp_id))
				{
					m_DicInappSales.Add(inapp_id,_saleprice.ToString());
				}
			}

            if (!m_DicInapp.ContainsKey(inapp_id))
            {
                m_DicInapp.Add(inapp_id, price_org);
            }
		}

		PPPlugController.listGameCurrencyProducts ();
	}

	/// <summary>
	/// Merges game-currency products into m_DicInapp with the same key and default rules, creating
	/// the dictionary if needed. Ids already listed keep their earlier price.
	/// </summary>
	public override void didListGameCurrencyProducts (string msg)
	{
		Hashtable data = (Hashtable)JSON.JsonDecode (msg);
		ArrayList products = null;

		if(data.ContainsKey("purchase")){
			products = (ArrayList)data ["purchase"];
		}else if (data.ContainsKey ("products")){
			products = (ArrayList)data ["products"];
		}


		if (products == null)
		{
			PPPlugController.listPromotionBanners();
			return;
		}

		if (m_DicInapp == null) {
			m_DicInapp = new Dictionary<string, string> ();
		}
		for (int i = 0, iMax = products.Count; i < iMax; i++)
		{
			Hashtable product = (Hashtable)products[i];

			bool bCheckId = (product.ContainsKey ("product_id"));
			bool bCheckPrice = (product.ContainsKey ("std_price_org"));

			object _id = (bCheckId == true) ? product["product_id"] : null;
			object _price = (bCheckPrice == true) ? product["std_price_org"] : null;

			string inapp_id = (bCheckId == true) ? _id.ToString() : "NULL";
			string price_org = (bCheckPrice == true) ? _price.ToString() : "0";

			if (!m_DicInapp.ContainsKey(inapp_id))
			{
				m_DicInapp.Add(inapp_id, price_org);
			}
		}

		PPPlugController.listPromotionBanners ();
	}

	/// <summary>
	/// Collects banner keywords, then requests the cross-promotion list with the app credentials,
	/// whether or not the banner data decoded as an array.
	/// </summary>
	public override void didListPromotionBanners(string msg)
	{
		base.didListPromotionBanners(msg);

		ArrayList data = JSON.JsonDecode(msg) as ArrayList;

		Hashtable req = new Hashtable();

		req.Add("app_key", "YOUR_APP_KEY");
		req.Add("app_secret", "YOUR_APP_SECRET");

		if (data == null)
		{
			PPPlugController.requestAPI ("/cross_promotion/1/target/553/list", "GET", true, JSON.JsonEncode(req));
			return;
		}

		for (int i = 0, iMax = data.Count; i < iMax; i++)
		{
			Hashtable banner = (Hashtable)data[i];

			 // A banner without a keywords entry yields null and adds nothing.
			 ArrayList keywords = (ArrayList)banner["keywords"];

			if (keywords != null) {
				for (int k = 0,kMax = keywords.Count; k < kMax; k++) {
					BannerKeywords.Add(keywords[k].ToString());
				}
			}
		}

		PPPlugController.requestAPI ("/cross_promotion/1/target/553/list", "GET", true, JSON.JsonEncode(req));
	}

	/// <summary>
	/// A banner failure skips the cross-promotion request and goes straight to the account list.
	/// </summary>
	public override void failedToListPromotionBanners(string msg)
	{
		base.failedToListPromotionBanners(msg);

		PPPlugController.listAccounts ();
	}

	/// <summary>
	/// The raw failure message is written to login_failed_pp.txt under persistentDataPath,
	/// replacing any earlier contents.
	/// </summary>
	public override void failedToAutoLogIn (string msg)
	{
		Debug.LogWarning (msg);
		System.IO.File.WriteAllText(Application.persistentDataPath + "/login_failed_pp.txt", msg);
		CommonPopup.OpenTwoBtn (null, StringTable.Inst[StringTable.ID.NETWORK_FAILED_001], true,
			StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
			StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
			(_data)=>{
				if(_data.ok){
					PPPlugController.autoLogin();
				}else{
					Application.Quit();
				}
			});
	}


	/// <summary>
	/// Unlike didAutoLogIn, this only sets up the session. It reads no recommendation code, starts
	/// no purchase setup or product chain, and ignores an error result without a popup.
	/// </summary>
	public override void didLogIn (string msg)
	{
		Hashtable data = (Hashtable)JSON.JsonDecode (msg);
		Hashtable extra = (Hashtable)data["extraInfo"];

		if (extra.ContainsKey ("error"))
		{
			return;
		}

		Hashtable result = (Hashtable)extra["result"];


		CGameSystem.OnInit(result["API_TOKEN"].ToString(),result["SECRET_KEY"].ToString(),result["SECRET_VER"].ToString(),result["guid"].ToString(),
			CGameSystem.ToStr(CSNSSystem.GetNickName()),CGameSystem.ToStr(CSNSSystem.GetUserImgUrl()),result["INTRO_SERVER"].ToString());
	}


	/// <summary>
	/// Each account overwrites QPoint and member_id, so with several accounts the last one's values
	/// remain. An empty list leaves both unchanged.
	/// </summary>
	public override void didListAccounts (string msg)
	{
		Hashtable data = (Hashtable)JSON.JsonDecode (msg);
		ArrayList items = (ArrayList)data ["accounts"];

		for(int i = 0, iMax = items.Count; i < iMax; i++)
		{
			Hashtable item = (Hashtable)items[i];

			CGameSystem.QPoint = int.Parse(item["amt_total"].ToString());

			CGameSystem.member_id = item["member_id"].ToString();
		}

		// Startup finishes here only once. Later calls, such as those after a purchase, request
		// purchase info instead.
		if(IsFirst){
			IsFirst = false;
			CGameSystem.PPLoginOK();
		}else{
			CGameSystem.Req_PurchaseInfo();
		}
	}

	public override void failedToListAccounts (string msg)
	{
		CommonPopup.OpenTwoBtn (null, StringTable.Inst[StringTable.ID.NETWORK_FAILED_001], true,
		                        StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
		                        StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
		                        (_data)=>{
			if(_data.ok){
				PPPlugController.listAccounts();
			}else{
				Application.Quit();
			}
		});
	}

	/// <summary>
	/// Close only dismisses the popup here; the app does not quit.
	/// </summary>
	public override void failedToLogIn (string msg)
	{
		CommonPopup.OpenTwoBtn (null, StringTable.Inst[StringTable.ID.NETWORK_FAILED_001], true,
		                        StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
		                        StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
		                        (_data)=>{
			if(_data.ok){
				PPPlugController.openLogin();
			}
		});
	}

	/// <summary>
	/// The transaction is recorded and finished before the state check, so it is finished even
	/// during startup or when m_iLogin is not 2.
	/// </summary>
	public override void didPurchase (string msg)
	{
		Hashtable data = (Hashtable)JSON.JsonDecode (msg);
		Hashtable item = (Hashtable)data ["purchase"];

		CGameSystem.SetTransactionID (item ["transaction_id"].ToString ());

		PPPlugController.finishPurchase(item["transaction_id"].ToString());

		// Only after startup, and with m_iLogin equal to 2, does a purchase refresh accounts and
		// set PurchaseState. The refresh then leads to Req_PurchaseInfo because IsFirst is false.
		if(CGameSystem.m_iLogin == 2 && !IsFirst){
			PPPlugController.listAccounts();
			CGameSystem.PurchaseState = CGameSystem.TYPE.SUCCESSED_PURCHASE;
		}

	}

	/// <summary>
	/// Failure handlers in this group only set PurchaseState, under the same condition as the
	/// success handlers.
	/// </summary>
	public override void failedToPurchase (string msg)
	{
		if(CGameSystem.m_iLogin == 2 && !IsFirst){

			CGameSystem.PurchaseState = CGameSystem.TYPE.FAILED_PURCHASE;
		}

	}

	public override void didPurchaseGameCurrencyProduct(string msg)
	{
		if(CGameSystem.m_iLogin == 2 && !IsFirst){
			PPPlugController.listAccounts();
			CGameSystem.PurchaseState = CGameSystem.TYPE.SUCCESSED_PURCHASE;
		}

	}

	public override void failedToPurchaseGameCurrencyProduct(string msg)
	{

		if(CGameSystem.m_iLogin == 2 && !IsFirst){
			CGameSystem.PurchaseState = CGameSystem.TYPE.FAILED_PURCHASE;
		}

	}

	public override void didPurchaseProductsSingleId(string msg)
	{
		if(CGameSystem.m_iLogin == 2 && !IsFirst){
			PPPlugController.listAccounts();
			CGameSystem.PurchaseState = CGameSystem.TYPE.SUCCESSED_PURCHASE;
		}

	}

	public override void failedToPurchaseProductsSingleId(string msg)
	{
		if(CGameSystem.m_iLogin == 2 && !IsFirst){
			CGameSystem.PurchaseState = CGameSystem.TYPE.FAILED_PURCHASE;
		}
	}

	/// <summary>
	/// The response is read as the cross-promotion list under request.value only during startup.
	/// Later API responses go to the base handler only.
	/// </summary>
	public override void didRequestAPI(string msg)
	{
		base.didRequestAPI (msg);

		if(IsFirst){
			if(CrossPromotions == null){
				CrossPromotions = new Dictionary<string, int>();
			}

			Hashtable data = (Hashtable)JSON.JsonDecode(msg);
			Hashtable req = (Hashtable)data["request"];
			ArrayList promotions = (ArrayList)req["value"];
			
			for(int i = 0, iMax = promotions.Count; i < iMax; i++)
			{
				Hashtable promotion = (Hashtable)promotions[i];
				
				// A duplicate name keeps its first id. int.Parse throws on a non-integer id.
				if (!CrossPromotions.ContainsKey(promotion["name"].ToString()))
				{
					CrossPromotions.Add(promotion["name"].ToString(), int.Parse(promotion["id"].ToString()));
				}
			}

			PPPlugController.listAccounts ();
		}
	}

	/// <summary>
	/// During startup, a failed promotion request does not stop login: the chain continues to the
	/// account list.
	/// </summary>
	public override void failedToRequestAPI(string msg)
	{
		base.failedToRequestAPI (msg);

		if (IsFirst) {
			PPPlugController.listAccounts();
		}
	}
}
