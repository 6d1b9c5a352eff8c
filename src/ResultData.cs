/*
 * Summarizes the latest play result. The constructor copies break count, accuracy and max combo
 * from PlayData, while scores, bonuses, flags, rewards and class are asked of CGameSystem on every
 * read.
 */
using UnityEngine;

public sealed class ResultData
{
    public ResultData(PlayInfo playInfo, PlayData playData)
    {
        // These are value copies, so later changes to the PlayData do not show here.
        BreakCount = playData.JudgementCnt[(int)TALRARA.OBRAZODefine.ENUM_JUDGEMENT_BREAK];
        Accuracy = playData.Accuracy;
        MaxCombo = playData.MaxCombo;
    }

    public uint ScoreCurrent
    {
        get { return (uint)Mathf.Clamp(CGameSystem.GetScore_Result(), 0, 9999999); }
    }

    public uint ScoreBonus
    {
        get { return (uint)Mathf.Clamp(CGameSystem.GetScore_bonus_Result(), 0, 9999999); }
    }

    public uint LuckyBonus
    {
        get { return (uint)Mathf.Clamp(CGameSystem.GetLuck_bonus_Result(), 0, 9999999); }
    }

    public uint BreakCount { get; private set; }

    public bool IsPerfect
    {
        get { return CGameSystem.IsPerfect_Result(); }
    }
    public bool IsAllcombo
    {
        get { return CGameSystem.IsAllcom_Result(); }
    }
    public bool IsNewRecord
    {
        get { return CGameSystem.IsNewRecord(); }
    }

    public uint Exp
    {
        // Rewards clamp to 0..99999 and scores to 0..9999999; for example, an experience result of
        // 123456 reads as 99999.
        get { return (uint)Mathf.Clamp(CGameSystem.GetObtain_exp_Result(), 0, 99999); }
    }

    public uint MaxPoint
    {
        get { return (uint)Mathf.Clamp(CGameSystem.GetObtain_gamemoney_Result(), 0, 99999); }
    }

    public float Accuracy { get; private set; }

    public ClassTable.Value ClassCurrent
    {
        get { return (ClassTable.Value)CGameSystem.GetJudg_Result(); }
    }
    public uint MaxCombo { get; private set; }
}
