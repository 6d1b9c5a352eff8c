/*
 * Reads the saved best record for one disc and pattern pair from CGameSystem on each property
 * access; the struct stores only the two keys.
 */
using UnityEngine;

public struct RecordData
{
    public int DiscId { get; private set; }
    public DiscInfo.PATTERN_TYPE PatternType { get; private set; }

    public RecordData(int discId, DiscInfo.PATTERN_TYPE patternType)
    {
        DiscId = discId;
        PatternType = patternType;
    }

    public bool WasRecorded
    {
        get { return (0 != Score); }
    }

    public uint Score
    {
        // Clamped before the cast, so a negative value reads as 0 and anything above 9999999 reads
        // as 9999999; WasRecorded treats 0 as no record.
        get { return (uint)Mathf.Clamp(CGameSystem.Record_GetScore(DiscId, (int)PatternType), 0, 9999999); }
    }

    public ClassTable.Value Class
    {
        get { return (ClassTable.Value)CGameSystem.Record_GetClass(DiscId, (int)PatternType); }
    }

    public bool IsPerfect
    {
        get { return CGameSystem.Record_IsPerfect(DiscId, (int)PatternType); }
    }

    public bool IsAllcombo
    {
        get { return CGameSystem.Record_IsAllcombo(DiscId, (int)PatternType); }
    }
}
