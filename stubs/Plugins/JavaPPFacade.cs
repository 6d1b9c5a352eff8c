// Stands in for the Java class com.pmangplus.unity3d.PPFacade (the sign-in and billing SDK): signs in the server stand-in's account and answers through UnitySendMessage; every purchase answers unpaid.
using System;
using UnityEngine;

namespace JavaStandIns
{
	/// <summary>com.pmangplus.unity3d.PPFacade: the methods PPPlugController calls. Answers go to the GameObject named at initializePmangPlus (PPResDelegate on "Prototype").</summary>
	public class PPFacade
	{
		const string UNPAID = "{\"error\":{\"code\":\"UNPAID\",\"message\":\"payment was not made\"}}";
		string target = "Prototype";
		int transaction;

		void Answer(string method, string json) { JavaBridge.Send(target, method, json); }
		void Log(string what) { Debug.Log("PPFacade." + what); JavaBridge.Ensure(); }
		// Billing always answers unpaid.
		string Purchase(string failed)
		{
			Answer(failed, UNPAID);
			return string.Empty;
		}

		/// <summary>
		/// Only gameObject is kept; the app id, key, secret and the other settings are ignored in
		/// this stub, while the real SDK uses them to set itself up.
		/// </summary>
		public bool initializePmangPlus(object activity, string gameObject, int appId, string appKey, string appSecret, bool isStandalone, int apiServer, string country, bool adultAuthRequired, string screenOrientation, string logLevel, string pg, string popupBannerType, string gcmSenderId)
		{
			target = gameObject;
			JavaBridge.Configure();
			Log("initializePmangPlus(" + gameObject + ")");
			return true;
		}
		public void initializePurchase(string[] key, string[] value) { Log("initializePurchase"); }
		public void displaySDKVersion(bool display) { Log("displaySDKVersion"); }
		public void setArea(string area) { Log("setArea"); }
		public void setExternalSessionId(string sessionId) { Log("setExternalSessionId(" + sessionId + ")"); }
		public void setExternalSessionId(string platformCode, string sessionId) { Log("setExternalSessionId(" + sessionId + ")"); }

		public void autoLogin() { Answer("didAutoLogIn", JavaBridge.Server("login")); }
		public void openLogin() { Answer("didLogIn", JavaBridge.Server("login")); }
		public void myProfile() { Log("myProfile"); }
		public void openHome(int index) { Log("openHome"); }
		public void openLeaderboard() { Log("openLeaderboard"); }
		public void openLeaderboardDetail(int leaderboardID) { Log("openLeaderboardDetail"); }
		public void openAchievement() { Log("openAchievement"); }
		public void updateMyScore(long score, int leaderboard, string area) { Log("updateMyScore"); }
		public void updateMyAchievement(int achievement) { Log("updateMyAchievement"); }
		public void unlockMyAchievement(int achievement) { Log("unlockMyAchievement"); }
		public void postToFacebook(string message) { Log("postToFacebook"); }
		public void postToTwitter(string message) { Log("postToTwitter"); }
		public void openMessagePosting(int snsType, string message) { Log("openMessagePosting"); }
		public void listAreas(int area) { Log("listAreas"); }
		public void listLeaderboards() { Log("listLeaderboards"); }
		public void friendListFromLeaderboard(int leaderboard, int ev, int period, string area, int start, int size) { Log("friendListFromLeaderboard"); }
		public void fullListFromLeaderboard(int leaderboard, int ev, int period, string area, int start, int size) { Log("fullListFromLeaderboard"); }
		public void listAchievements() { Log("listAchievements"); }
		public void adjoinfriendListFromLeaderboard(int leaderboard, int ev, int period, string area, int size) { Log("adjoinfriendListFromLeaderboard"); }
		public void adjoinfullListFromLeaderboard(int leaderboard, int ev, int period, string area, int size) { Log("adjoinfullListFromLeaderboard"); }

		public void listProducts() { Answer("didListProducts", JavaBridge.Server("products")); }
		public void getProduct(int productId) { Log("getProduct"); }
		public void listProductsByCategory(string category) { Log("listProductsByCategory"); }
		public void listInventoryItems() { Log("listInventoryItems"); }
		public void listInventoryItemsByType(string lifeType) { Log("listInventoryItemsByType"); }
		public void consumeProduct(int productId, int buyId) { Log("consumeProduct"); }
		public string openPurchaseProduct(int productId, string gameAuth) { return Purchase("failedToOpenPurchaseProduct"); }
		public void firstPurchaseOfNonconsumable(int productId) { Answer("failedToFirstPurchaseOfNonconsumable", UNPAID); }
		public void listGameCurrencyProducts() { Answer("didListGameCurrencyProducts", "{\"products\":[]}"); }
		public void getGameCurrencyProduct(int productId) { Log("getGameCurrencyProduct"); }
		public void listGameCurrencyProductsByCategory(string category) { Log("listGameCurrencyProductsByCategory"); }
		public string openPurchaseGameCurrencyProduct(int productId) { return Purchase("failedToOpenPurchaseGameCurrencyProduct"); }

		public string openPurchase(string storeInappId, int productId, string productType, string gameAuth, int memberId) { return Purchase("failedToOpenPurchase"); }
		public string purchaseProductsSingleId(int productId, int accountId, int amount, string gameAuth) { return Purchase("failedToPurchaseProductsSingleId"); }
		public string purchaseProductsMultiId(int[] productIds, int arraySize, int accountId, string gameAuth) { Answer("failedToPurchaseProductsMultiId", UNPAID); return string.Empty; }
		public string purchaseGameCurrencyProduct(int productId, int toMemberId) { return Purchase("failedToPurchaseGameCurrencyProduct"); }
		public void listAccounts() { Answer("didListAccounts", JavaBridge.Server("accounts")); }
		public void listGameCurrencyProductTransactions(int accountId, int start, int size) { Log("listGameCurrencyProductTransactions"); }
		public void deductAccount(int accountId, int cash, int point, int mileage, string reason) { Answer("failedToDeductAccount", UNPAID); }
		public void listTransactions() { Log("listTransactions"); }
		public void getTransaction(string transactionId) { Log("getTransaction"); }
		public void listIncompleteTransactions() { Log("listIncompleteTransactions"); }
		public void completeTransaction(string transactionId, string gameAuth) { Log("completeTransaction"); }
		public void saveValueToStorage(int storageType, string data, string key) { Log("saveValueToStorage"); }
		public void getValueFromStorage(int storageType, int memberId, string key) { Log("getValueFromStorage"); }
		public void listKeysFromStorage(int storageType) { Log("listKeysFromStorage"); }
		public void resetDevice() { Log("resetDevice"); }
		public void listMyAppFriends(int start, int size) { Log("listMyAppFriends"); }
		public void listMembers(int[] memberIds, int arraySize) { Log("listMembers"); }
		public void searchMembers(string query, int field, int start, int size, int appId, bool includeFriends) { Log("searchMembers"); }
		public void showToastBanner(int bannerType) { Log("showToastBanner"); }
		public bool openPromotionBanner(string keyword) { Log("openPromotionBanner(" + keyword + ")"); return false; }
		public bool openPromotionTextBanner(string keyword) { Log("openPromotionTextBanner(" + keyword + ")"); return false; }
		public void listPromotionBanners() { Answer("didListPromotionBanners", "[]"); }
		public void getQuest(int questId) { Log("getQuest"); }
		public void listQuestgroups() { Log("listQuestgroups"); }
		public void listQuests(int questgroupId, string repeatType, string completeType) { Log("listQuests"); }
		public void completeQuest(int questId, string completeType, int amount, string gameAuth) { Log("completeQuest"); }
		public void completeQuests(int[] questIds, int arraySize, string completeType, int amount, string gameAuth) { Log("completeQuests"); }
		public void listNotices(int start, int size) { Log("listNotices"); }
		public void getNotice(int notice) { Log("getNotice"); }
		public void updateToastBannerDisplayState(int state, int bannerType) { Log("updateToastBannerDisplayState"); }
		public void registerProductOfTstore(string tstoreAppId, string productId, string payId, string tid) { Answer("failedToRegisterProductOfTstore", UNPAID); }
		public void registerGameCurrencyProductOfTstore(string tstoreAppId, string productId, string payId, string tid, int toMemberId) { Answer("failedToRegisterGameCurrencyProductOfTstore", UNPAID); }
		public string getGoogleIAPRequestInfoForProduct(int productId, string gameAuth) { return string.Empty; }
		public string getGoogleIAPRequestInfoForGameCurrencyProduct(int productId, int toMemberId) { return string.Empty; }
		public string registerProductOfGooglePlayMarket(string signedData, string signature) { return string.Empty; }
		public void setSessionExtraString(string value) { Log("setSessionExtraString"); }
		public string getGeneratedTransactionID() { return "T" + (++transaction); }
		public void setPurchaseProperties(string transactionId, string gameAuth) { Log("setPurchaseProperties"); }
		public void finishPurchase(string transactionId) { Log("finishPurchase(" + transactionId + ")"); }
		public void purchase(string storeInAppId) { Purchase("failedToPurchase"); }
		public void restoreCompletedPurchases() { Answer("failedToRestoreCompletedPurchases", UNPAID); }
		/// <summary>
		/// Fixed answers in this stub, where on a device these report that device's own Android
		/// version and model.
		/// </summary>
		public string getOsVersion() { return "4.4"; }
		public string getModelName() { return "stand-in"; }
		public void openChangeNickname() { Log("openChangeNickname"); }
		public void setPopupBannerVisible(bool visible) { Log("setPopupBannerVisible"); }
		public void requestAPI(string path, string method, bool accessToken, string jsonParams) { Answer("didRequestAPI", "{\"request\":{\"value\":[]}}"); }
	}
}
