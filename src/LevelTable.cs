/*!
    @class      LevelTable
    @date   11/09/20
*/
public static class LevelTable
{
    /// <summary>
    /// Cumulative experience needed to reach each level: entry i is the threshold for level i+1, so
    /// the 99 entries cover levels 1 to 99.
    /// </summary>
    public static readonly int[] Exp = new int[] {
          0,     10,     30,     60,    100,    150,    210,    280,    360,    450,   //  1~10 各 レベルに必要な累積
        545,    644,    748,    857,    972,   1093,   1219,   1352,   1492,   1639,   // 11~20   経験値
       1793,   1954,   2004,   2182,   2369,   2565,   2771,   2988,   3215,   3453,
       3704,   3967,   4243,   4533,   4837,   5157,   5493,   5845,   6215,   6607,
       7023,   7464,   7931,   8426,   8951,   9508,  10081,  10683,  11314,  11978,
      12674,  13406,  14174,  14980,  15827,  16716,  17650,  18630,  19610,  20630,
      21690,  22792,  23939,  25132,  26372,  27662,  29003,  29803,  31400,  33061,
      34789, 36585, 38453, 40396, 42417, 44518, 46704, 47904, 50404, 53004,
      55708, 58520, 61445, 64487, 67650, 70940, 74361, 77919, 81620, 85469,
      89471, 93634, 97963, 102465, 107148, 108648, 114569, 120904, 130408
    };

    public static float CalcExpRatio(int level, int exp)
    {
        // Level 99 and any level below 1 report a full bar of 1.0.
        if (0 < level && level < 99)
        {
            //  最大の 99 以外の場合
            int idx = level - 1; //  要素番号は 0 始まり
            // Gives progress between this level's threshold and the next: level 2 with 20 exp
            // gives (20 - 10) / (30 - 10) = 0.5. The result is not clamped, so exp outside that
            // span gives values below 0 or above 1.
            float ratio = (float)(exp - LevelTable.Exp[idx]) / (float)(LevelTable.Exp[idx + 1] - LevelTable.Exp[idx]);
            return ratio;
        }

        return 1.0f;
    }
}
