/*
 * Models one quest: a table supplies id, name, raw description and up to five mission
 * descriptions, while type, level, mission and reward data are read live from CGameSystem by a key
 * set later. Open and PushMissionDescription fill in the static text. Update stores the key and
 * category and may call Build, which joins a date range, the description and per-mission progress
 * into the tagged Description string and refreshes IsMissionCompleted. Both text builders are
 * static, so all instances share them.
 */
using System;
using System.Text;
using UnityEngine;

public sealed class QuestInfo
{
    /// <summary>
    /// Maps a category to its localized name; None and MaxNum give an empty string.
    /// </summary>
    public static string GetCategoryText(CATEGORY category)
    {
        switch (category)
        {
            case CATEGORY.Week: return StringTable.Inst[StringTable.ID.QUEST_INDEX_001_WEEKLY_NAME];
            case CATEGORY.Game: return StringTable.Inst[StringTable.ID.QUEST_INDEX_002_COMMON_NAME];
            case CATEGORY.Level: return StringTable.Inst[StringTable.ID.QUEST_INDEX_003_LEVEL_NAME];
            default: return string.Empty;
        }
    }

    public CATEGORY Category { get; private set; }
    public int Id { get; private set; }

    public static bool IsExists(QuestInfo qi)
    {
        // A quest exists only when the object is non-null and the game system reports a type other
        // than -1 for its key.
        return null != qi && -1 != CGameSystem.GetQuest_Type(qi.Key);
    }

    public TYPE Type
    {
        get { return (TYPE)CGameSystem.GetQuest_Type(Key); }
    }

    public string Name { get; private set; }
    public string Description { get; private set; }

    public int Level
    {
        // Only Level quests carry a level, taken from the quest order; other categories report 0.
        get { return (CATEGORY.Level == Category ? CGameSystem.GetQuest_Order(Key) : 0); }
    }

    public int MissionSize
    {
        get { return CGameSystem.GetQuest_MissionSize(Key); }
    }
    public bool[] IsMissionCompleted { get; private set; }

    public int RewardSize
    {
        get { return CGameSystem.GetQuest_RewardSize(Key); }
    }
    public REWARD_TYPE GetRewardType(int idx)
    {
        return (REWARD_TYPE)CGameSystem.GetQuest_Reward_type(Key, idx);
    }
    public int GetRewardValue(int idx)
    {
        return CGameSystem.GetQuest_Reward_value(Key, idx);
    }

    /// <summary>
    /// Each handled type clears the shared builder before writing; for example, MaxPoint with value
    /// 300 gives "300 MAX", and Item gives an empty string.
    /// </summary>
    public string GetRewardDescription(int idx)
    {
        REWARD_TYPE type = GetRewardType(idx);
        int value = GetRewardValue(idx);
        switch (type)
        {
            case REWARD_TYPE.MaxPoint: SBReward.Length = 0; SBReward.Append(value).Append(" MAX"); break;
            case REWARD_TYPE.QPoint: SBReward.Length = 0; SBReward.Append(value).Append(" Q"); break;
            case REWARD_TYPE.Exp: SBReward.Length = 0; SBReward.Append(value).Append(" EXP"); break;
            case REWARD_TYPE.Item: SBReward.Length = 0; SBReward.Append(string.Empty); break;
        }
        return SBReward.ToString();
    }

    public void Open(int id, string name, string description)
    {
        Id = id;
        Name = name;
        DescriptionRaw = description;
    }

    /// <summary>
    /// Descriptions fill slots in call order, so the nth call supplies the text for mission index
    /// n-1 in Build; the array holds five, and a sixth call throws IndexOutOfRangeException.
    /// </summary>
    public void PushMissionDescription(string missionDescription)
    {
        MissionDescriptionRaw[MissionDescriptionCnt++] = missionDescription;
    }

    /// <summary>
    /// Key and category are stored first because Build reads both; Build runs only when build is
    /// true.
    /// </summary>
    public void Update(int key, CATEGORY category, bool build)
    {
        Key = key;
        Category = category;

        if (build)
            Build();
    }

    public void ForceDestroy()
    {
        CGameSystem.DeleteQuest(Key);
    }

    private void Build()
    {
        // For a missing quest, Description and IsMissionCompleted keep their previous values.
        if (!IsExists(this))
            return;

        SBDescription.Length = 0;
        // A weekly quest with a nonzero end date gets a tagged start ~ end line and a blank line
        // before the description.
        if(CATEGORY.Week == Category)
        {
            int date = CGameSystem.GetQuest_End_date(Key);
            if (0 != date)
            {
                SBDescription.Append(STR_DATE_BEGIN);
                SBDescription.Append(StringTable.Inst[StringTable.ID.QUEST_DETAIL_003_DATE]);
                SBDescription.Append(CGameSystem.GetQuest_Start_date(Key).ToDateString());
                SBDescription.Append(STR_DATE_RANGE);
                SBDescription.Append(date.ToDateString());
                SBDescription.Append(STR_DATE_END);
            }
        }
        SBDescription.Append(DescriptionRaw);
        SBDescription.Append('\n').Append('\n');

        int missionSize = CGameSystem.GetQuest_MissionSize(Key);
        IsMissionCompleted = new bool[missionSize];
        for (int i = 0; i < missionSize; ++i)
        {
            int countPlaying = CGameSystem.GetQuest_Mission_Play_count(Key, i);
            int countComplete = CGameSystem.GetQuest_Mission_Condition_count(Key, i);
            // A mission is completed when its play count equals its condition count; the flag is
            // stored and also chooses the tags below.
            bool isCompleted = IsMissionCompleted[i] = (countPlaying == countComplete);
            bool isNotZeroCountPlaying = 0 < countPlaying;

            SBDescription.Append(isCompleted ? STR_MISSION_COMPLETED_BEGIN : STR_MISSION_BEGIN);
            // A slot that was never pushed is null, and appending a null string adds nothing.
            SBDescription.Append(MissionDescriptionRaw[i]);
            // Completed missions use the plain parenthesis pair, a play count above zero uses the
            // playing pair, and zero uses the not-started pair; for example, 2 of 5 renders the
            // playing tags around "2 / 5".
            SBDescription.Append(isCompleted ? STR_MISSION_COUNT_COMPLETED_BEGIN : isNotZeroCountPlaying ? STR_MISSION_COUNT_PLAYING_BEGIN : STR_MISSION_COUNT_NOSTART_BEGIN);
            SBDescription.Append(countPlaying); SBDescription.Append(STR_MISSION_COUNT_CENTER); SBDescription.Append(countComplete);
            SBDescription.Append(isCompleted ? STR_MISSION_COUNT_COMPLETED_END : isNotZeroCountPlaying ? STR_MISSION_COUNT_PLAYING_END : STR_MISSION_COUNT_NOSTART_END);
            SBDescription.Append(isCompleted ? STR_MISSION_COMPLETED_END : STR_MISSION_END);
        }

        Description = SBDescription.ToString();
    }

    private const string STR_DATE_BEGIN = "[FFDD88]";
    private const string STR_DATE_RANGE = " ~ ";
    private const string STR_DATE_END = "[-]\n\n";
    private const string STR_MISSION_BEGIN = "[FFFF00]";
    private const string STR_MISSION_END = "[-]\n";
    private const string STR_MISSION_COMPLETED_BEGIN = "[00FF55]";
    private const string STR_MISSION_COMPLETED_END = "[-]\n";

    private const string STR_MISSION_COUNT_NOSTART_BEGIN = " [FF0000](";
    private const string STR_MISSION_COUNT_NOSTART_END = ")[-]";
    private const string STR_MISSION_COUNT_PLAYING_BEGIN = " [FF8866](";
    private const string STR_MISSION_COUNT_PLAYING_END = ")[-]";
    private const string STR_MISSION_COUNT_COMPLETED_BEGIN = " (";
    private const string STR_MISSION_COUNT_COMPLETED_END = ")";
    private const string STR_MISSION_COUNT_CENTER = " / ";

    private int Key;
    private string DescriptionRaw;
    private int MissionDescriptionCnt;
    private string[] MissionDescriptionRaw = new string[5];

    private static StringBuilder SBDescription = new StringBuilder(1024);
    private static StringBuilder SBReward = new StringBuilder(64);

    public enum CATEGORY
    {
        None = -1,
        Week,
        Game,
        Level,
        MaxNum
    };

    public enum TYPE
    {
        None = -1,
        GamePlay,
        Sns,
        Etc,
        MaxNum
    };

    public enum REWARD_TYPE
    {
        None = -1,
        MaxPoint,
        QPoint,
        Item,
        Exp,
        MaxNum
    };

    public const int N_WEEK = 0;
    public const int N_GAME = 1;
    public const int N_LEVEL = 2;
    public const int N_WEEK_COMPLETED = 3;
    public const int N_GAME_COMPLETED = 4;
    public const int N_LEVEL_COMPLETED = 5;
}
