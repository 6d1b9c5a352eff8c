/*
 * Wraps one Java facade object on Android so that game code can call its methods as static C#
 * calls. initializePmangPlus creates the shared ppFacade from the current Unity activity. Every
 * other public method dereferences that object and forwards its arguments to the Java method of
 * the same name, so initialization must come first. Methods typed bool or string return what the
 * Java call returns, and void ones discard any result. Enum arguments are sent as their names,
 * except the storage type and the toast banner state, which are sent as integers.
 */
using UnityEngine;
using System;

public class PPPlugController:MonoBehaviour {
	/// <summary>
	/// Null until initializePmangPlus finds an activity. Once set, it is never cleared in this
	/// class, and it blocks re-initialization.
	/// </summary>
	private static AndroidJavaObject ppFacade = null;

	/// <summary>
	/// Builds 20 uppercase letters from a clock-seeded Random. floor(26 × r + 65) lies in 65..90,
	/// so r = 0.5 gives 78, the letter N. Calls made while DateTime.Now reads the same value get
	/// the same seed and return the same string.
	/// </summary>
	private static string trasactionId() {
		System.Random random = new System.Random((int)DateTime.Now.Ticks);
		string id = string.Empty;
		for (int i = 0; i < 20; i++) {
			char letter = Convert.ToChar(Convert.ToInt32(Math.Floor(26d * random.NextDouble() + 65d)));
			id += letter;
		}
		return id;
	}

	#region Conenction
	
	/// <summary>
	/// Initialize the PPFacade Plugin
	/// </summary>
	public static bool initializePmangPlus(string gameObject, int appId, string appKey, string appSecret, bool isStandalone, int apiServer, Country country, bool adultAuthRequired, ScreenOrientationPP screenOrientation, LogLevel logLevel, PG pg, PopupBannerType popupBannerType, string gcmSenderId) {
		// A second call returns false without touching Java. This holds even when the first Java
		// initialization itself reported false, because ppFacade is assigned before that call.
		if (ppFacade != null) {
			return false;
		}

		// The current activity is read from Unity's player class and handed to Java along with the
		// settings.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

		if (currentActivity != null) {
			ppFacade = new AndroidJavaObject("com.pmangplus.unity3d.PPFacade");
			// The game object name and every setting are passed in order, with enums sent as their
			// names. The Java return value becomes this method's result.
			return ppFacade.Call<bool>("initializePmangPlus",currentActivity,gameObject,appId,appKey,appSecret,isStandalone,apiServer,country.ToString(),adultAuthRequired,screenOrientation.ToString(),logLevel.ToString(),pg.ToString(),popupBannerType.ToString(),gcmSenderId);
		}

		// With no activity, ppFacade stays null, so later calls on this class would throw
		// NullReferenceException.
		return false;
	}

	/// <summary>
	/// Returns true whenever the Java call does not throw. key and value go over as two parallel
	/// arrays.
	/// </summary>
	public static bool initializePurchase(string[] key, string[] value) {
		ppFacade.Call("initializePurchase", key,value);		
		return true;
	}

	public static void displaySDKVersion(bool display) {
		ppFacade.Call("displaySDKVersion",display);
	}

	public static void setArea(string area) {
		ppFacade.Call("setArea",area);
	}

	#endregion
	
	#region Actions
	
	public static void myProfile() {
		ppFacade.Call("myProfile");
	}
	
	public static void autoLogin() {
		ppFacade.Call("autoLogin");
	}
	
	public static void openLogin() {
		ppFacade.Call("openLogin");
	}
	
	public static void openHome(int index) {
		ppFacade.Call("openHome",index);
	}
	
	public static void openLeaderboard() {
		ppFacade.Call("openLeaderboard");
	}
	
	public static void openLeaderboardDetail(int leaderboardID) {
		ppFacade.Call("openLeaderboardDetail",leaderboardID);
	}

	public static void openAchievement() {
		ppFacade.Call("openAchievement");
	}
	
	#endregion	
	
	#region Updates & Unlocks
	
	public static void updateMyScore(long score, int leaderboard, String area) {
		ppFacade.Call("updateMyScore",score,leaderboard,area);
	}
	
	/// <summary>
	/// updateMyAchievement and unlockMyAchievement below both send only the achievement id, each to
	/// its own Java method.
	/// </summary>
	public static void updateMyAchievement(int achievement) {
		ppFacade.Call("updateMyAchievement",achievement);
	}
	
	public static void unlockMyAchievement(int achievement) {
		ppFacade.Call("unlockMyAchievement",achievement);
	}
	
	#endregion
	
	#region SNS
	
	public static void postToFacebook(string message) {
		ppFacade.Call("postToFacebook",message);
	}
	
	public static void postToTwitter(string message) {
		ppFacade.Call("postToTwitter",message);
	}
	
	/// <summary>
	/// sns_type is a plain int forwarded unchanged, unlike the enum-typed arguments elsewhere.
	/// </summary>
	public static void openMessagePosting(int sns_type, string message) {
		ppFacade.Call("openMessagePosting",sns_type,message);
	}
	
	#endregion		
	
	#region Leaderboard
	
	/// <summary>
	/// area is an int here, while the other leaderboard calls take area as a string.
	/// </summary>
	public static void listAreas(int area) {
		ppFacade.Call("listAreas",area);
	}
	
	public static void listLeaderboards() {
		ppFacade.Call("listLeaderboards");
	}
	
	/// <summary>
	/// Takes the same arguments as fullListFromLeaderboard below, in the same order; only the Java
	/// method differs.
	/// </summary>
	public static void friendListFromLeaderboard(int leaderboard, int _event, int period, string area, int start, int size) {
		ppFacade.Call("friendListFromLeaderboard",leaderboard,_event,period,area,start,size);
	}
	
	public static void fullListFromLeaderboard(int leaderboard, int _event, int period, string area, int start, int size) {
		ppFacade.Call("fullListFromLeaderboard",leaderboard,_event,period,area,start,size);
	}
	
	#endregion		
	
	#region Achievements
	
	public static void listAchievements() {
		ppFacade.Call("listAchievements");
	}
	
	/// <summary>
	/// Takes the same arguments as the friend and full list calls, except start.
	/// </summary>
	public static void adjoinfriendListFromLeaderboard(int leaderboard, int _event, int period, string area, int size) {
		ppFacade.Call("adjoinfriendListFromLeaderboard",leaderboard,_event,period,area,size);
	}
	
	public static void adjoinfullListFromLeaderboard(int leaderboard, int _event, int period, string area, int size) {
		ppFacade.Call("adjoinfullListFromLeaderboard",leaderboard,_event,period,area,size);
	}
	#endregion
	
	#region Products
	public static void listProducts()	{
		ppFacade.Call("listProducts");
	}
	
	public static void getProduct(int productId) {
		ppFacade.Call("getProduct", productId);
	}
	
	public static void listProductsByCategory(string productCategory) {
		ppFacade.Call("listProductsByCategory",productCategory);
	}
	
	public static void listInventoryItems() {
		ppFacade.Call("listInventoryItems");
	}
	
	public static void listInventoryItemsByType(string productLifeType) {
		ppFacade.Call("listInventoryItemsByType",productLifeType);
	}
	
	public static void consumeProduct(int productId, int buyId) {
		ppFacade.Call("consumeProduct",productId,buyId);
	}
	
	public static string openPurchaseProduct(int productId, String gameAuth) {
		return ppFacade.Call<string>("openPurchaseProduct", productId, gameAuth);
	}
	
	public static void firstPurchaseOfNonconsumable(int productId) {
		ppFacade.Call("firstPurchaseOfNonconsumable",productId);
	}
	
	#endregion

	#region Game Currency Product
	
	public static void listGameCurrencyProducts() {
		ppFacade.Call("listGameCurrencyProducts");
	}
	
	public static void getGameCurrencyProduct(int productId) {
		ppFacade.Call("getGameCurrencyProduct", productId);
	}
	
	public static void listGameCurrencyProductsByCategory(string productCategory) {
		ppFacade.Call("listGameCurrencyProductsByCategory",productCategory);
	}
	
	public static string openPurchaseGameCurrencyProduct(int productId) {
		return ppFacade.Call<string>("openPurchaseGameCurrencyProduct",productId);
	}

	#endregion
	
	#region Purchase
	
	/// <summary>
	/// All five values, including the store in-app id and the member id, go across in this order.
	/// The Java string result is returned as is.
	/// </summary>
	public static string openPurchase(string storeInappId, int pmangplusProductId, string pmangplusProductType, String pmangplusGameAuth, int memberId) {
		return ppFacade.Call<string>("openPurchase",storeInappId,pmangplusProductId,pmangplusProductType,pmangplusGameAuth,memberId);
	}
	
	public static string purchaseProductsSingleId(int productId, int accountId, int amount, String gameAuth) {
		return ppFacade.Call<string>("purchaseProductsSingleId", productId,accountId,amount,gameAuth);
	}

	/// <summary>
	/// arraySize is sent separately from productIds and is not checked against the array's length
	/// here.
	/// </summary>
	public static string purchaseProductsMultiId(int[] productIds, int arraySize, int accountId, String gameAuth) {
		return ppFacade.Call<string>("purchaseProductsMultiId", productIds,arraySize, accountId,gameAuth);
	}
	
	public static string purchaseGameCurrencyProduct(int productId, int toMemberId) {
		return ppFacade.Call<string>("purchaseGameCurrencyProduct", productId,toMemberId);
	}
	
	public static void listAccounts() {
		ppFacade.Call("listAccounts");
	}
	
	public static void listGameCurrencyProductTransactions(int accountId, int start, int size) {
		ppFacade.Call("listGameCurrencyProductTransactions", accountId, start, size);
	}
	
	public static void deductAccount(int accountId, int cash, int point, int mileage, String reason) {
		ppFacade.Call("deductAccount", accountId, cash, point, mileage, reason);
	}
	
	#endregion
	
	#region Transactions
	
	public static void listTransactions() {
		ppFacade.Call("listTransactions");
	}
	
	public static void getTransaction(String transactionId) {
		ppFacade.Call("getTransaction", transactionId);
	}
	
	public static void listIncompleteTransactions() {
		ppFacade.Call("listIncompleteTransactions");
	}
	
	public static void completeTransaction(String transactionId, String gameAuth) {
		ppFacade.Call("completeTransaction", transactionId, gameAuth);
	}
	
	#endregion
	
	#region Storage
	public static void saveValueToStorage(Storage_Type storageType, String data, String key) {
		// The storage type enum goes across as its integer value rather than its name, unlike the
		// enums in initializePmangPlus.
		ppFacade.Call("saveValueToStorage", (int)storageType, data, key);
	}
	
	/// <summary>
	/// Converts storageType to an integer in the same way as saveValueToStorage.
	/// </summary>
	public static void getValueFromStorage(Storage_Type storageType, int memberId, String key) {
		ppFacade.Call("getValueFromStorage", (int)storageType, memberId, key);
	}
	
	public static void listKeysFromStorage(Storage_Type storageType) {
		ppFacade.Call("listKeysFromStorage", (int)storageType);
	}
	
	#endregion
	
	#region Account
	
	public static void resetDevice() {
		ppFacade.Call("resetDevice");
	}
	
	#endregion
	
	#region Friend & Members
	
	public static void listMyAppFriends(int start, int size) {
		ppFacade.Call("listMyAppFriends", start, size);
	}
	
	/// <summary>
	/// Follows the same array-plus-separate-size pattern as purchaseProductsMultiId, and the count
	/// is not checked here.
	/// </summary>
	public static void listMembers(int[] memberIds, int arraySize) {
		ppFacade.Call("listMembers", memberIds, arraySize);
	}
	
	public static void searchMembers(String query, int field, int start, int size, int appId, bool includeFriends) {
		ppFacade.Call("searchMembers", query, field, start, size, appId, includeFriends);
	}
	
	public static void showToastBanner(int bannerType) {
		ppFacade.Call("showToastBanner", bannerType);
	}
	
	#endregion
	
	#region Banner
	
	/// <summary>
	/// Both banner openers pass the keyword and return the Java method's bool result directly.
	/// </summary>
	public static bool openPromotionBanner(string keyword) {
		return ppFacade.Call<bool>("openPromotionBanner", keyword);
	}

	public static bool openPromotionTextBanner(string keyword) {
		return ppFacade.Call<bool>("openPromotionTextBanner", keyword);
	}

	public static void listPromotionBanners() {
		ppFacade.Call("listPromotionBanners");
	}
	
	#endregion
	

	
	#region Quests & Questgroup
	
	public static void getQuest(int questId) {
		ppFacade.Call("getQuest",questId);
	}
	
	public static void listQuestgroups() {
		ppFacade.Call("listQuestgroups");
	}
	
	/// <summary>
	/// repeatType and completeType are passed as plain strings, with no validation here.
	/// </summary>
	public static void listQuests(int questgroupId, String repeatType, String completeType) {
		ppFacade.Call("listQuests", questgroupId, repeatType, completeType);
	}
	
	public static void completeQuest(int questId, String completeType, int amount, String gameAuth) {
		ppFacade.Call("completeQuest", questId, completeType, amount, gameAuth);
	}
	
	/// <summary>
	/// questIds and arraySize are forwarded as given, with no length check.
	/// </summary>
	public static void completeQuests(int[] questIds, int arraySize, String completeType, int amount, String gameAuth) {
		ppFacade.Call("completeQuests", questIds, arraySize, completeType, amount, gameAuth);
	}
	
	#endregion

	#region Notice
	
	public static void listNotices(int start, int size) {
		ppFacade.Call("listNotices", start, size);
	}
	
	public static void getNotice(int notice) {
		ppFacade.Call("getNotice", notice);
	}
	
	#endregion
	
	#region Toast Banner
	public static void updateToastBannerDisplayState(TOASTBANNER_DISPLAY_STATE state, int bannerType) {
		// The display state enum is sent as an integer, while bannerType is already an int.
		ppFacade.Call("updateToastBannerDisplayState", (int)state, bannerType);
	}
	#endregion
	#region Tstore
	/// <summary>
	/// Four strings, including the app id and the pay id, are forwarded in order. The game currency
	/// variant below adds toMemberId.
	/// </summary>
	public static void registerProductOfTstore(String tstoreAppId, String pmangPlusProductId, String payId, String tid)
	{
		ppFacade.Call ("registerProductOfTstore", tstoreAppId, pmangPlusProductId, payId, tid);
	}

	public static void registerGameCurrencyProductOfTstore(String tstoreAppId, String pmangPlusProductId, String payId, String tid, int toMemberId)
	{
		ppFacade.Call ("registerGameCurrencyProductOfTstore", tstoreAppId, pmangPlusProductId, payId, tid, toMemberId);
	}
	#endregion
	
	#region Google Play Market IAB
	public static string getGoogleIAPRequestInfoForProduct(int productId, string gameAuth) {
		return ppFacade.Call<string>("getGoogleIAPRequestInfoForProduct", productId, gameAuth);
	}
	
	public static string getGoogleIAPRequestInfoForGameCurrencyProduct(int productId, int toMemberId) {
		return ppFacade.Call<string>("getGoogleIAPRequestInfoForGameCurrencyProduct", productId, toMemberId);
	}
	
	/// <summary>
	/// signedData and signature are forwarded without any check here, and the Java string result is
	/// returned unchanged.
	/// </summary>
	public static string registerProductOfGooglePlayMarket(string signedData, string signature) {
		return ppFacade.Call<string>("registerProductOfGooglePlayMarket", signedData, signature);
	}
	
	#endregion
	
	#region 	Direct Purchase
	public static void setSessionExtraString(string value) {
		ppFacade.Call("setSessionExtraString",value);
	}
	
	/// <summary>
	/// The transaction id is produced by the Java method and returned as its string.
	/// </summary>
	public static string getGeneratedTransactionID() {
		return ppFacade.Call<string>("getGeneratedTransactionID");
	}
		
	public static void setPurchaseProperties(String transactionId, String gameAuth) {
		ppFacade.Call("setPurchaseProperties",transactionId,gameAuth);
	}
	
	public static void finishPurchase(String transactionId) {
		ppFacade.Call("finishPurchase",transactionId);
	}
	
	public static void purchase(String storeInAppId) {
		ppFacade.Call("purchase", storeInAppId);
	}

	public static void restoreCompletedPurchases() {
		ppFacade.Call("restoreCompletedPurchases");
	}
	#endregion
	
	#region Device Information
	/// <summary>
	/// Both device queries return the Java strings directly.
	/// </summary>
	public static String getOsVersion() {
		return ppFacade.Call<string>("getOsVersion");
	}
	
	public static String getModelName() {
		return ppFacade.Call<string>("getModelName");
	}
	#endregion
	
	#region Profile
	public static void openChangeNickname() {
		ppFacade.Call("openChangeNickname");
	}
	#endregion

	#region External Session ID
	/// <summary>
	/// Two overloads forward either the session id alone or a platform code and a session id to the
	/// same-named Java method.
	/// </summary>
	public static void setExternalSessionId(string sessionId) {
		ppFacade.Call("setExternalSessionId", sessionId);
	}
	
	public static void setExternalSessionId(string platformCode, string sessionId) {
		ppFacade.Call("setExternalSessionId", platformCode, sessionId);
	}
	#endregion
	
	#region Popup banner
	public static void setPopupBannerVisible(bool visible) {
		ppFacade.Call("setPopupBannerVisible", visible);
	}
	#endregion
	
	#region Request API
	/// <summary>
	/// path, method, the token flag and the JSON parameter string go across unchanged, and no
	/// result comes back here.
	/// </summary>
	public static void requestAPI(string path, string method, bool accessToken, string jsonParams) {
		ppFacade.Call("requestAPI", path, method, accessToken, jsonParams);
	}
	#endregion
}
