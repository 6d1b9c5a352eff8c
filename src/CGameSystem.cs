using UnityEngine;
using System.Collections;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public sealed class CGameSystem
{   
    public static string member_id= string.Empty;
    public static byte m_iLogin;


    #if UNITY_ANDROID
    public const string PluginName = "PlatformSystem";
    #elif UNITY_IPHONE
    public const string PluginName = "Core";
#else
public const string PluginName = "PlatformSystem";
#endif

    #region system message
    public const int RES_SLEEP = -2;
    public const int RES_WAIT = -1;
    public const int RES_OK = 0;

    public const int RES_NOT_ENOUGH_MAX_POINT = 10001;
    public const int RES_NOT_ENOUGH_Q_POINT = 10002;
    public const int RES_NOT_ENOUGH_LEVEL = 10003;
    public const int RES_ERROR_404 = 1;
    public const int RES_ERROR_OFFLINE = 2;
    #endregion

    #region login message
    public const byte LOGIN_WAIT = 1;
    public const byte LOGIN_OK = 2;
    public const byte LOGIN_FAILED = 3;
    #endregion

    public const int IPAD_CASH_ID = 525;
    public const int KAKAO_CASH_ID = 526;

  #region Life Cycle
    [DllImport(PluginName)]
    public static extern int CheckVer();

    [DllImport(PluginName)]
    public static extern void OnInit( string pszArg1, string pszArg2, string pszArg3, string pszArg4, string pszArg5, string pszArg6, string pszArg7);

    [DllImport(PluginName)]
    public static extern void OnDestory();

    [DllImport(PluginName)]
    public static extern int OnUpdate();
    #endregion

    #region Has Login Info
    [DllImport(PluginName)]
    public static extern int GetExp();
    
    public static int QPoint;
    [DllImport(PluginName)]
    public static extern int GetGameMoney();
    
    [DllImport(PluginName)]
    public static extern int GetScore();
    
    [DllImport(PluginName)]
    public static extern int GetLV();

    [DllImport(PluginName)]
    public static extern int GetSlotItem1();

    [DllImport(PluginName)]
    public static extern int GetSlotItem2();

    [DllImport(PluginName)]
    public static extern int GetSlotItem3();

    [DllImport(PluginName)]
    public static extern int GetSlotItem4();

    [DllImport(PluginName)]
    public static extern int GetInGameItem1();

    [DllImport(PluginName)]
    public static extern int GetInGameItem2();

    [DllImport(PluginName)]
    public static extern int GetInGameItem3();
    
    [DllImport(PluginName)]
    public static extern IntPtr GetPUID();
    
    [DllImport(PluginName)]
    public static extern int Req_UpdateMyInfo();
    
    [DllImport(PluginName)]
    public static extern bool IsLvUp();
    #endregion

    #region PT Select
    [DllImport(PluginName)]
    public static extern void SelectSong(int iIdx);

    [DllImport(PluginName)]
    public static extern void SelectPT(int iSignature, int iLine);

    #endregion

    #region PT Result
    [DllImport(PluginName)]
    public static extern int Req_GetSavePlayResult(
                                        int iNone,
                                        int iBreak,
                                        int iMAX1,
                                        int iMAX10,
                                        int iMAX20,
                                        int iMAX30,
                                        int iMAX40,
                                        int iMAX50,
                                        int iMAX60,
                                        int iMAX70,
                                        int iMAX80,
                                        int iMAX90,
                                        int iMAX100,
                                        int iLucky,
                                        int iEffect1,
                                        int iEffect2,
                                        int iEffect3,
                                        int iMaxCombo,
                                        int iFeverCount,
                                        int iRefillCount,
                                        int iAntiBreak
        );

    
    public delegate int CallbackResult(int arg1,
        int arg2,
        int arg3,
        int arg4,
        int arg5,
        int arg6,
        int arg7,
        int arg8,
        int arg9,
        int arg10,
        int arg11,
        int arg12,
        int arg13,
        int arg14,
        int arg15,
        int arg16,
        int arg17,
        int arg18,
        int arg19,
        int arg20,
        int arg21);

    static CallbackResult currentCallResult;
    
    public static int SendPacket(
        CallbackResult c,
        int iNone, 
        int iBreak, 
        int iMAX1,
        int iMAX10,
        int iMAX20,
        int iMAX30,
        int iMAX40,
        int iMAX50,
        int iMAX60,
        int iMAX70,
        int iMAX80,
        int iMAX90,
        int iMAX100,
        int iLucky,
        int iEffect1,
        int iEffect2,
        int iEffect3,
        int iMaxCombo,
        int iFeverCount,
        int iRefillCount,
        int iAntiBreak)
    {
        if (m_iLogin == LOGIN_FAILED)
        {
            PPPlugController.autoLogin();
            m_iLogin = LOGIN_WAIT;
            currentCallResult = c;
        }
        else
        {
            c(iNone,
               iBreak,
                iMAX1,
                iMAX10,
                iMAX20,
                iMAX30,
                iMAX40,
                iMAX50,
                iMAX60,
                iMAX70,
                iMAX80,
                iMAX90,
                iMAX100,
                iLucky,
                iEffect1,
                iEffect2,
                iEffect3,
                iMaxCombo,
                iFeverCount,
                iRefillCount,
                iAntiBreak);
        }

        return 0;
    }
    #endregion
    
    #region Song
    [DllImport(PluginName)]
    public static extern int GetSongInfoSize();

    [DllImport(PluginName)]
    public static extern int GetSongInfo_Idx(int iIdx);

    [DllImport(PluginName)]
    public static extern bool IsOwnSong(int iSongIdx);
    [DllImport(PluginName)]
    public static extern bool IsHaveSong(int iSongIdx);
    [DllImport(PluginName)]
    public static extern bool IsLocked(int iSongIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Name(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Full_Name(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Genre(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Artist_Name(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Album_Category(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Original_Bga_yn(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Loop_Bga_yn(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Composed_by(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Singer(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Feat_by(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Arranged_by(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Visualized_by(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetSongInfo_Cost_GameMoney(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int GetSongInfo_Cost_Cash(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetSongInfo_Flag(int iIdx);
    
    [DllImport(PluginName)]
    public static extern IntPtr GetSongInfo_Status(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetSongInfo_Open_exp(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetSongInfo_Difficulty(int iIdx, int iPtType);
    #endregion

    #region Achievement
    [DllImport(PluginName)]
    public static extern IntPtr GetAchievementInfo_Name(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetAchievementInfo_Obtain_Point(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetAchievementInfo_Img_url(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetAchievementInfo_tier(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetAchievementInfo_Pre_Description(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetAchievementInfo_After_Description(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetAchievementTotal_Count();

    [DllImport(PluginName)]
    public static extern int GetAchievementTotal_Point();

    [DllImport(PluginName)]
    public static extern int IsCompletedAchievement(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetAchievementSize_Result();

    [DllImport(PluginName)]
    public static extern int GetAchievementIdx(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetAchievementCurrentPoint();
    #endregion

    #region Notice
    [DllImport(PluginName)]
    public static extern int GetNoticeInfoSize();

    [DllImport(PluginName)]
    public static extern int GetNoticeInfo_Idx(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetNoticeInfo_Link_Url(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetNoticeInfo_Img_Url(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetNoticeInfo_Content(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetNoticeInfo_News_type(int iIdx);
    #endregion

    #region Result
    [DllImport(PluginName)]
    public static extern bool IsFirstPT_Result();
    
    [DllImport(PluginName)]
    public static extern int GetJudg_Result();
    
    [DllImport(PluginName)]
    public static extern bool IsPreAllcom_Result();
    
    [DllImport(PluginName)]
    public static extern bool IsAllcom_Result();
    
    [DllImport(PluginName)]
    public static extern bool IsPrePerfect_Result();
    
    [DllImport(PluginName)]
    public static extern bool IsPerfect_Result();
    
    [DllImport(PluginName)]
    public static extern int GetScore_Result();
    
    [DllImport(PluginName)]
    public static extern int GetObtain_exp_Result();
    
    [DllImport(PluginName)]
    public static extern int GetObtain_gamemoney_Result();
    
    [DllImport(PluginName)]
    public static extern int GetScore_bonus_Result();
    
    [DllImport(PluginName)]
    public static extern int GetLuck_bonus_Result();

    [DllImport(PluginName)]
    public static extern bool IsNewRecord();
    #endregion

    #region Record
    [DllImport(PluginName)]
    public static extern int Record_GetScore(int iIdx, int iPtType);

    [DllImport(PluginName)]
    public static extern int Record_GetClass(int iIdx, int iPtType);

    [DllImport(PluginName)]
    public static extern bool Record_IsPerfect(int iIdx, int iPtType);

    [DllImport(PluginName)]
    public static extern bool Record_IsAllcombo(int iIdx, int iPtType);
    #endregion

    #region PT
    [DllImport(PluginName)]
    public static extern IntPtr GetPT();
    
    [DllImport(PluginName)]
    public static extern int GetPTSize();

    [DllImport(PluginName)]
    public static extern void EndPT();
    #endregion

    #region Quest
    [DllImport(PluginName)]
    public static extern int GetQuestSize();
    [DllImport(PluginName)]
    public static extern int GetQuestID(int iIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Type(int iIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetQuest_Name(int iIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetQuest_Description(int iIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Order(int iIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Start_date(int iIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_End_date(int iIdx);
    [DllImport(PluginName)]
    public static extern bool GetQuest_Complete_yn(int iIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_MissionSize(int iIdx);
    [DllImport(PluginName)]
    public static extern bool GetQuest_Random_Song_yn(int iQuestIdx, int iMissionIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Mission_Song_Id(int iQuestIdx, int iMissionIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Mission_Signature(int iQuestIdx, int iMissionIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Mission_Line(int iQuestIdx, int iMissionIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Mission_Difficulty(int iQuestIdx, int iMissionIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Mission_Condition_count(int iQuestIdx, int iMissionIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetQuest_Mission_Description(int iQuestIdx, int iMissionIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Mission_Play_count(int iQuestIdx, int iMissionIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_RewardSize(int iIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Reward_type(int iQuestIdx, int iRewardIdx);
    [DllImport(PluginName)]
    public static extern int GetQuest_Reward_value(int iQuestIdx, int iRewardIdx);
    [DllImport(PluginName)]
    public static extern void DeleteQuest(int iIdx);
    #endregion

    #region In-Game Results

    [DllImport(PluginName)]
    public static extern int Req_PlayGame();

    [DllImport(PluginName)]
    public static extern int GetLuckCount();

    [DllImport(PluginName)]
    public static extern float GetFPValue();

    [DllImport(PluginName)]
    public static extern int GetFPCount();

    [DllImport(PluginName)]
    public static extern float GetGRValue();

    [DllImport(PluginName)]
    public static extern int GetGRCount();

    [DllImport(PluginName)]
    public static extern int GetABValue();

    [DllImport(PluginName)]
    public static extern int GetABCount();

    [DllImport(PluginName)]
    public static extern float GetLPValue();

    [DllImport(PluginName)]
    public static extern int GetLPCount();

    [DllImport(PluginName)]
    public static extern float GetRPValue();

    [DllImport(PluginName)]
    public static extern int GetRPCount();
    #endregion

    #region Item
    [DllImport(PluginName)]
    public static extern int GetItemCategotySize();

    [DllImport(PluginName)]
    public static extern int GetItemsSizeByCategory(int iCategoryIdx);

    [DllImport(PluginName)]
    public static extern int GetItemIdx(int iCategoryIdx, int iId);

    [DllImport(PluginName)]
    public static extern int GetProductSizeByItemIdx(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetProductID(int iIdx, int iId);

    [DllImport(PluginName)]
    public static extern int GetPlatformProductID(int iIdx, int iId);

    [DllImport(PluginName)]
    public static extern IntPtr GetStoreProductID(int iIdx, int iId);

    [DllImport(PluginName)]
    public static extern IntPtr GetProductType(int iIdx, int iId);

    [DllImport(PluginName)]
    public static extern int GetCostGamePoint(int iIdx, int iId);

    [DllImport(PluginName)]
    public static extern int GetCostGameCash(int iIdx, int iId);

    [DllImport(PluginName)]
    public static extern int GetPriceType(int iIdx, int iPId);

    [DllImport(PluginName)]
    public static extern bool GetProductIsNew(int iIdx, int iPId);

    [DllImport(PluginName)]
    public static extern bool GetProductIsBest(int iIdx, int iPId);

    [DllImport(PluginName)]
    public static extern bool GetProductIsHot(int iIdx, int iPId);

    [DllImport(PluginName)]
    public static extern bool GetProductIsSale(int iIdx, int iPId);

    [DllImport(PluginName)]
    public static extern bool GetProductDisPlayorder(int iIdx, int iPId);

    [DllImport(PluginName)]
    public static extern bool GetProductIsUnlock(int iIdx, int iPId);



    [DllImport(PluginName)]
    public static extern int GetItemsSize();

    [DllImport(PluginName)]
    public static extern int GetItemIdxById(int iId);
    
    [DllImport(PluginName)]
    public static extern IntPtr GetItemName(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetItemURL_1(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetItemURL_2(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetItemDescription(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetItemRepeatCount(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetItemType(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetItemLimitMinute(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetItemStatus(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetItemBuyLevel(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetItemBuyLimitCount(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetItemBuyLimitType(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetItemEffectType(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int GetItemEffectValue(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int Req_buyItem(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetOwnItemSize();

    [DllImport(PluginName)]
    public static extern int GetOwnItemIdx(int iId);

    [DllImport(PluginName)]
    public static extern int GetOwnItemRepeatCount(int iItemIdx);

    [DllImport(PluginName)]
    public static extern int GetOwnItemOwnCount(int iItemIdx);
    #endregion

    #region InGameItem
    [DllImport(PluginName)]
    public static extern int Req_Redo_HiddenSongMission();

    [DllImport(PluginName)]
    public static extern int Req_UpgradeInGameItem(int iSlotIdx);
    #endregion

    #region Update
    [DllImport(PluginName)]
    public static extern IntPtr GetMainUrl();
    
    [DllImport(PluginName)]
    public static extern int GetResourceListSize();
    
    [DllImport(PluginName)]
    public static extern int GetResourceIdx(int iIdx);
    
    [DllImport(PluginName)]
    public static extern IntPtr GetResourceURL(int iIdx);
    
    [DllImport(PluginName)]
    public static extern IntPtr GetResourceType(int iIdx);
    #endregion

    #region Ranking
    [DllImport(PluginName)]
    public static extern int Req_GetLineTopRank(int iLine, int iStartRank, int iEndRank);

    [DllImport(PluginName)]
    public static extern int GetTotalRankSize();

    [DllImport(PluginName)]
    public static extern int Get3LineRankSize();

    [DllImport(PluginName)]
    public static extern int Get4LineRankSize();

    [DllImport(PluginName)]
    public static extern int GetRankListSize();

    [DllImport(PluginName)]
    public static extern int GetRank(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int GetRankScore(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int GetRankStatus(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int GetRankSlotItem1(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetRankSlotItem2(int iIdx);
    
    [DllImport(PluginName)]
    public static extern IntPtr GetRankNickName(int iIdx);
    
    [DllImport(PluginName)]
    public static extern IntPtr GetRankImgURL(int iIdx);
    
    [DllImport(PluginName)]
    public static extern void RankClear();

    [DllImport(PluginName)]
    public static extern IntPtr GetTopRankDate();

    [DllImport(PluginName)]
    public static extern int GetMyRank();
    
    [DllImport(PluginName)]
    public static extern int GetMyRankScore();
    
    [DllImport(PluginName)]
    public static extern int GetMyRankStatus();
    
    [DllImport(PluginName)]
    public static extern int GetMyRankSlotItem1();

    [DllImport(PluginName)]
    public static extern int GetMyRankSlotItem2();

    [DllImport(PluginName)]
    public static extern int GetFriendsSize();

    [DllImport(PluginName)]
    public static extern IntPtr GetFriendUserID(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetFriendNickName(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetFriendImgURL(int iIdx);

    [DllImport(PluginName)]
    public static extern bool GetFriendIsBlockedMsg(int iIdx);

    [DllImport(PluginName)]
    public static extern bool GetFriendBlock30Days(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetAppFriendsSize();
    
    [DllImport(PluginName)]
    public static extern IntPtr GetAppFriendUserID(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int GetAppFriendLv(int iIdx);
    
    [DllImport(PluginName)]
    public static extern IntPtr GetAppFirendNickName(int iIdx);
    
    [DllImport(PluginName)]
    public static extern IntPtr GetAppFriendImgURL(int iIdx);

    [DllImport(PluginName)]
    public static extern bool GetAppFriendIsBlockedMsg(int iIdx);
    
    [DllImport(PluginName)]
    public static extern bool GetAppFriendBlockedFeed(int iIdx);
    
    [DllImport(PluginName)]
    public static extern bool GetAppFriendTodayMsg(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int GetAppFriendGUID(int iIdx);

    [DllImport(PluginName)]
    public static extern int Req_GetLineScore(int iSongIdx, int iLine);

    [DllImport(PluginName)]
    public static extern int GetLineScoreSize();

    [DllImport(PluginName)]
    public static extern IntPtr GetLineScore_NickName(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetLineScore_PhotoURL(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetLineScore_LV(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetLineScore_Score(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetLineScore_SlotItem1(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetLineScore_SlotItem2(int iIdx);

    [DllImport(PluginName)]
    public static extern bool GetLineScore_IsMe(int iIdx);
    #endregion

    #region Coupon
    [DllImport(PluginName)]
    public static extern bool IsOpenCoupon();

    [DllImport(PluginName)]
    public static extern int Req_UseCoupon(string pszData);

    [DllImport(PluginName)]
    public static extern int GetCouponRewardType();

    [DllImport(PluginName)]
    public static extern int GetCouponRewardValue();
    #endregion

    #region InGame Item
    [DllImport(PluginName)]
    public static extern int GetInGameItemCost(int iInGameItemType, int iNextLv);

    [DllImport(PluginName)]
    public static extern int GetInGameItemItemID(int iInGameItemType, int iLv);

    [DllImport(PluginName)]
    public static extern int GetInGameItemProductID(int iInGameItemType, int iLv);
    #endregion
    #region New SerVer

    [DllImport(PluginName)]
    public static extern int Req_GetSongUrl(int iSongIdx);

    [DllImport(PluginName)]
    public static extern int Req_GetPatternUrl(bool bEarphone);

    [DllImport(PluginName)]
    public static extern int GetSongURLSize();

    [DllImport(PluginName)]
    public static extern IntPtr GetSongURL(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetPatternURL();
    
    #endregion
#region Gift

    [DllImport(PluginName)]
    public static extern int Req_Gift(int iSelectIdx, int iGUID);

    [DllImport(PluginName)]
    public static extern int Req_ReceiveItem(int iMemoID);

    [DllImport(PluginName)]
    public static extern int Req_DeleteMemo(int iMemoID);

    [DllImport(PluginName)]
    public static extern int Req_GetMemoList();

    [DllImport(PluginName)]
    public static extern int GetMemolistSize();

    [DllImport(PluginName)]
    public static extern int GetMemoID(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetSenderGUID(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetSenderNickName(int iIdx);

    [DllImport(PluginName)]
    public static extern IntPtr GetContent(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetMemoType(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetMemoBtnType(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetGiftProductId(int iIdx);

    [DllImport(PluginName)]
    public static extern bool GetMemoAdmin(int iIdx);

    [DllImport(PluginName)]
    public static extern int GetMemoRegDate(int iIdx);

#endregion

    #region Special Item Package
    [DllImport(PluginName)]
    public static extern int Req_SetSlotItem(int iSlotItem1, int iSlotItem2, int iSlotItem3, int iSlotItem4);

    [DllImport(PluginName)]
    public static extern int Req_GetPackageItemList(int iProductID);
    
    [DllImport(PluginName)]
    public static extern int GetPackageItemListSize();

    [DllImport(PluginName)]
    public static extern int GetItemIdxInPackageItemList(int iIdx);

    [DllImport(PluginName)]
    public static extern bool IsSongInPackageItemList(int iIdx);

    public enum OWN_STATE
    {
	    None,
	    OwnPiece,
	    OwnAll,
    };

    public static bool IsOwnItemInPackage(int id)
    {
	    //보유한 아이템 수만큼 반복문...
	    for(int i = 0; i < GetOwnItemSize(); i++)
	    {
		    //해당 패키지 상품의 아이템 Idx가 보유하고 있는 아이템 Idx와 같은게 있다면 true
		    if(GetOwnItemIdx(i) == GetItemIdxInPackageItemList(id))
		    {
			    return true;
		    }
	    }

	    return false;
    }

    public static void IsOwnItemOrSongInPackage(out OWN_STATE outOwnSong, out OWN_STATE outOwnItem )
    {
	    bool bIsOwnSongPiece = true;
	    bool bIsOwnSong = true;
	    
	    bool bIsOwnItemPiece = true;
	    bool bIsOwnItem = true;

	    int iPackageItemSize = GetPackageItemListSize();

	    //들어온 상품이 하나도 없을때...
	    if( iPackageItemSize == 0)
	    {
		    outOwnSong = OWN_STATE.None;
		    outOwnItem = OWN_STATE.None;

		    return;
	    }

	    //패키지 리스트를 다돈다.
	    for(int i = 0; i < iPackageItemSize; i++)
	    {
		    int iItemIdx = GetItemIdxInPackageItemList(i);

		    //Song Type
		    if(IsSongInPackageItemList(i))
			    {
				    if(IsOwnSong(iItemIdx) == false)
				    {
					    bIsOwnSongPiece = false;	
				    }

				    else
				    {
					    bIsOwnSong = false;
				    }
			    }

		    //General Item Type
		    else
		    {
			    ItemInfo pItemType = TDM.ItemTable.Items[ iItemIdx ];

			    if(pItemType.Type == ItemInfo.TYPE.StatusBarSkin)
			    {
				    if(IsOwnItem(iItemIdx) == false)
				    {
					    bIsOwnItemPiece = false;	
				    }

				    else
				    {
					    bIsOwnItem = false;
				    }
			    }
		    }

	    }

	    outOwnSong = bIsOwnSongPiece ? OWN_STATE.OwnAll : ( bIsOwnSong ? OWN_STATE.None : OWN_STATE.OwnPiece ); 
	    outOwnItem = bIsOwnItemPiece ? OWN_STATE.OwnAll : ( bIsOwnItem ? OWN_STATE.None : OWN_STATE.OwnPiece ); 

	    return;
    }

    public static bool IsOwnItem(int id)
    {
	    //보유한 아이템 수만큼 반복문...
	    for(int i = 0; i < GetOwnItemSize(); i++)
	    {
		    int iOwnitemIdx = GetOwnItemIdx(i);

		    //해당 패키지 상품의 아이템 Idx가 보유하고 있는 아이템 Idx와 같은게 있다면 true
		    if( id == iOwnitemIdx )
		    {
			      return true;   
		    }

	    }

	    return false;
    }

    #endregion

    #region HiddenSongMission

    [DllImport(PluginName)]
    public static extern int Req_InviteFriend(int iUserIDIdx, int iProductID);

    [DllImport(PluginName)]
    public static extern int Req_GetInviteList();

    [DllImport(PluginName)]
    public static extern int GetInviteTotalCount();

    [DllImport(PluginName)]
    public static extern int GetInviteTodayCount();

    [DllImport(PluginName)]
    public static extern int Req_GetSendGiftStatus();
    
    [DllImport(PluginName)]
    public static extern int Req_DoHiddenSongMission(int iType);
    
    [DllImport(PluginName)]
    public static extern int HiddenSongMissionSize();
    
    [DllImport(PluginName)]
    public static extern int HiddenSongMissionType(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int HiddenSongMissionSongIdx(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int HiddenSongMissionTargetCount(int iIdx);
    
    [DllImport(PluginName)]
    public static extern int HiddenSongMissionOwnCount(int iIdx);

    [DllImport(PluginName)]
    public static extern bool IsClearHiddenSongMission(int iIdx);

    #endregion

    #region 이벤트 코인 보상(광고 시청서버)

    [DllImport(PluginName)]
    public static extern int GetEventRewardProductId();
    #endregion

    [DllImport(PluginName)]
    public static extern int GetMyTotalRank();

    [DllImport(PluginName)]
    public static extern int GetMyTotalStatus();
    
    [DllImport(PluginName)]
    public static extern int GetMyTotalScore();

    #region ProductForUnlockSong
    
    [DllImport(PluginName)]
    public static extern int Req_GetProductForUnlock(int iProductId);

    [DllImport(PluginName)]
    public static extern IntPtr GetUnlockItemName();
    
    [DllImport(PluginName)]
    public static extern IntPtr GetUnlockItemURL_1();
    
    [DllImport(PluginName)]
    public static extern IntPtr GetUnlockItemURL_2();
    
    [DllImport(PluginName)]
    public static extern IntPtr GetUnlockItemDescription();
    
    [DllImport(PluginName)]
    public static extern int GetUnlockItemRepeatCount();
    
    [DllImport(PluginName)]
    public static extern int GetUnlockItemType();
    
    [DllImport(PluginName)]
    public static extern int GetUnlockItemLimitMinute();
    
    [DllImport(PluginName)]
    public static extern IntPtr GetUnlockItemStatus();

    [DllImport(PluginName)]
    public static extern int GetUnlockItemBuyLevel();

    [DllImport(PluginName)]
    public static extern int GetUnlockItemBuyLimitCount();

    [DllImport(PluginName)]
    public static extern IntPtr GetUnlockItemBuyLimitType();

    [DllImport(PluginName)]
    public static extern int GetUnlockItemPlatformProductID();

    [DllImport(PluginName)]
    public static extern int GetUnlockItemProductID();
    
    [DllImport(PluginName)]
    public static extern int GetUnlockItemItemID();

    [DllImport(PluginName)]
    public static extern int GetUnlockItemPrice();

    #endregion

    [DllImport(PluginName)]
    public static extern int Req_FeedFriend();

    [DllImport(PluginName)]
    public static extern int Req_SetFeedYn(bool bFeed);

    [DllImport(PluginName)]
    public static extern int Req_Signout();

    #region Recommend
    [DllImport(PluginName)]
    public static extern int Req_GetOwnRecomInfo();
    
    [DllImport(PluginName)]
    public static extern bool IsRecommend();

    [DllImport(PluginName)]
    public static extern int GetCurrentRecommendCount();

    [DllImport(PluginName)]
    public static extern int GetMaxRecommendCount();

    [DllImport(PluginName)]
    public static extern bool IsRecommendReward();

    [DllImport(PluginName)]
    public static extern int GetRecommendRewardProduct();

    [DllImport(PluginName)]
    public static extern int Req_InsertRecomCode(string pszCode);

    [DllImport(PluginName)]
    public static extern bool IsInsert();

    [DllImport(PluginName)]
    public static extern int RewardProductID();

    [DllImport(PluginName)]
    public static extern int Req_SetRecomRewardAlert();

    #endregion

    #region NewJapanUI

    #region UnexposedItemInfo

    [DllImport(PluginName)]
    public static extern int GetUnexposedItemSize();
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedProductIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemName(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemURL_1(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemURL_2(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemDescription(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemRepeatCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemLimitMinute(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemStatus(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemBuyLevel(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemBuyLimitCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemBuyLimitType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedProductIdxByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemNameByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemURL_1ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemURL_2ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemDescriptionByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemRepeatCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemTypeByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemLimitMinuteByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemStatusByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemBuyLevelByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetUnexposedItemBuyLimitCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetUnexposedItemBuyLimitTypeByItemIdx(int iItemIdx);
    #endregion

    #region GIFItemInfo

    [DllImport(PluginName)]
    public static extern int GetGIFItemSize();
    [DllImport(PluginName)]
    public static extern int GetGIFItemIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFProductIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemName(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemURL_1(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemURL_2(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemDescription(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemRepeatCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemLimitMinute(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemStatus(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemBuyLevel(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemBuyLimitCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemBuyLimitType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFProductIdxByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemNameByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemURL_1ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemURL_2ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemDescriptionByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemRepeatCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemTypeByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemLimitMinuteByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemStatusByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemBuyLevelByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIFItemBuyLimitCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIFItemBuyLimitTypeByItemIdx(int iItemIdx);
    #endregion

    #region GIIRItemInfo
    [DllImport(PluginName)]
    public static extern int GetGIIRItemSize();
    [DllImport(PluginName)]
    public static extern int GetGIIRItemIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRProductIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemName(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemURL_1(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemURL_2(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemDescription(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemRepeatCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemLimitMinute(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemStatus(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemBuyLevel(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemBuyLimitCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemBuyLimitType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRProductIdxByItemIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemNameByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemURL_1ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemURL_2ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemDescriptionByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemRepeatCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemTypeByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemLimitMinuteByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemStatusByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemBuyLevelByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIIRItemBuyLimitCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIIRItemBuyLimitTypeByItemIdx(int iItemIdx);
    #endregion

    #region GICItemInfo
    [DllImport(PluginName)]
    public static extern int GetGICItemSize();
    [DllImport(PluginName)]
    public static extern int GetGICItemIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGICProductIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemName(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemURL_1(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemURL_2(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemDescription(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemRepeatCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemLimitMinute(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemStatus(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemBuyLevel(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemBuyLimitCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemBuyLimitType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGICProductIdxByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemNameByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemURL_1ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemURL_2ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemDescriptionByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemRepeatCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemTypeByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemLimitMinuteByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemStatusByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemBuyLevelByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGICItemBuyLimitCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGICItemBuyLimitTypeByItemIdx(int iItemIdx);
    #endregion

    #region GIRItemInfo

    [DllImport(PluginName)]
    public static extern int GetGIRItemSize();
    [DllImport(PluginName)]
    public static extern int GetGIRItemIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRProductIdx(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemName(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemURL_1(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemURL_2(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemDescription(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemRepeatCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemLimitMinute(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemStatus(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemBuyLevel(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemBuyLimitCount(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemBuyLimitType(int iLoopIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRProductIdxByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemNameByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemURL_1ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemURL_2ByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemDescriptionByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemRepeatCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemTypeByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemLimitMinuteByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemStatusByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemBuyLevelByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern int GetGIRItemBuyLimitCountByItemIdx(int iItemIdx);
    [DllImport(PluginName)]
    public static extern IntPtr GetGIRItemBuyLimitTypeByItemIdx(int iItemIdx);
    #endregion


    #endregion
    
    #region PlusPurchaseDelegate requierd Plyagins
    [DllImport(PluginName)]
    public static extern void SetUserID(string UserID);
    
    [DllImport(PluginName)]
    public static extern void SetPrice(string Price);
    
    [DllImport(PluginName)]
    public static extern void SetTransactionID(string TransactionID);
    #endregion

    [DllImport(PluginName)]
    public static extern int Req_PurchaseInfo();


    public static bool IsError(int ret)
    {
        return 0 < ret;
    }

    public static bool IsSucceed(int ret)
    {
        return 0 == ret;
    }


    public delegate int Callback();

    static Callback currentCall;
    public static int SendPacket(Callback c)
    {
        if(m_iLogin == LOGIN_FAILED)
        {
			PPPlugController.autoLogin();
			m_iLogin = LOGIN_WAIT;
			currentCall = c;
        }
        else
        {
            c();
        }

        return 0;
    }

    public enum TYPE
    {
        NONE_PURCHASE = 0,
		SUCCESSED_PURCHASE = 1,
		FAILED_PURCHASE = 2,
    };
    
    public static TYPE PurchaseState ;
    #region PP SDK Methods And Delegate Methods

    public static void Open()
	{
		PPPlugController.initializePmangPlus("Prototype", 553, "YOUR_AUTH_KEY", "YOUR_APP_KEY", true ,2,
		                                     Country.KOR, false, ScreenOrientationPP.LANDSCAPE, LogLevel.ERROR,
		                                     PG.GOOGLEPLAY, PopupBannerType.GOOGLEPLAY, "YOUR_SENDER_ID");

        PPResDelegate.m_DicInapp = new Dictionary<string, string>();
        PPResDelegate.m_DicInappSales = new Dictionary<string, string>();
		PPResDelegate.InventoryItems = new FastValueArray<int>(512);
		PPResDelegate.BannerKeywords = new System.Collections.ArrayList();
	}
    public static void Login()
	{
		PPPlugController.setExternalSessionId(ToStr(CSNSSystem.GetUserID(0)));
		PPPlugController.autoLogin();
		m_iLogin = LOGIN_WAIT;
	}
    
    public static void PPLoginOK ()
    {
		CheckVer ();
	}
    
    
	public static int UpdateGS()
	{
		int ret = OnUpdate();

		if(m_iLogin == CGameSystem.LOGIN_WAIT
		&& 0 < ret)
		{
		    m_iLogin = CGameSystem.LOGIN_FAILED;
		    return ret;
		}
		
		if(ret == CGameSystem.RES_OK)
		{
		    m_iLogin = CGameSystem.LOGIN_OK;
		}

        if (currentCall != null && m_iLogin == CGameSystem.LOGIN_OK)
		{
			currentCall();
			currentCall = null;
			return CGameSystem.RES_WAIT;
		}

		return ret;
	}
	public static int UpdateGS(int iNone,
	                           int iBreak,
	                           int iMAX1,
	                           int iMAX10,
	                           int iMAX20,
	                           int iMAX30,
	                           int iMAX40,
	                           int iMAX50,
	                           int iMAX60,
	                           int iMAX70,
	                           int iMAX80,
	                           int iMAX90,
	                           int iMAX100,
	                           int iLucky,
	                           int iEffect1,
	                           int iEffect2,
	                           int iEffect3,
	                           int iMaxCombo,
	                           int iFeverCount,
	                           int iRefillCount,
	                           int iAntiBreak)
	{
        int ret = OnUpdate();
        if (m_iLogin == CGameSystem.LOGIN_WAIT
             && 0 < ret)
        {
            m_iLogin = CGameSystem.LOGIN_FAILED;
            return ret;
        }

        if (ret == CGameSystem.RES_OK)
        {
            m_iLogin = CGameSystem.LOGIN_OK;
        }

        if (currentCallResult != null && m_iLogin == CGameSystem.LOGIN_OK)
        {
            currentCallResult(iNone,
                              iBreak,
                              iMAX1,
                              iMAX10,
                              iMAX20,
                              iMAX30,
                              iMAX40,
                              iMAX50,
                              iMAX60,
                              iMAX70,
                              iMAX80,
                              iMAX90,
                              iMAX100,
                              iLucky,
                              iEffect1,
                              iEffect2,
                              iEffect3,
                              iMaxCombo,
                              iFeverCount,
                              iRefillCount,
                              iAntiBreak
                              );
            currentCallResult = null;
            return CGameSystem.RES_WAIT;
        }

        return ret;
    }
	#endregion
    #region Public Methods
    public static string ToStr(IntPtr p)
    {
        if (IntPtr.Zero == p)
            return string.Empty;

        return Marshal.PtrToStringAnsi(p);
    }

    public static string ToStrSafe(IntPtr p)
    {
        if(IntPtr.Zero == p)
            return string.Empty;
        
        string str = Marshal.PtrToStringAnsi(p);
        return str != null ? str : string.Empty;
    }

    public static string ToWideStr(IntPtr p)
    {
        if(IntPtr.Zero == p)
            return string.Empty;

        return Marshal.PtrToStringUni(p);
    }

    public static IntPtr NativeUtf8FromString(string managedString)
    {
        int len = System.Text.Encoding.UTF8.GetByteCount(managedString);
        byte[] buffer = new byte[len+1];
        System.Text.Encoding.UTF8.GetBytes(managedString, 0, managedString.Length, buffer, 0);
        IntPtr nativeUtf8 = Marshal.AllocHGlobal(buffer.Length);
        Marshal.Copy(buffer, 0, nativeUtf8, buffer.Length);
        return nativeUtf8;
    }
    
    public static string StringFromNativeUtf8(IntPtr nativeUtf8)
    {
        if(IntPtr.Zero == nativeUtf8)
            return string.Empty;

        int len = 0;
        while(Marshal.ReadByte(nativeUtf8, len) != 0) ++len;
        if(len == 0)
            return string.Empty;

        byte[] buffer = new byte[len];
        Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);
        return System.Text.Encoding.UTF8.GetString(buffer);
    }

    public static byte[] ToByte(IntPtr p, int length)
    {
        if(IntPtr.Zero == p)
            return null;

        byte[] ret = new byte[length];
        Marshal.Copy(p, ret, 0, length);
        return ret;
    }

    public static void OpenStore()
    {
        Application.OpenURL("market://details?id=com.example.game.rhythmapp");
    }

    #endregion
}
