/*
 * Holds the signed-in player's local state: owned discs and their sort orders, favorites, owned
 * items and equipped slots, quests, play counters and options. Open runs as a coroutine that
 * builds these pieces in stages with short waits, then opens the DJ info and reads the counters
 * from a cache file. Close drops them and disposes DJ, so Close assumes Open has run. Much of the
 * live data is read from CGameSystem on demand, while favorites, new-item marks and counters are
 * written to small binary files under the temporary cache path. Item equip changes go out as a
 * server request and are committed locally only when a polled global task sees success.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public sealed class MyInfo
{
    // Singleton
    public static OptionData OPTION_INSTANCE = new OptionData();
    /// <summary>
    /// All four members share the value 0, so the enum names the slots but cannot tell them apart
    /// by value.
    /// </summary>
    public enum ITEM_NOT_EQUIP { Partner = 0, AddOn = 0, NoteSkin = 0, StatusBarSkin = 0, } // an empty slot holds id 0 (GetEquipId)

    public uint BefMusicRank;

    public string AuthTocken;
    public DJInfo DJ;
    public OptionData Option;

    #region [Property] (Const Asset)
    /// <summary>
    /// Fraction of progress within the current level, computed by the level table from DJ.Level and
    /// the experience CGameSystem reports. It needs DJ, so it is only valid between Open and Close.
    /// </summary>
    public float ExpRatio { get { return LevelTable.CalcExpRatio(DJ.Level, CGameSystem.GetExp()); } }
    /// <summary>
    /// Point and Cash are read live from CGameSystem on each access and are not cached here.
    /// </summary>
    public int Point  { get { return CGameSystem.GetGameMoney(); } }
    public int Cash { get { return CGameSystem.QPoint; } }
    #endregion
    #region [Public Method]
    /// <summary>
    /// Loads the shared options from opt.bin in the temporary cache folder. Open only takes the
    /// reference, so options used before this call hold no loaded values.
    /// </summary>
    public static void SetupOption()
    {
        // 옵션 세션
        OPTION_INSTANCE.Open(Application.temporaryCachePath + "/opt.bin");
    }
    
    /// <summary>
    /// Disposes the option config while the field values stay in memory. A SaveCache after this
    /// starts from an empty config.
    /// </summary>
    public static void ShutdownOption()
    {
        // 옵션 세션
        OPTION_INSTANCE.Close();
    }

    /// <summary>
    /// Starts the staged load as a coroutine through CoroutineTaskManager. Callers can yield on the
    /// returned Coroutine to wait for all stages.
    /// </summary>
    public Coroutine Open()
    {
        return CoroutineTaskManager.AddTask(_OpenTask());
    }

    /// <summary>
    /// Items are loaded right away, but the disc lists are only created empty and quests only get
    /// their arrays. Filling them takes DiscCollection.LoadAll and Quests.UpdateAll.
    /// </summary>
    public IEnumerator _OpenTask()
    {
        Option = OPTION_INSTANCE;

        DiscCollection = new MyDiscCollection();
        RecordCollection = new MyRecordCollection();
        ItemCollection = new MyItemCollection();
        ItemCollection.LoadAll();

        // Each 0.1 second wait spreads the setup over several frames.
        yield return new WaitForSeconds(0.1f);

        Quests = new MyQuests();
        Quests.Build();


        yield return new WaitForSeconds(0.1f);

        // DJ is built after the collections, and LoadConfigCache runs only after DJ is open.
        DJ = new DJInfo();
        DJ.Open(null, "http://images.example/avatar/default.jpg");

        // 숫자들
        LoadConfigCache();

        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Releases everything Open created. DJ.Dispose is called without a null check, so Close must
    /// follow a finished Open. OPTION_INSTANCE itself stays open; ShutdownOption closes it.
    /// </summary>
    public void Close()
    {
        DiscCollection = null;
        RecordCollection = null;
        ItemCollection = null;
        Quests = null;

        DJ.Dispose();
        DJ = null;
        Option = null;
    }
    #endregion

    #region [Public Method] : Counts
    /// <summary>
    /// Counters are restored by LoadConfigCache and saved after each change. The setters are
    /// private, so the values change only through the methods below.
    /// </summary>
    public uint TotalPlayCount { get; private set; }
    public uint TotalStageClearCount { get; private set; }
    /// <summary>
    /// Score comes from CGameSystem and is clamped to 0..999999999, so a negative value reads as 0.
    /// </summary>
    public uint TotalScore { get { return (uint)Mathf.Clamp(CGameSystem.GetScore(), 0, 999999999);; } }

    /// <summary>
    /// Adds one and caps at 9999999: at 9999999 the sum 10000000 clamps back to 9999999. The value
    /// passes through float for Mathf.Clamp, and every integer up to this cap is exact in a float.
    /// Saves the config file on every call.
    /// </summary>
    public void AddTotalPlayCount()
    {
        TotalPlayCount = (uint)Mathf.Clamp(TotalPlayCount + 1U, 0f, 9999999f);
        SaveConfigCache();
    }

    /// <summary>
    /// Same cap and save as AddTotalPlayCount.
    /// </summary>
    public void AddTotalStageClearCount()
    {
        TotalStageClearCount = (uint)Mathf.Clamp(TotalStageClearCount + 1U, 0f, 9999999f);
        SaveConfigCache();
    }

    /// <summary>
    /// Zeroes both counters and writes them out at once.
    /// </summary>
    public void ResetCounts()
    {
        TotalPlayCount = TotalStageClearCount = 0;
        SaveConfigCache();
    }
    #endregion

    #region [Public Method] : Config
    public LocalConfig Config { get; private set; }
    /// <summary>
    /// Reads mycfg.bin into Config and parses both counters, using "0" when a key is missing. If a
    /// stored value does not parse as uint, the file is deleted and the error logged. A counter
    /// parsed before the failure keeps its new value, and the other keeps its old one.
    /// </summary>
    public void LoadConfigCache()
    {
        Config = LocalConfig.Load(STR_MYCONFIG_FILE);

        try
        {
            TotalPlayCount = uint.Parse(Config.GetDataSafe("_total_play_count", "0").ToString());
            TotalStageClearCount = uint.Parse(Config.GetDataSafe("_total_stage_clear_count", "0").ToString());
        }
        catch (Exception ex)
        {
            LocalStorage.Delete(STR_MYCONFIG_FILE);
            Debug.LogException(ex);
        }


    }

    /// <summary>
    /// The path is fixed when the class is first initialised, from the temporary cache folder.
    /// </summary>
    static readonly string STR_MYCONFIG_FILE = Application.temporaryCachePath + "/mycfg.bin";
    /// <summary>
    /// Rebuilds Config from only the two counter keys, so any other key loaded into Config is
    /// dropped on save. Creates an empty config when none was loaded yet.
    /// </summary>
    public void SaveConfigCache()
    {
        if (Config == null)
            Config = LocalConfig.LoadEmpty();
        else
            Config.Clear();

        Config.SetData("_total_play_count", TotalPlayCount.ToString());
        Config.SetData("_total_stage_clear_count", TotalStageClearCount.ToString());

        LocalConfig.Save(STR_MYCONFIG_FILE, Config);
    }
    #endregion

    #region [Subclass] : MyDiscCollection
    /// <summary>
    /// Keeps owned disc ids in several orders for list views, plus favorites. Every list holds disc
    /// ids, while the favorite flags array is indexed directly by disc id.
    /// </summary>
    public class MyDiscCollection
    {
        #region [Constructor]
        public MyDiscCollection()
        {
            // Each list starts with room for 1024 ids.
            IdOrderList = new FastValueArray<int>(1024);
            DifficultyOrderList = new FastValueArray<int>(1024);
            SongOrderList = new FastValueArray<int>(1024);
            ArtistOrderList = new FastValueArray<int>(1024);
            SearchList = new FastValueArray<int>(1024);
            IdOrderDownloadedList = new FastValueArray<int>(1024);

            AlbumFavoriteList = new FastValueArray<int>(1024);
            // Every flag starts false. A disc id passed to SetFavorite or read from the favorite
            // file must be below this array's Count.
            AlbumFavoriteValues = new FastValueArray<bool>(1024, 1024);
            for (int I = 0, MaxI = AlbumFavoriteValues.Count; I < MaxI; ++I)
                AlbumFavoriteValues[I] = false;
        }
        #endregion
        #region [Const Asset]
        public FastValueArray<int> IdOrderList { get; private set; }
        public FastValueArray<int> DifficultyOrderList { get; private set; }
        public FastValueArray<int> SongOrderList { get; private set; }
        public FastValueArray<int> ArtistOrderList { get; private set; }
        public FastValueArray<int> SearchList { get; private set; }
        public FastValueArray<int> IdOrderDownloadedList { get; private set; }

        public FastValueArray<int> AlbumFavoriteList { get; private set; }
        public FastValueArray<bool> AlbumFavoriteValues { get; private set; }

        #endregion
        #region [Public Method]
        /// <summary>
        /// Empties all id lists and clears every favorite flag.
        /// </summary>
        public void ResetAll()
        {
            IdOrderList.Clear();
            DifficultyOrderList.Clear();
            SongOrderList.Clear();
            ArtistOrderList.Clear();
            SearchList.Clear();
            IdOrderDownloadedList.Clear();
            AlbumFavoriteList.Clear();
            for (int I = 0, MaxI = AlbumFavoriteValues.Count; I < MaxI; ++I)
                AlbumFavoriteValues[I] = false;
        }

        /// <summary>
        /// Rebuilds everything from TDM.DiscStock. It walks the id-sorted list, keeps owned discs
        /// in IdOrderList, and puts those that are also installed in IdOrderDownloadedList. It then
        /// fills the sorted views and reloads favorites from file. ResetAll must come first because
        /// UpdateAll appends to the sorted lists.
        /// </summary>
        public void LoadAll()
        {
            ResetAll();
            FastValueArray<int> discIds = TDM.DiscStock.SortedList4Id;

            for (int I = 0, MaxI = discIds.Count; I < MaxI; ++I)
            {
                int discId = discIds[I];
                if (TDM.DiscStock[discId].IsHaved)
                {
                    IdOrderList.Add(discId);
                    if (TDM.DiscStock[discId].IsInstalled)
                        IdOrderDownloadedList.Add(discId);
                }
            }

            UpdateAll();

            // Clearing before loading keeps favorites from being doubled, since LoadFavoriteList
            // only adds.
            ClearFavoriteList();
            LoadFavoriteList();
        }

        /// <summary>
        /// Copies IdOrderList into each view and sorts it with the matching DiscStock comparer. It
        /// appends, so the views must be empty first, as LoadAll ensures through ResetAll.
        /// </summary>
        public void UpdateAll()
        {
            DifficultyOrderList.AddRange(IdOrderList.ToArray(), 0, IdOrderList.Count);
            SongOrderList.AddRange(IdOrderList.ToArray(), 0, IdOrderList.Count);
            ArtistOrderList.AddRange(IdOrderList.ToArray(), 0, IdOrderList.Count);

            DifficultyOrderList.Sort(TDM.DiscStock.SortByDifficulty);
            SongOrderList.Sort(TDM.DiscStock.SortBySong);
            ArtistOrderList.Sort(TDM.DiscStock.SortByArtist);
        }

        /// <summary>
        /// Syncs one disc's downloaded state. The disc is added when it is owned, installed and not
        /// yet listed; otherwise it is removed from the list.
        /// </summary>
        public void UpdateDownloaded(int discId)
        {
            if (TDM.DiscStock[discId].IsHaved && TDM.DiscStock[discId].IsInstalled)
            {
                if(!IdOrderDownloadedList.Contains(discId))
                    IdOrderDownloadedList.Add(discId);
            }
            else IdOrderDownloadedList.Remove(discId);
        }

        /// <summary>
        /// Returning early when the flag already matches keeps AlbumFavoriteList free of duplicate
        /// ids. Changes stay in memory until SaveFavoriteList is called.
        /// </summary>
        public void SetFavorite(int discId, bool fav)
        {
            bool favBefore = AlbumFavoriteValues[discId];
            if (fav == favBefore)
                return;

            AlbumFavoriteValues[discId] = fav;
            if (fav) AlbumFavoriteList.Add(discId);
            else AlbumFavoriteList.Remove(discId);
        }

        static readonly string STR_FAVORITE_FILE = Application.temporaryCachePath + "/favorite.bin";
        /// <summary>
        /// Reads an int32 count followed by that many int32 disc ids, adding each to the list and
        /// setting its flag. When Load returns null nothing changes. On a read error the file is
        /// deleted and the error logged, while ids read before the error stay marked.
        /// </summary>
        public void LoadFavoriteList()
        {
            LocalStorage storage = LocalStorage.Load(STR_FAVORITE_FILE);
            if (storage != null)
            {
                try
                {
                    for (int I = 0, Count = storage.Reader.ReadInt32(); I < Count; ++I)
                    {
                        int discId = storage.Reader.ReadInt32();
                        AlbumFavoriteList.Add(discId);
                        AlbumFavoriteValues[discId] = true;
                    }
                }
                catch (Exception e)
                {
                    LocalStorage.Delete(STR_FAVORITE_FILE);
                    Debug.LogException(e);
                }
            }
        }
        
        /// <summary>
        /// Writes the layout LoadFavoriteList reads: the count, then each id in list order.
        /// Example: favorites 12 and 40 give 12 bytes holding the values 2, 12, 40. bufferLen is
        /// only the stream's starting capacity.
        /// </summary>
        public void SaveFavoriteList()
        {
            int bufferLen = (sizeof(int) * 1) + (sizeof(int) * AlbumFavoriteList.Count);
            MemoryStream memStream = new MemoryStream(bufferLen);
            BinaryWriter saveFile = new BinaryWriter(memStream);

            saveFile.Write(AlbumFavoriteList.Count);
            for (int I = 0, Max = AlbumFavoriteList.Count; I < Max; ++I)
            {
                saveFile.Write(AlbumFavoriteList[I]);
            }

            // Save runs before Close because closing the writer also closes memStream.
            LocalStorage.Save(STR_FAVORITE_FILE, memStream);

            saveFile.Close();
            memStream.Close();
        }

        /// <summary>
        /// LoadAll uses this before reloading from file. Unlike ResetAll, it leaves the ordered
        /// disc lists untouched.
        /// </summary>
        public void ClearFavoriteList()
        {
            AlbumFavoriteList.Clear();
            for (int I = 0, MaxI = AlbumFavoriteValues.Count; I < MaxI; ++I)
                AlbumFavoriteValues[I] = false;
        }
        #endregion
    }
    #endregion
    #region [Member Variables] : MyDiscCollection
    public MyDiscCollection DiscCollection { get; private set; }
    #endregion

    #region [Subclass] : RecordCollection
    /// <summary>
    /// Holds no state. Each call builds a fresh record or result object.
    /// </summary>
    public class MyRecordCollection
    {
        public MyRecordCollection()
        {

        }

        #region [Public Method]
        public RecordData GetRecord(int discId, DiscInfo.PATTERN_TYPE patternType)
        {
            return new RecordData(discId, patternType);
        }

        /// <summary>
        /// Returns null, and counts nothing, when DiscStock reports the disc as not enabled.
        /// Otherwise it bumps the stage-clear counter through TDM.My, which also saves the config
        /// file, and wraps the play in a new ResultData.
        /// </summary>
        public ResultData UpdateResult(PlayInfo playInfo, PlayData playData)
        {
            if (!TDM.DiscStock.IsEnableDisc(playInfo.DiscId))
                return null;

            TDM.My.AddTotalStageClearCount();

            ResultData resultData = OnCreateResultData(playInfo, playData);

            return resultData;
        }
        #endregion

        #region [Private Method]
        ResultData OnCreateResultData(PlayInfo playInfo, PlayData playData)
        {
            ResultData resultData = new ResultData(playInfo, playData);
            return resultData;
        }
        #endregion
    }
    #endregion
    #region [Member Variables] : RecordCollection
    public MyRecordCollection RecordCollection { get; private set; }
    #endregion

    #region [Subclass] : MyQuests
    /// <summary>
    /// Holds the three active quests in slots 0 (week), 1 (game) and 2 (level), the completed
    /// quests from CGameSystem slots 3 to 5, and an IsNew flag for completions that is persisted in
    /// PlayerPrefs.
    /// </summary>
    public sealed class MyQuests
    {
        #region [Constructor]
        public MyQuests()
        {
        }
        #endregion
        #region [Const Asset]
        public QuestInfo[] Array { get; private set; }
        public FastArray<QuestInfo> Completes { get; private set; }

        public QuestInfo WeekQuest { get; private set; }
        public QuestInfo GameQuest { get; private set; }
        public QuestInfo LevelQuest { get; private set; }
        #endregion
        #region [Member Variables]
        public bool IsNew { get; private set; }
        #endregion
        #region [Public Method]
        /// <summary>
        /// Must run before UpdateAll or LoadCompletes, which use the arrays it creates. IsNew
        /// starts false, so the fallback passed to PlayerPrefs is 0 and a stored flag wins when
        /// present.
        /// </summary>
        public void Build()
        {
            Array = new QuestInfo[3];
            Completes = new FastArray<QuestInfo>(8);

            IsNew = 1 == PlayerPrefs.GetInt("_my_q_isnew", IsNew ? 1 : 0);
        }

        public void UpdateAll()
        {
            Debug.Log("QuestID(week): " + CGameSystem.GetQuestID(0) + ",,,,,"
                    + "QuestID(game): " + CGameSystem.GetQuestID(1) + ",,,,,,"
                    + "QuestID(level): " + CGameSystem.GetQuestID(2));

            Array[0] = WeekQuest = TDM.QuestTable[CGameSystem.GetQuestID(0)];
            Array[1] = GameQuest = TDM.QuestTable[CGameSystem.GetQuestID(1)];
            Array[2] = LevelQuest = TDM.QuestTable[CGameSystem.GetQuestID(2)];
            for (int I = 0, MaxI = Array.Length; I < MaxI; ++I)
            {
                if (Array[I] == null)
                    continue;

                // Relies on QuestInfo.CATEGORY values 0, 1, 2 lining up with the week, game and
                // level slots.
                Array[I].Update(I, (QuestInfo.CATEGORY)I, true);
            }
        }

        /// <summary>
        /// Rebuilds Completes from slots 3, 4 and 5, where a slot counts as filled when its quest
        /// type is not -1. Any filled slot sets IsNew and saves it, so the mark stays until
        /// ClearNew, even across restarts. Example: if only slot 4 is filled, Completes gets one
        /// entry, updated as Game with the false flag.
        /// </summary>
        public void LoadCompletes()
        {
            Completes.Clear();
            bool wasNew = IsNew;

            if (CGameSystem.GetQuest_Type(3) != -1)
            {
                QuestInfo done = TDM.QuestTable[CGameSystem.GetQuestID(3)];
                done.Update(3, QuestInfo.CATEGORY.Week, false);
                Completes.Add(done);
                IsNew = true;
            }

            if (CGameSystem.GetQuest_Type(4) != -1)
            {
                QuestInfo done = TDM.QuestTable[CGameSystem.GetQuestID(4)];
                done.Update(4, QuestInfo.CATEGORY.Game, false);
                Completes.Add(done);
                IsNew = true;
            }

            if (CGameSystem.GetQuest_Type(5) != -1)
            {
                QuestInfo done = TDM.QuestTable[CGameSystem.GetQuestID(5)];
                done.Update(5, QuestInfo.CATEGORY.Level, false);
                Completes.Add(done);
                IsNew = true;
            }

            if (IsNew)
            {
                PlayerPrefs.SetInt("_my_q_isnew", 1);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Calls ForceDestroy on each completed quest before emptying the list.
        /// </summary>
        public void ClearCompletes()
        {
            for (int I = 0, MaxI = Completes.Count; I < MaxI; ++I)
            {
                Completes[I].ForceDestroy();
            }
            Completes.Clear();
        }

        /// <summary>
        /// Writes to PlayerPrefs only when the flag was set, so repeated calls cost nothing.
        /// </summary>
        public void ClearNew()
        {
            if (IsNew)
            {
                IsNew = false;
                PlayerPrefs.SetInt("_my_q_isnew", 0);
                PlayerPrefs.Save();
            }
        }
        #endregion
    }
    #endregion
    #region [Member Variables] : MyQuests
    public MyQuests Quests { get; private set; }
    #endregion

    #region [Subclass] : MyItem
    /// <summary>
    /// Wraps one owned item's table row. An id of -1 and Close both give ItemInfo.Empty.
    /// </summary>
    public class MyItem
    {
        #region [Constructor]
        public MyItem()
        {
            Close();
        }

        public MyItem(int itemId)
        {
            Open(itemId);
        }
        #endregion
        #region [Const Asset]
        public int Id { get { return RawData.Id; } }
        /// <summary>
        /// True when this item's id is the one in the equip slot for its type; any other type reads
        /// false. It reads TDM.My.ItemCollection, so that collection must exist.
        /// </summary>
        public bool IsEquip
        {
            get
            {
                switch (Type)
                {
                    case ItemInfo.TYPE.Partner:
                        return TDM.My.ItemCollection.EquipPartnerId == Id;

                    case ItemInfo.TYPE.AddOn:
                        return TDM.My.ItemCollection.EquipAddOnId == Id;
                    case ItemInfo.TYPE.NoteSkin:

                        return TDM.My.ItemCollection.EquipNoteSkinId == Id;
                    case ItemInfo.TYPE.StatusBarSkin:

                        return TDM.My.ItemCollection.EquipStatusBarSkinId == Id;
                    default:
                        return false;
                }
            }
        }

        public ItemInfo RawData { get; private set; }
        public ItemInfo.TYPE Type { get { return RawData.Type; } }
        public string ImageName { get { return RawData.ImageName; } }
        public string Name { get { return RawData.Name; } }
        public string Description { get { return RawData.Description; } }
        public int Level { get { return RawData.Level; } }
        public int StaminaMax { get { return RawData.StaminaMax; } }
        /// <summary>
        /// Remaining uses come live from CGameSystem by item id, while the other values come from
        /// RawData.
        /// </summary>
        public int StaminaCurrent { get { return CGameSystem.GetOwnItemRepeatCount(Id); } }
        public ItemBuffInfo Buff { get { return RawData.Buff; } }
        #endregion
        #region [Member Variables]
        /// <summary>
        /// Marks an unseen item for the badge count. It is set by purchase, SetNewMark or the saved
        /// new-item file, and cleared when the item is equipped.
        /// </summary>
        public bool IsNew;
        #endregion
        #region [Public Method]
        /// <summary>
        /// -1 selects the empty item, and any other id indexes the item table directly. IsNew is
        /// reset, so callers set it afterwards.
        /// </summary>
        public void Open(int itemId)
        {
            RawData = (itemId == -1) ? ItemInfo.Empty : TDM.ItemTable.Items[itemId];
            IsNew = false;
        }

        public void Close()
        {
            RawData = ItemInfo.Empty;
            IsNew = false;
        }

        public override string ToString()
        {
            return Id
                        + ", " + Type
                        + ", " + Name
                        + ", " + Description
                        + ", " + StaminaCurrent
                        + ", " + StaminaMax
                        + ", " + Buff.ToString();
        }
        #endregion
    }
    #endregion

    #region [Subclass] : MyItemCollection
    /// <summary>
    /// Owns the list of displayable owned items, the four equipped slot ids and the new-item marks
    /// saved in newitem.bin. Equip changes go through EquipItems or UnequipSlots, which send a
    /// request and register OnResetItemTask to finish when the server answers.
    /// </summary>
    public class MyItemCollection
    {
        public delegate void OnResetSlotItemsCallback(bool partner, bool addOn, bool noteSkin, bool statusBarSkin);
        /// <summary>
        /// Held for one request only. OnResetItemTask clears it before invoking it.
        /// </summary>
        OnResetSlotItemsCallback ResetSlotItemsCallback;
        FastArray<MyItem> MyItems = new FastArray<MyItem>(64);

        public bool IsLoadDone = true;
        #region [Constructor]
        public MyItemCollection()
        {
            EquipStatusBarSkinId = EquipNoteSkinId = EquipAddOnId = EquipPartnerId = 0;
        }
        #endregion
        #region [Const Asset]
        static readonly string STR_NEWITEM_FILE = Application.temporaryCachePath + "/newitem.bin";
        #endregion // [Const Asset]
        #region [Member Variables]
        /// <summary>
        /// Pending slot ids for the current request, indexed by (int)ItemInfo.TYPE. A retry resends
        /// these same values.
        /// </summary>
        int[] ResetSlotItems = new int[4];
        #endregion
        #region [Public Method]
        public MyItem this[int idx] { get { return MyItems[idx]; } }
        /// <summary>
        /// Returns null when iIdx is at or past the item count, unlike the indexer above.
        /// </summary>
        public MyItem FindMyItemByIdx(int iIdx)
        {
            if (MyItems.Count <= iIdx)
                return null;

            return MyItems[iIdx];
        }

        public MyItem FindMyItem(int itemId)
        {
            int idx = FindMyItemIdx(itemId);
            if (idx != -1)
                return MyItems[idx];
            return null;
        }

        /// <summary>
        /// Linear search that returns the first position with a matching id, or -1.
        /// </summary>
        public int FindMyItemIdx(int itemId)
        {
            for (int I = 0, MaxI = MyItems.Count; I < MaxI; ++I)
            {
                if (itemId == MyItems[I].Id)
                    return I;
            }

            return -1;
        }

        /// <summary>
        /// Checks the slots in the order Partner, AddOn, NoteSkin, StatusBarSkin and returns the
        /// first match, or None. Because an empty slot holds 0, an id of 0 matches the first empty
        /// slot.
        /// </summary>
        public ItemInfo.TYPE GetEquipSlotType(int itemId)
        {
            return (itemId == EquipPartnerId) ? ItemInfo.TYPE.Partner
                            : (itemId == EquipAddOnId) ? ItemInfo.TYPE.AddOn
                            : (itemId == EquipNoteSkinId) ? ItemInfo.TYPE.NoteSkin
                            : (itemId == EquipStatusBarSkinId) ? ItemInfo.TYPE.StatusBarSkin
                            : ItemInfo.TYPE.None;
        }

        /// <summary>
        /// The slot index is the enum value, so it lines up with GetEquipId and the ResetSlotItems
        /// indices only while Partner through StatusBarSkin are 0 through 3.
        /// </summary>
        public int GetEquipSlotIndex(int itemId)
        {
            return (int)GetEquipSlotType(itemId);
        }

        public bool IsEquip(int itemId)
        {
            return ItemInfo.TYPE.None != GetEquipSlotType(itemId);
        }

        public int FindMyItemCount()
        {
            return MyItems.Count;
        }

        public int EquipPartnerId { get; private set; }
        public int EquipAddOnId { get; private set; }
        public int EquipNoteSkinId { get; private set; }
        public int EquipStatusBarSkinId { get; private set; }
        /// <summary>
        /// Counts items with IsNew set, recomputed on every read.
        /// </summary>
        public uint BadgeCount
        {
            get
            {
                uint newCount = 0;
                for (int I = 0, MaxI = MyItems.Count; I < MaxI; ++I)
                {
                    if (MyItems[I].IsNew)
                        newCount += 1;
                }
                return newCount;
            }
        }

        /// <summary>
        /// Indexes 0 to 3 map to Partner, AddOn, NoteSkin and StatusBarSkin. Any other index gives
        /// 0, the same as an empty slot.
        /// </summary>
        public int GetEquipId(int idx)
        {
            if (idx == 0)
                return EquipPartnerId;
            if (idx == 1)
                return EquipAddOnId;
            if (idx == 2)
                return EquipNoteSkinId;
            if (idx == 3)
                return EquipStatusBarSkinId;
            return 0;
        }

        /// <summary>
        /// Refreshes only the slot ids from CGameSystem and leaves the item list as it is.
        /// </summary>
        public void LoadEquipItem()
        {
            EquipPartnerId = CGameSystem.GetSlotItem1();
            EquipAddOnId = CGameSystem.GetSlotItem2();
            EquipNoteSkinId = CGameSystem.GetSlotItem3();
            EquipStatusBarSkinId = CGameSystem.GetSlotItem4();
        }

        /// <summary>
        /// Rebuilds the item list from CGameSystem's owned stock, after reading the four slot ids.
        /// Once the filters below pass, an item is listed when its type or unexposed type is 3 or
        /// it still has uses left. The value from GetOwnItemIdx is passed on as the item id. New
        /// marks are applied last because they can only land on items already in the list.
        /// </summary>
        public void LoadAll()
        {
            ClearItem();

            EquipPartnerId = CGameSystem.GetSlotItem1();
            EquipAddOnId = CGameSystem.GetSlotItem2();
            EquipNoteSkinId = CGameSystem.GetSlotItem3();
            EquipStatusBarSkinId = CGameSystem.GetSlotItem4();
            
            for (int I = 0, MaxI = CGameSystem.GetOwnItemSize(); I < MaxI; ++I)// 소유중인 아이템의 개수(내부 스토크 사이즈)
            {
                // 소유중인 아이템을 가져옴
                int itemIdx = CGameSystem.GetOwnItemIdx(I);
                // A negative index means the stock entry is empty.
                if (itemIdx <= -1)
                    continue;

                // 착용 숨김(-1), 뱃지/스탬프(5), 캐릭터 강화(6), 사용되지 않음(4)을 배제하고
                if (CGameSystem.GetUnexposedItemTypeByItemIdx(itemIdx) == -1 && CGameSystem.GetItemType(itemIdx) == -1)
                    continue;
                if (CGameSystem.GetItemType(itemIdx) == 5 || CGameSystem.GetItemType(itemIdx) == 6 || CGameSystem.GetItemType(itemIdx) == 4)
                    continue;

                // 스킨(3) 또는 스킨 처럼 숨겨진 것이거나 수량이 0보다 크면 모두 출력 무조건 참
                if (CGameSystem.GetItemType(itemIdx) == 3 || CGameSystem.GetUnexposedItemTypeByItemIdx(itemIdx) == 3 || CGameSystem.GetOwnItemRepeatCount(itemIdx) > 0)
                    AddItem(itemIdx, false);
            }

            LoadMyItemNewLabelInfo();
        }

        /// <summary>
        /// Marks only the first item with this id, and only when it is not equipped, then saves the
        /// marks. An unknown id does nothing.
        /// </summary>
        public void SetNewMark(int itemId)
        {
            for (int I = 0; I < MyItems.Count; ++I)
            {
                var item = MyItems[I];
                if (item.Id == itemId)
                {
                    if (!item.IsEquip)
                    {
                        item.IsNew = true;
                        SaveMyItemNewLabelInfo();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Appends without checking for an existing entry with the same id. Only a fresh purchase
        /// is marked new and saved. LoadAll passes false and applies the saved marks afterwards.
        /// </summary>
        public MyItem AddItem(int itemId, bool nowPurchased)
        {
            MyItem item = new MyItem(itemId);
            MyItems.Add(item);
            if (nowPurchased)
            {
                item.IsNew = true;
                SaveMyItemNewLabelInfo();
            }
            return item;
        }

        /// <summary>
        /// Closes and removes the first entry with this id. The new-item file is not rewritten
        /// here.
        /// </summary>
        public void RemoveItem(int itemId)
        {
            int idx = FindMyItemIdx(itemId);
            if (idx != -1)
            {
                MyItems[idx].Close();
                MyItems.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Closes every item before emptying the list.
        /// </summary>
        public void ClearItem()
        {
            for (int I = 0, MaxI = MyItems.Count; I < MaxI; ++I)
            {
                MyItems[I].Close();
            }
            MyItems.Clear();
        }

        /// <summary>
        /// Reads the count and ids written by SaveMyItemNewLabelInfo and marks each id still in the
        /// list; ids no longer owned are skipped. On a read error the file is deleted and the error
        /// logged.
        /// </summary>
        public void LoadMyItemNewLabelInfo()
        {
            LocalStorage storage = LocalStorage.Load(STR_NEWITEM_FILE);
            if (storage != null)
            {
                try
                {
                    for (int I = 0, Count = storage.Reader.ReadInt32(); I < Count; ++I)
                    {
                        int itemId = storage.Reader.ReadInt32();
                        MyItem item = FindMyItem(itemId);
                        if (item != null)
                        {
                            item.IsNew = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    LocalStorage.Delete(STR_NEWITEM_FILE);
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Saves only items with IsNew set: a count, then their ids. Example: 5 items with 2 new
        /// write 12 bytes. temp and bufferLen are sized for the case where every item is new.
        /// </summary>
        public void SaveMyItemNewLabelInfo()
        {
            int bufferLen = (sizeof(int) * 1) + (sizeof(int) * MyItems.Count);

            int[] temp = new int[MyItems.Count];
            int tIdx = 0;
            for (int I = 0, MaxI = MyItems.Count; I < MaxI; ++I)
            {
                if (MyItems[I].IsNew)
                    temp[tIdx++] = MyItems[I].Id;
            }
            MemoryStream memStream = new MemoryStream(bufferLen);
            BinaryWriter saveFile = new BinaryWriter(memStream);

            saveFile.Write(tIdx);
            for (int I = 0, Max = tIdx; I < Max; ++I)
            {
                saveFile.Write(temp[I]);
            }

            // Saved before Close, since closing the writer also closes memStream.
            LocalStorage.Save(STR_NEWITEM_FILE, memStream);

            saveFile.Close();
            memStream.Close();
        }

        /// <summary>
        /// Polled as a global task while a slot request is pending. UpdateGS returning 0 means
        /// success and an error code opens the retry popup. Any other value leaves the task
        /// registered so it runs again.
        /// </summary>
        void OnResetItemTask()
        {
            int ret = CGameSystem.UpdateGS();
            if (ret == 0)
            {
                LoadingIndicator.Close();
                SceneManager.RemoveGlobalTask(OnResetItemTask);

                // Compared against the ids still committed, before they are overwritten below.
                // These direct indices 0 to 3 match the (int)ItemInfo.TYPE indices used elsewhere.
                bool partnerChanged = EquipPartnerId != ResetSlotItems[0];
                bool addOnChanged = EquipAddOnId != ResetSlotItems[1];
                bool noteSkinChanged = EquipNoteSkinId != ResetSlotItems[2];
                bool statuBarSkinChanged = EquipStatusBarSkinId != ResetSlotItems[3];

                MyItem myItem = null;
                // A newly equipped item loses its new mark. A slot emptied to 0 has no item to
                // update.
                if (partnerChanged && ResetSlotItems[(int)ItemInfo.TYPE.Partner] != 0)
                {
                    myItem = FindMyItem(ResetSlotItems[(int)ItemInfo.TYPE.Partner]);
                    if (myItem != null) myItem.IsNew = false;
                }

                if (addOnChanged && ResetSlotItems[(int)ItemInfo.TYPE.AddOn] != 0)
                {
                    myItem = FindMyItem(ResetSlotItems[(int)ItemInfo.TYPE.AddOn]);
                    if (myItem != null) myItem.IsNew = false;
                }

                if (noteSkinChanged && ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin] != 0)
                {
                    myItem = FindMyItem(ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin]);
                    if (myItem != null) myItem.IsNew = false;
                }

                if (statuBarSkinChanged && ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin] != 0)
                {
                    myItem = FindMyItem(ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin]);
                    if (myItem != null) myItem.IsNew = false;
                }

                SaveMyItemNewLabelInfo();

                // The local ids change only after the server confirms, so a failed request leaves
                // them as they were.
                EquipPartnerId = ResetSlotItems[(int)ItemInfo.TYPE.Partner];
                EquipAddOnId = ResetSlotItems[(int)ItemInfo.TYPE.AddOn];
                EquipNoteSkinId = ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin];
                EquipStatusBarSkinId = ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin];

                // The field is cleared before the callback runs, so a callback that starts another
                // equip keeps its own new callback.
                OnResetSlotItemsCallback callback = ResetSlotItemsCallback;
                ResetSlotItemsCallback = null;

                if (callback != null)
                    callback(partnerChanged, addOnChanged, noteSkinChanged, statuBarSkinChanged);
            }
            else if (CGameSystem.IsError(ret))
            {
                // On error the task is removed and a retry popup opens. OK resends the same
                // ResetSlotItems and registers the task again. Close leaves the slots unchanged,
                // and the stored callback is not called.
                LoadingIndicator.Close();
                SceneManager.RemoveGlobalTask(OnResetItemTask);
                CommonPopup.OpenTwoBtn(null, StringTable.Inst[StringTable.ID.NETWORK_FAILED_001]
                    , true
                    , StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY]
                    , StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE]
                    , (CommonPopup.PopupData x) =>
                    {
                        if(x.ok)
                        {
                            LoadingIndicator.Open(true);
                            CGameSystem.Req_SetSlotItem(ResetSlotItems[(int)ItemInfo.TYPE.Partner]
                            , ResetSlotItems[(int)ItemInfo.TYPE.AddOn]
                            , ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin]
                            , ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin]);
                            SceneManager.AddGlobalTask(OnResetItemTask);
                        }
                    });
            }
        }

        /// <summary>
        /// Starts from the currently equipped ids and replaces the slot of each listed item by its
        /// type. Unowned ids and other types are ignored, and a later id of the same type wins.
        /// Example: with partner 7 equipped, passing partner id 9 requests 9 and leaves the other
        /// three slots unchanged. The change is applied locally only when OnResetItemTask sees
        /// success.
        /// </summary>
        public void EquipItems(int[] itemIds, OnResetSlotItemsCallback callback)
        {
            ResetSlotItems[(int)ItemInfo.TYPE.Partner] = EquipPartnerId;
            ResetSlotItems[(int)ItemInfo.TYPE.AddOn] = EquipAddOnId;
            ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin] = EquipNoteSkinId;
            ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin] = EquipStatusBarSkinId;
            ResetSlotItemsCallback = callback;

            for(int I = 0, MaxI = itemIds.Length; I < MaxI; ++I)
            {
                int itemId = itemIds[I];
                MyItem itemData = FindMyItem(itemId);
                if (itemData == null)
                    continue;

                switch(itemData.Type)
                {
                    case ItemInfo.TYPE.Partner:
                        ResetSlotItems[(int)ItemInfo.TYPE.Partner] = itemId;
                        break;
                    case ItemInfo.TYPE.AddOn:
                        ResetSlotItems[(int)ItemInfo.TYPE.AddOn] = itemId;
                        break;
                    case ItemInfo.TYPE.NoteSkin:
                        ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin] = itemId;
                        break;
                    case ItemInfo.TYPE.StatusBarSkin:
                        ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin] = itemId;
                        break;
                }
            }

            LoadingIndicator.Open(false);
            CGameSystem.Req_SetSlotItem(ResetSlotItems[(int)ItemInfo.TYPE.Partner]
                , ResetSlotItems[(int)ItemInfo.TYPE.AddOn]
                , ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin]
                , ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin]);
            SceneManager.AddGlobalTask(OnResetItemTask);
        }

        /// <summary>
        /// Works like EquipItems, but sets each listed slot to 0, the empty value, and keeps the
        /// rest as equipped.
        /// </summary>
        public void UnequipSlots(ItemInfo.TYPE[] slots, OnResetSlotItemsCallback callback)
        {
            ResetSlotItems[(int)ItemInfo.TYPE.Partner] = EquipPartnerId;
            ResetSlotItems[(int)ItemInfo.TYPE.AddOn] = EquipAddOnId;
            ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin] = EquipNoteSkinId;
            ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin] = EquipStatusBarSkinId;
            ResetSlotItemsCallback = callback;

            for(int I = 0, MaxI = slots.Length; I < MaxI; ++I)
            {
                ItemInfo.TYPE removeSlot = slots[I];
                switch(removeSlot)
                {
                    case ItemInfo.TYPE.Partner:
                        ResetSlotItems[(int)ItemInfo.TYPE.Partner] = 0;
                        break;
                    case ItemInfo.TYPE.AddOn:
                        ResetSlotItems[(int)ItemInfo.TYPE.AddOn] = 0;
                        break;
                    case ItemInfo.TYPE.NoteSkin:
                        ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin] = 0;
                        break;
                    case ItemInfo.TYPE.StatusBarSkin:
                        ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin] = 0;
                        break;
                }
            }

            LoadingIndicator.Open(false);
            CGameSystem.Req_SetSlotItem(ResetSlotItems[(int)ItemInfo.TYPE.Partner]
                , ResetSlotItems[(int)ItemInfo.TYPE.AddOn]
                , ResetSlotItems[(int)ItemInfo.TYPE.NoteSkin]
                , ResetSlotItems[(int)ItemInfo.TYPE.StatusBarSkin]);
            SceneManager.AddGlobalTask(OnResetItemTask);
        }
        #endregion
    } // Class : MyItemCollection
    #endregion // [Subclass] : MyItemCollection

    #region [Member Variables] : MyItemCollection
    public MyItemCollection ItemCollection { get; private set; }
    #endregion

    #region [Subclass] : MyFrindCollection
    /// <summary>
    /// Declares a Friends array of FastArray lists, which this constructor leaves null.
    /// </summary>
    public class MyFrindCollection
    {
        #region [Constructor]
        public MyFrindCollection()
        {
        }
        #endregion // [Constructor]
        #region [Const Asset]
        public FastArray<FriendInfo>[] Friends { get; private set; }
        #endregion
    }

    #endregion
    #region [Member Variables] : MyFrindCollection
    public MyFrindCollection FriendCollection { get; private set; }
    #endregion // [Member Variables] : MyFirendCollection
}
