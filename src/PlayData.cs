/*
 * Holds the running tallies of one play session: score, combo, fever and judgement counts,
 * accuracy and life gauge, plus a per-time-slice life gauge history and a list of fever intervals.
 * Clear zeroes every tally and then calls ClearLifeGaugeByTime, which refills the history and
 * empties the fever list.
 */
using System;

public class PlayData
{
    public uint PlainScore;
    public uint MaxCombo;
    public uint CurCombo;
    public uint FeverBonus;
    public float JudgementRateSum;
    public float Accuracy;
    /// <summary>
    /// Indexed by judgement kind; IsAllcombo reads the break slot, and Clear zeroes all 13 entries
    /// in place.
    /// </summary>
    public uint[] JudgementCnt = new uint[13];
    public uint JudgementAllCnt;
    public uint LuckyCnt;
    public uint BreakShieldCnt;
    public uint FeverCnt;
    public uint GaugeRefillCnt;
    public float LifeGauge;
    public const int N_TIME_SLICE = 2;
    /// <summary>
    /// Evaluates to 1000 / 2 = 500.
    /// </summary>
    public const int N_TIME_SLICE_MS = 1000 / N_TIME_SLICE;
    public const byte N_LIFE_BY_TIME_MAXVALUE = 254;
    public const byte N_LIFE_BY_TIME_NULLVALUE = 255;
    public FixedValueArray<byte> LifeGaugeByTime = new FixedValueArray<byte>(600);
    public FixedValueArray<FeverTime> FeverTimes = new FixedValueArray<FeverTime>(16);

    public bool IsPerfect { get { return 1f == Accuracy; } }
    public bool IsAllcombo { get { return 0 == JudgementCnt[(int)TALRARA.OBRAZODefine.ENUM_JUDGEMENT_BREAK]; } }

    public void Clear()
    {
        PlainScore = 0;
        MaxCombo = 0;
        CurCombo = 0;
        FeverBonus = 0;
        JudgementRateSum = 0;
        Accuracy = 0;
        JudgementAllCnt = 0;
        LuckyCnt = 0;
        BreakShieldCnt = 0;
        FeverCnt = 0;
        GaugeRefillCnt = 0;
        Array.Clear(JudgementCnt, 0, JudgementCnt.Length);
        LifeGauge = 0;

        ClearLifeGaugeByTime();
    }

    public void ClearLifeGaugeByTime()
    {
        LifeGaugeByTime.Clear();
        // Loops to Capacity rather than to a count, so every slot holds 255 afterwards and readers
        // can tell unwritten slots from gauge values of at most 254.
        for (int i = 0, e = LifeGaugeByTime.Capacity; i < e; ++i)
            LifeGaugeByTime[i] = N_LIFE_BY_TIME_NULLVALUE;
        FeverTimes.Clear();
    }

    public struct FeverTime
    {
        public short start;
        public short end;
    }
}
