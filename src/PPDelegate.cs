/*
 * Holds a MonoBehaviour whose public virtual methods each take one string and, by default, only
 * write it to the Unity console after a "[Receive: " prefix. The methods come in success and
 * failure pairs, grouped under authentication, friends and ranking, promotion and storage,
 * billing, quests, push, purchases and miscellaneous headers, plus a few with no partner.
 * queryPurchaseProperties is the one exception: it decodes its message as JSON, reads
 * "transaction_id" and hands it to PPPlugController.setPurchaseProperties. The class keeps no
 * fields, so every method works only from its argument. A subclass gets behaviour by overriding,
 * and it loses the default log line, or the purchase-properties reply, unless it calls the base
 * method.
 */
using System.Collections;
using UnityEngine;
using Procurios.Public;

/// <summary>
/// Every member is public, virtual and takes a single string, so subclasses can replace any handler
/// one at a time while the rest keep logging. Anything that reaches these methods by name, as
/// Unity's SendMessage does, needs each name and its one-string signature kept exactly as written,
/// because a rename makes that caller miss the method.
/// </summary>
public class PPDelegate : MonoBehaviour
{
    //Authentication Delegates
    public virtual void didAutoLogIn(string msg)
    {
        // Every plain handler follows this shape: it concatenates the prefix with the raw payload
        // and logs it. It does no parsing, checking or state change. A null msg logs just the
        // prefix, since C# string concatenation treats null as empty.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToAutoLogIn(string msg)
    {
        // Success and failure arrive through separate methods, and nothing here links a pair. A
        // subclass that overrides only didAutoLogIn leaves failures doing nothing but logging.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didLogIn(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToLogIn(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToMerge(string msg)
    {
        // failedToMerge has no did-counterpart in this class, so a successful merge has no handler
        // of its own here.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didLogOut(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToLogOut(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRetrieveMyProfile(string msg)
    {
        // The profile payload is logged as one unparsed string. Any field access belongs in an
        // override, which can decode it the way queryPurchaseProperties does.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRetrieveMyProfile(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didCertifyAdult(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToCertifyAdult(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didChangeFacebookInterlock(string msg)
    {
        // The four interlock-change handlers exist only in a did-form. None of them has a failure
        // method here.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didChangeTwitterInterlock(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didChangeWeiboInterlock(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didChangeKaixinInterlock(string msg)
    {
        Debug.Log("[Receive:" + msg);
    }

    public virtual void didCloseBribevelPlusView(string msg)
    {
        // didCloseBribevelPlusView is another single notification with no paired failure handler.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didUpdateMyScore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToUpdateMyScore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didUpdateMyAchievement(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToUpdateMyAchievement(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didUnlockMyAchievement(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToUnlockMyAchievement(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didPostToFacebook(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToPostToFacebook(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didPostToTwitter(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToPostToTwitter(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didPostMessage(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToPostMessage(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //Friend & Ranking Delegates
    public virtual void didRetrieveChildAreaInfos(string msg)
    {
        // The friend and ranking handlers log their whole payload in one call. A long ranking or
        // member list therefore becomes a single, equally long console line.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRetrieveChildAreaInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRetrieveLeaderboardSpec(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRetrieveLeaderboardSpec(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRetrieveFriendRankingInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRetrieveFriendRankingInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRetrieveFullRankingInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRetrieveFullRankingInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRetrieveAchievementInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRetrieveAchievementInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRetrieveAdjoinFriendRankingInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRetrieveAdjoinFriendRankingInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRetrieveAdjoinFullRankingInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRetrieveAdjoinFullRankingInfos(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListMyAppFriends(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListMyAppFriends(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListMembers(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListMembers(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didSearchMembers(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToSearchMembers(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //Where-to-go Studio Delegates    
    public virtual void didClosePromotionBanner(string msg)
    {
        // didClosePromotionBanner and didResetDevice stand alone. The banner, notice and storage
        // calls that follow each come as a did/failed pair.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didResetDevice(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    public virtual void didListPromotionBanners(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListPromotionBanners(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    public virtual void didListNotices(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListNotices(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    public virtual void didGetNotice(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetNotice(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didSaveValueToStorage(string msg)
    {
        // The base class has no fields, so a saved or fetched storage value passes through only to
        // the log. A subclass must keep it if it is needed later.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToSaveValueToStorage(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didGetValueFromStorage(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetValueFromStorage(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListKeysFromStorage(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListKeysFromStorage(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //Billing Delegates
    public virtual void didListProducts(string msg)
    {
        // The billing handlers share the same log-only default. Overriding one listing method does
        // not change its ByCategory or GameCurrency variants, which are separate methods.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListProducts(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didGetProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListProductsByCategory(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListProductsByCategory(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRegisterProductOfAppleAppStore(string msg)
    {
        // Store registration is split per store and per product kind. There are Apple App Store,
        // Tstore and Google IAP variants, each for ordinary and game-currency products, and each
        // needs its own override.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRegisterProductOfAppleAppStore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListInventoryItems(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListInventoryItems(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListInventoryItemsByType(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListInventoryItemsByType(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListTransactions(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListTransactions(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didConsumeProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToConsumeProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didCancelPurchase(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToCancelPurchase(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didOpenPurchaseProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToOpenPurchaseProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListGameCurrencyProducts(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListGameCurrencyProducts(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didGetGameCurrencyProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetGameCurrencyProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListGameCurrencyProductsByCategory(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListGameCurrencyProductsByCategory(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRegisterGameCurrencyProductOfAppleAppStore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRegisterGameCurrencyProductOfAppleAppStore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didPurchaseGameCurrencyProduct(string msg)
    {
        // The game-currency purchase result is logged whole. Any balance or item update needs an
        // override, because this base keeps nothing.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToPurchaseGameCurrencyProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListInvalidPayinfo(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListInvalidPayinfo(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didValidatePayinfo(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToValidatePayinfo(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didGetPayinfo(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetPayinfo(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didPurchaseProductsSingleId(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToPurchaseProductsSingleId(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didPurchaseProductsMultiId(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToPurchaseProductsMultiId(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListAccounts(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListAccounts(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListGameCurrencyProductTransactions(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListGameCurrencyProductTransactions(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didDeductAccount(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToDeductAccount(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didOpenPurchaseGameCurrencyProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToOpenPurchaseGameCurrencyProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListIncompleteTransactions(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListIncompleteTransactions(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didGetTransaction(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetTransaction(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didCompleteRestoredTransaction(string msg)
    {
        // didCompleteRestoredTransaction has no failed counterpart, unlike didCompleteTransaction
        // just below. Only the success path for restored transactions has a handler.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didCompleteTransaction(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToCompleteTransaction(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRegisterProductOfTstore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRegisterProductOfTstore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRegisterGameCurrencyProductOfTstore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRegisterGameCurrencyProductOfTstore(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didGetGoogleIAPRequestInfoForProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetGoogleIAPRequestInfoForProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didGetGoogleIAPRequestInfoForGameCurrencyProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetGoogleIAPRequestInfoForGameCurrencyProduct(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //Quest Delegates
    public virtual void didGetQuest(string msg)
    {
        // The quest handlers keep the same pair pattern. Single and batch completion
        // (didCompleteQuest and didCompleteQuests) are separate methods with separate overrides.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToGetQuest(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListQuestgroups(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListQuestgroups(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didListQuests(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToListQuests(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didCompleteQuest(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToCompleteQuest(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didCompleteQuests(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToCompleteQuests(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //PushApp Delegates
    public virtual void didRegisterDeviceTokenToPushServer(string msg)
    {
        // Push token registration and unregistration each have their own pair. Overriding one
        // leaves the other three log-only.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRegisterDeviceTokenToPushServer(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didUnregisterDeviceTokenToPushServer(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToUnregisterDeviceTokenToPushServer(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //MyProperty Delegates
    public virtual void didFirstPurchaseOfNonconsumable(string msg)
    {
        // This is the one MyProperty pair, and it logs only.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToFirstPurchaseOfNonconsumable(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //Etc. Delegates    
    public virtual void didOpenPurchase(string msg)
    {
        // didOpenPurchase and its failure partner are separate from didOpenPurchaseProduct and
        // didOpenPurchaseGameCurrencyProduct in the billing section. Each needs its own override.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToOpenPurchase(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didUpdateProfile(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didUpdateNickname(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didPurchase(string msg)
    {
        // didPurchase and failedToPurchase stand apart from the product-specific purchase handlers
        // above, with the same log-only default.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToPurchase(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void queryPurchaseProperties(string msg)
    {
        // This method logs before decoding, so the raw payload still appears in the console if a
        // later step throws. An override that skips base loses both the log and the reply below.
        Debug.Log("[Receive: " + msg);

        // JsonDecode returns an object, and the cast requires it to be a Hashtable. A payload
        // whose top level is not a JSON object makes this cast throw, and the later lines do not
        // run.
        Hashtable response = (Hashtable)JSON.JsonDecode(msg);
        // Hashtable's indexer returns null for a missing key, so an absent "transaction_id" gives
        // a null transactionId instead of an exception. A present but non-string value makes the
        // string cast throw.
        string transactionId = (string)response["transaction_id"];
        // Example: msg {"transaction_id":"T1"} decodes to a Hashtable whose "transaction_id" entry
        // is "T1". This line then calls setPurchaseProperties("T1", string.Empty), replying with
        // the transaction id taken from the message and string.Empty.
        PPPlugController.setPurchaseProperties(transactionId, string.Empty);
    }

    public virtual void incompletePurchase(string msg)
    {
        // incompletePurchase has no pair and only logs. A subclass decides what, if anything, to
        // do with the payload.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRestoreCompletedPurchases(string msg)
    {
        Debug.Log("[Receive: didRestoreCompletedPurchases");
    }

    public virtual void failedToRestoreCompletedPurchases(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //Etc. Delegates
    public virtual void failedToCertifyAdultBribevel(string msg)
    {
        // failedToCertifyAdultBribevel is separate from failedToCertifyAdult in the authentication
        // section. Each needs its own override.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didAccountTransform(string msg)
    {
        // didAccountTransform has no failure partner in this class.
        Debug.Log("[Receive: " + msg);
    }
    
    //Etc. Delegates
    public virtual void failedToUpdateMyFeeling(string msg)
    {
        // The profile-edit failures sit apart from their successes, which are declared under a
        // later header. Override both places to cover each edit completely.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToUpdateProfile(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToUpdateEmail(string msg)
    {
        // failedToUpdateEmail follows the same log-only pattern as the other handlers.
        Debug.Log("[Receive:" + msg);
    }

    public virtual void failedToUpdateNickname(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }
    
    //Etc. Delegates
    public virtual void didUpdateMyFeeling(string msg)
    {
        // These are the success halves of the profile edits whose failures appear above. Together
        // with didUpdateProfile and didUpdateNickname earlier, they complete each pair.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didUpdateEmail(string msg)
    {
        Debug.Log("[Receive: " + msg);
    }

    public virtual void didRequestAPI(string msg)
    {
        // didRequestAPI logs the response string whole. Any decoding of it belongs in an override.
        Debug.Log("[Receive: " + msg);
    }

    public virtual void failedToRequestAPI(string msg)
    {
        // failedToRequestAPI is the last handler, and like the rest it only logs its argument.
        Debug.Log("[Receive: " + msg);
    }
}
