/// <summary>
/// Exposes player, song, achievement, notice, play-result, quest and item data as instance methods
/// on one shared object. Every method forwards straight to a static member of CGameSystem, nearly
/// always of the same name, passing its arguments unchanged and in the same order. The class has no
/// fields of its own besides Inst, so all state lives behind CGameSystem and every instance reads
/// the same data. Text comes back as raw System.IntPtr values for the caller to convert, and
/// integer results, including those of the Req_ methods, pass through uninterpreted.
/// </summary>
public sealed class GameSystem
{
    /// <summary>
    /// Created once, when the class is first used. Because the class holds no state, a separately
    /// constructed GameSystem would forward to the same CGameSystem data. The field is not
    /// readonly, so assigning to it changes the object that every later caller reaches through
    /// Inst.
    /// </summary>
    public static GameSystem Inst = new GameSystem();
	/// <summary>
	/// The version check's int comes straight from CGameSystem; this wrapper gives no meaning to
	/// particular values.
	/// </summary>
	public int CheckVer() { return CGameSystem.CheckVer();}
	/// <summary>
	/// All seven arguments are strings passed by position, so swapping two of them still compiles.
	/// Nothing here checks for null or empty strings before forwarding.
	/// </summary>
	public void OnInit(string pszArg1, string pszArg2, string pszArg3, string pszArg4, string pszArg5, string pszArg6, string pszArg7) { CGameSystem.OnInit(pszArg1, pszArg2, pszArg3, pszArg4, pszArg5, pszArg6, pszArg7);}
	/// <summary>
	/// With no state in this class, teardown happens entirely inside CGameSystem.OnDestory.
	/// </summary>
	public void OnDestory() { CGameSystem.OnDestory();}
	/// <summary>
	/// Each call returns CGameSystem's int for that update unchanged and does no caching or
	/// throttling here.
	/// </summary>
	public int OnUpdate() { return CGameSystem.OnUpdate();}

	public int GetExp() { return CGameSystem.GetExp();}
	public int GetGameMoney() { return CGameSystem.GetGameMoney();}
	/// <summary>
	/// Unlike its neighbours, this reads the CGameSystem member QPoint directly instead of calling
	/// a method. The result is whatever QPoint holds at the moment of the call.
	/// </summary>
	public int GetCash() { return CGameSystem.QPoint; }
    public int GetScore() { return CGameSystem.GetScore(); }
    public int GetLV() { return CGameSystem.GetLV();}
	/// <summary>
	/// Slot and in-game item getters return CGameSystem's ints as they are; the wrapper does no
	/// mapping from these numbers to item records.
	/// </summary>
	public int GetSlotItem1() { return CGameSystem.GetSlotItem1();}
	public int GetSlotItem2() { return CGameSystem.GetSlotItem2();}
	public int GetInGameItem1() { return CGameSystem.GetInGameItem1();}
	public int GetInGameItem2() { return CGameSystem.GetInGameItem2();}
	public int GetInGameItem3() { return CGameSystem.GetInGameItem3();}

    /// <summary>
    /// The int result of this request is handed back without being checked, and the call does not
    /// wait or retry here.
    /// </summary>
    public int Req_UpdateMyInfo() { return CGameSystem.Req_UpdateMyInfo(); }
	public bool IsLvUp() { return CGameSystem.IsLvUp();}
	/// <summary>
	/// Returns nothing, and the index is not range-checked before it reaches CGameSystem.
	/// </summary>
	public void SelectSong(int iIdx) { CGameSystem.SelectSong(iIdx);}
    /// <summary>
    /// The signature and line values are forwarded in this order; both are ints, so reversing them
    /// would compile without error.
    /// </summary>
    public void SelectPT(int iSignature, int iLine) { CGameSystem.SelectPT(iSignature, iLine); }
	/// <summary>
	/// Takes 21 int counters (iNone, iBreak, ten iMAX buckets from 1 to 100, iLucky, three effects,
	/// max combo, fever, refill and iAntiBreak) and forwards them positionally. Because every
	/// parameter is an int, a value placed in the wrong slot compiles silently, so any change to
	/// this list must be matched in both places.
	/// </summary>
	public int Req_GetSavePlayResult ( 
					int iNone
					, int iBreak
					, int iMAX1
					, int iMAX10
					, int iMAX20
					, int iMAX30
					, int iMAX40
					, int iMAX50
					, int iMAX60
					, int iMAX70
					, int iMAX80
					, int iMAX90
					, int iMAX100
					, int iLucky
					, int iEffect1
					, int iEffect2
					, int iEffect3
					, int iMaxCombo
					, int iFeverCount
					, int iRefillCount
					, int iAntiBreak
				) { return CGameSystem.Req_GetSavePlayResult(iNone
                                                            , iBreak
                                                            , iMAX1
                                                            , iMAX10
                                                            , iMAX20
                                                            , iMAX30
                                                            , iMAX40
                                                            , iMAX50
                                                            , iMAX60
                                                            , iMAX70
                                                            , iMAX80
                                                            , iMAX90
                                                            , iMAX100, iLucky
                                                            , iEffect1
                                                            , iEffect2
                                                            , iEffect3
                                                            , iMaxCombo
                                                            , iFeverCount
                                                            , iRefillCount
                                                            , iAntiBreak
                                                            ); }

	/// <summary>
	/// The song getters below do no bounds checking; what happens on an index outside the song list
	/// is decided by CGameSystem.
	/// </summary>
	public int GetSongInfoSize() { return CGameSystem.GetSongInfoSize();}
	public int GetSongInfo_Idx(int iIdx) { return CGameSystem.GetSongInfo_Idx(iIdx);}
	/// <summary>
	/// These three take a parameter named iSongIdx, while the surrounding getters take iIdx. The
	/// wrapper converts nothing between the two and passes each through as given.
	/// </summary>
	public bool IsOwnSong(int iSongIdx) { return CGameSystem.IsOwnSong(iSongIdx);}
	public bool IsHaveSong(int iSongIdx) { return CGameSystem.IsHaveSong(iSongIdx);}
	public bool IsLocked(int iSongIdx) { return CGameSystem.IsLocked(iSongIdx);}
	/// <summary>
	/// The name comes back as a System.IntPtr rather than a string. The caller has to convert it,
	/// for example with a Marshal.PtrToString method that matches CGameSystem's encoding. No check
	/// for IntPtr.Zero is made here.
	/// </summary>
	public System.IntPtr GetSongInfo_Name(int iIdx) { return CGameSystem.GetSongInfo_Name(iIdx);}
	public System.IntPtr GetSongInfo_Full_Name(int iIdx) { return CGameSystem.GetSongInfo_Full_Name(iIdx);}
	public System.IntPtr GetSongInfo_Genre(int iIdx) { return CGameSystem.GetSongInfo_Genre(iIdx);}
	public System.IntPtr GetSongInfo_Artist_Name(int iIdx) { return CGameSystem.GetSongInfo_Artist_Name(iIdx);}
	public System.IntPtr GetSongInfo_Album_Category(int iIdx) { return CGameSystem.GetSongInfo_Album_Category(iIdx);}
	/// <summary>
	/// The _yn getters return a pointer to text rather than a bool, so callers convert the text
	/// before testing it.
	/// </summary>
	public System.IntPtr GetSongInfo_Original_Bga_yn(int iIdx) { return CGameSystem.GetSongInfo_Original_Bga_yn(iIdx);}
	public System.IntPtr GetSongInfo_Loop_Bga_yn(int iIdx) { return CGameSystem.GetSongInfo_Loop_Bga_yn(iIdx);}
	public System.IntPtr GetSongInfo_Composed_by(int iIdx) { return CGameSystem.GetSongInfo_Composed_by(iIdx);}
	public System.IntPtr GetSongInfo_Singer(int iIdx) { return CGameSystem.GetSongInfo_Singer(iIdx);}
	public System.IntPtr GetSongInfo_Feat_by(int iIdx) { return CGameSystem.GetSongInfo_Feat_by(iIdx);}
	public System.IntPtr GetSongInfo_Arranged_by(int iIdx) { return CGameSystem.GetSongInfo_Arranged_by(iIdx);}
	public System.IntPtr GetSongInfo_Visualized_by(int iIdx) { return CGameSystem.GetSongInfo_Visualized_by(iIdx);}
	/// <summary>
	/// Both prices come back as plain ints, one in game money and one in cash, with no currency
	/// handling here.
	/// </summary>
	public int GetSongInfo_Cost_GameMoney(int iIdx) { return CGameSystem.GetSongInfo_Cost_GameMoney(iIdx);}
	public int GetSongInfo_Cost_Cash(int iIdx) { return CGameSystem.GetSongInfo_Cost_Cash(iIdx);}
	public int GetSongInfo_Flag(int iIdx) { return CGameSystem.GetSongInfo_Flag(iIdx);}
	public System.IntPtr GetSongInfo_Status(int iIdx) { return CGameSystem.GetSongInfo_Status(iIdx);}
	public int GetSongInfo_Open_exp(int iIdx) { return CGameSystem.GetSongInfo_Open_exp(iIdx);}
	/// <summary>
	/// Takes the same (iIdx, iPtType) pair as the Record_ getters further down.
	/// </summary>
	public int GetSongInfo_Difficulty(int iIdx, int iPtType) { return CGameSystem.GetSongInfo_Difficulty(iIdx, iPtType);}

	/// <summary>
	/// Achievement details are read one index at a time. Text fields come back as IntPtr values,
	/// and point and tier values come back as ints.
	/// </summary>
	public System.IntPtr	GetAchievementInfo_Name				(int iIdx) { return CGameSystem.GetAchievementInfo_Name(iIdx);}
	public int				GetAchievementInfo_Obtain_Point		(int iIdx) { return CGameSystem.GetAchievementInfo_Obtain_Point(iIdx);}
	public System.IntPtr	GetAchievementInfo_Img_url			(int iIdx) { return CGameSystem.GetAchievementInfo_Img_url(iIdx);}
	public int				GetAchievementInfo_tier				(int iIdx) { return CGameSystem.GetAchievementInfo_tier(iIdx);}
	public System.IntPtr	GetAchievementInfo_Pre_Description	(int iIdx) { return CGameSystem.GetAchievementInfo_Pre_Description(iIdx);}
	public System.IntPtr	GetAchievementInfo_After_Description(int iIdx) { return CGameSystem.GetAchievementInfo_After_Description(iIdx);}

	public int				GetAchievementTotal_Count			() { return CGameSystem.GetAchievementTotal_Count();}
	public int				GetAchievementTotal_Point			() { return CGameSystem.GetAchievementTotal_Point();}
	/// <summary>
	/// Returns an int, not a bool like the other Is methods, so callers compare the number
	/// themselves.
	/// </summary>
	public int				IsCompletedAchievement				(int iIdx) { return CGameSystem.IsCompletedAchievement(iIdx);}
	public int				GetAchievementSize_Result			() { return CGameSystem.GetAchievementSize_Result();}
	/// <summary>
	/// Forwards an index into CGameSystem's result list of achievements, the list whose length
	/// GetAchievementSize_Result returns.
	/// </summary>
	public int				GetAchievementIdx					(int iIdx) { return CGameSystem.GetAchievementIdx(iIdx);}
	public int				GetAchievementCurrentPoint			() { return CGameSystem.GetAchievementCurrentPoint();}
	
	/// <summary>
	/// The notice getters use the same pattern: one count plus per-index fields, with the URLs,
	/// content and type returned as IntPtr text.
	/// </summary>
	public int				GetNoticeInfoSize					() { return CGameSystem.GetNoticeInfoSize();}
	public int				GetNoticeInfo_Idx					(int iIdx) { return CGameSystem.GetNoticeInfo_Idx(iIdx);}
	public System.IntPtr	GetNoticeInfo_Link_Url				(int iIdx) { return CGameSystem.GetNoticeInfo_Link_Url(iIdx);}
	public System.IntPtr	GetNoticeInfo_Img_Url				(int iIdx) { return CGameSystem.GetNoticeInfo_Img_Url(iIdx);}
	public System.IntPtr	GetNoticeInfo_Content				(int iIdx) { return CGameSystem.GetNoticeInfo_Content(iIdx);}
	public System.IntPtr	GetNoticeInfo_News_type				(int iIdx) { return CGameSystem.GetNoticeInfo_News_type(iIdx);}

	/// <summary>
	/// These result getters take no arguments. Each call reads CGameSystem's current values for the
	/// most recent play.
	/// </summary>
	public bool				IsFirstPT_Result					() { return CGameSystem.IsFirstPT_Result();}
	public int				GetJudg_Result						() { return CGameSystem.GetJudg_Result();}
	public bool				IsPreAllcom_Result					() { return CGameSystem.IsPreAllcom_Result();}
	public bool				IsAllcom_Result						() { return CGameSystem.IsAllcom_Result();}
	public bool				IsPrePerfect_Result					() { return CGameSystem.IsPrePerfect_Result();}
	public bool				IsPerfect_Result					() { return CGameSystem.IsPerfect_Result();}
	public int				GetScore_Result						() { return CGameSystem.GetScore_Result();}
	public int				GetObtain_exp_Result				() { return CGameSystem.GetObtain_exp_Result();}
	public int				GetObtain_gamemoney_Result			() { return CGameSystem.GetObtain_gamemoney_Result();}
	public int				GetScore_bonus_Result				() { return CGameSystem.GetScore_bonus_Result();}
	public int				GetLuck_bonus_Result				() { return CGameSystem.GetLuck_bonus_Result();}
	public bool				IsNewRecord							() { return CGameSystem.IsNewRecord();}
	/// <summary>
	/// Stored records are looked up by song index and pattern type, in that order. The wrapper adds
	/// no default for records that are absent.
	/// </summary>
	public int				Record_GetScore						(int iIdx, int iPtType) { return CGameSystem.Record_GetScore(iIdx, iPtType);}
	public int				Record_GetClass						(int iIdx, int iPtType) { return CGameSystem.Record_GetClass(iIdx, iPtType);}
	public bool				Record_IsPerfect					(int iIdx, int iPtType) { return CGameSystem.Record_IsPerfect(iIdx, iPtType);}
	public bool				Record_IsAllcombo					(int iIdx, int iPtType) { return CGameSystem.Record_IsAllcombo(iIdx, iPtType);}
	/// <summary>
	/// The wrapper returns the raw pointer and copies nothing. Reading the data behind it, together
	/// with the length from GetPTSize, is left to the caller.
	/// </summary>
	public System.IntPtr	GetPT								() { return CGameSystem.GetPT(); }
	public int				GetPTSize							() { return CGameSystem.GetPTSize();}
	/// <summary>
	/// Returns nothing; any end-of-pattern cleanup happens inside CGameSystem.
	/// </summary>
	public void				EndPT								() { CGameSystem.EndPT(); }

	
    /// <summary>
    /// Quest lookups start from a count and a per-index quest ID, and the wrapper does no bounds
    /// checking.
    /// </summary>
    public int              GetQuestSize                        (){ return CGameSystem.GetQuestSize(); }
    public int              GetQuestID                          (int iIdx ) { return CGameSystem.GetQuestID( iIdx ); }
    public int              GetQuest_Type                        (int iIdx) { return CGameSystem.GetQuest_Type( iIdx ); }
    public System.IntPtr    GetQuest_Name                        (int iIdx) { return CGameSystem.GetQuest_Name( iIdx ); }
    public System.IntPtr    GetQuest_Description                 (int iIdx) { return CGameSystem.GetQuest_Description( iIdx ); }
    public int              GetQuest_Order                       (int iIdx) { return CGameSystem.GetQuest_Order( iIdx ); }
    /// <summary>
    /// Start and end dates come back as plain ints, without conversion to a date type.
    /// </summary>
    public int              GetQuest_Start_date                  (int iIdx) { return CGameSystem.GetQuest_Start_date( iIdx ); }
    public int              GetQuest_End_date                    (int iIdx) { return CGameSystem.GetQuest_End_date( iIdx ); }
    /// <summary>
    /// Returns a bool here, unlike the song _yn getters that return IntPtr text.
    /// </summary>
    public bool             GetQuest_Complete_yn                 (int iIdx) { return CGameSystem.GetQuest_Complete_yn( iIdx ); }
    public int              GetQuest_MissionSize                 (int iIdx) { return CGameSystem.GetQuest_MissionSize( iIdx ); }
    /// <summary>
    /// The mission getters take the quest index first and the mission index second, and both are
    /// forwarded in that order.
    /// </summary>
    public bool             GetQuest_Random_Song_yn              (int iQuestIdx, int iMissionIdx) { return CGameSystem.GetQuest_Random_Song_yn( iQuestIdx, iMissionIdx ); }
    public int              GetQuest_Mission_Song_Id             (int iQuestIdx, int iMissionIdx) { return CGameSystem.GetQuest_Mission_Song_Id( iQuestIdx, iMissionIdx ); }
    public int              GetQuest_Mission_Signature           (int iQuestIdx, int iMissionIdx) { return CGameSystem.GetQuest_Mission_Signature( iQuestIdx, iMissionIdx ); }
    public int              GetQuest_Mission_Line                (int iQuestIdx, int iMissionIdx) { return CGameSystem.GetQuest_Mission_Line( iQuestIdx, iMissionIdx ); }
    public int              GetQuest_Mission_Difficulty          (int iQuestIdx, int iMissionIdx) { return CGameSystem.GetQuest_Mission_Difficulty( iQuestIdx, iMissionIdx ); }
    public int              GetQuest_Mission_Condition_count     (int iQuestIdx, int iMissionIdx) { return CGameSystem.GetQuest_Mission_Condition_count( iQuestIdx, iMissionIdx ); }
    public System.IntPtr    GetQuest_Mission_Description         (int iQuestIdx, int iMissionIdx) { return CGameSystem.GetQuest_Mission_Description( iQuestIdx, iMissionIdx ); }
    public int              GetQuest_Mission_Play_count          (int iQuestIdx, int iMissionIdx) { return CGameSystem.GetQuest_Mission_Play_count( iQuestIdx, iMissionIdx ); }
    /// <summary>
    /// Rewards follow the same two-index shape, with the quest index first and the reward index
    /// second.
    /// </summary>
    public int              GetQuest_RewardSize                  (int iIdx) { return CGameSystem.GetQuest_RewardSize( iIdx ); }
    public int              GetQuest_Reward_type                 (int iQuestIdx, int iRewardIdx) { return CGameSystem.GetQuest_Reward_type( iQuestIdx, iRewardIdx ); }
    public int              GetQuest_Reward_value                (int iQuestIdx, int iRewardIdx) { return CGameSystem.GetQuest_Reward_value( iQuestIdx, iRewardIdx ); }
    /// <summary>
    /// Removes the quest at the given index in CGameSystem. Quest indexes read before this call may
    /// no longer refer to the same quests afterwards only if CGameSystem reorders them; the wrapper
    /// keeps no copy.
    /// </summary>
    public void             DeleteQuest                          (int iIdx) { CGameSystem.DeleteQuest( iIdx ); }

    /// <summary>
    /// The luck count is read by a separate call; Req_PlayGame's int is returned as is.
    /// </summary>
    public int Req_PlayGame() { return CGameSystem.Req_PlayGame(); }
    public int GetLuckCount() { return CGameSystem.GetLuckCount(); }

    // 아이템
    public int GetItemCategotySize() { return CGameSystem.GetItemCategotySize(); }
    /// <summary>
    /// Items are reached in two ways. One is by category and position within it; the other is
    /// through the flat list starting at GetItemsSize.
    /// </summary>
    public int GetItemsSizeByCategory(int iCategoryIdx) { return CGameSystem.GetItemsSizeByCategory(iCategoryIdx); }
    /// <summary>
    /// The second argument is named iId here and iPId in the flag getters below, but it is
    /// forwarded unchanged in every case.
    /// </summary>
    public int GetItemIdx(int iCategoryIdx, int iId) { return CGameSystem.GetItemIdx(iCategoryIdx, iId); }
    public int GetProductSizeByItemIdx(int iIdx) { return CGameSystem.GetProductSizeByItemIdx(iIdx); }
    public int GetProductID(int iIdx, int iId) { return CGameSystem.GetProductID(iIdx, iId); }
    public int GetPlatformProductID(int iIdx, int iId) { return CGameSystem.GetPlatformProductID(iIdx, iId); }
    /// <summary>
    /// The store product ID comes back as IntPtr text, while the platform product ID is an int.
    /// </summary>
    public System.IntPtr GetStoreProductID(int iIdx, int iId) { return CGameSystem.GetStoreProductID(iIdx, iId); }
    public System.IntPtr GetProductType(int iIdx, int iId) { return CGameSystem.GetProductType(iIdx, iId); }
    public int GetCostGamePoint(int iIdx, int iId) { return CGameSystem.GetCostGamePoint(iIdx, iId); }
    public int GetCostGameCash(int iIdx, int iId) { return CGameSystem.GetCostGameCash(iIdx, iId); }
    /// <summary>
    /// These five flags share the (iIdx, iPId) argument order and return CGameSystem's bools
    /// directly.
    /// </summary>
    public bool GetProductIsNew(int iIdx, int iPId) { return CGameSystem.GetProductIsNew(iIdx, iPId); }
    public bool GetProductIsBest(int iIdx, int iPId) { return CGameSystem.GetProductIsBest(iIdx, iPId); }
    public bool GetProductIsHot(int iIdx, int iPId) { return CGameSystem.GetProductIsHot(iIdx, iPId); }
    public bool GetProductIsSale(int iIdx, int iPId) { return CGameSystem.GetProductIsSale(iIdx, iPId); }
    public bool GetProductIsUnlock(int iIdx, int iPId) { return CGameSystem.GetProductIsUnlock(iIdx, iPId); }
    /// <summary>
    /// This is the flat item list. GetItemIdxById maps an ID to an index in it for the per-index
    /// getters that follow.
    /// </summary>
    public int GetItemsSize() { return CGameSystem.GetItemsSize(); }
    public int GetItemIdxById(int iId) { return CGameSystem.GetItemIdxById(iId); }
    public System.IntPtr GetItemName(int iIdx) { return CGameSystem.GetItemName(iIdx); }
    public System.IntPtr GetItemURL_1(int iIdx) { return CGameSystem.GetItemURL_1(iIdx); }
    public System.IntPtr GetItemURL_2(int iIdx) { return CGameSystem.GetItemURL_2(iIdx); }
    public System.IntPtr GetItemDescription(int iIdx) { return CGameSystem.GetItemDescription(iIdx); }
    public int GetItemRepeatCount(int iIdx) { return CGameSystem.GetItemRepeatCount(iIdx); }
    public int GetItemType(int iIdx) { return CGameSystem.GetItemType(iIdx); }
    public int GetItemLimitMinute(int iIdx) { return CGameSystem.GetItemLimitMinute(iIdx); }
    public System.IntPtr GetItemStatus(int iIdx) { return CGameSystem.GetItemStatus(iIdx); }
    public int GetItemBuyLevel(int iIdx) { return CGameSystem.GetItemBuyLevel(iIdx); }
    public int GetItemBuyLimitCount(int iIdx) { return CGameSystem.GetItemBuyLimitCount(iIdx); }
    public System.IntPtr GetItemBuyLimitType(int iIdx) { return CGameSystem.GetItemBuyLimitType(iIdx); }
    public int GetItemEffectType(int iIdx) { return CGameSystem.GetItemEffectType(iIdx); }
    public int GetItemEffectValue(int iIdx) { return CGameSystem.GetItemEffectValue(iIdx); }
    /// <summary>
    /// The purchase request's int result is returned without interpretation or retry.
    /// </summary>
    public int Req_buyItem(int iIdx) { return CGameSystem.Req_buyItem(iIdx); }

    // 보유아이템
    public int GetOwnItemSize() { return CGameSystem.GetOwnItemSize(); }
    /// <summary>
    /// The owned-item lookups take a parameter named iId; they are separate from the store item
    /// getters above.
    /// </summary>
    public int GetOwnItemIdx(int iId) { return CGameSystem.GetOwnItemIdx(iId); }
    public int GetOwnItemRepeatCount(int iId) { return CGameSystem.GetOwnItemRepeatCount(iId); }

    // 인게임 아이템
    public int Req_UpgradeInGameItem(int iItemIdx) { return CGameSystem.Req_UpgradeInGameItem(iItemIdx); }
}
