/*
 * Loads quests from two CSV byte buffers into a dictionary keyed by quest id. Open builds the
 * quest rows first, adds a placeholder under id -1, and then attaches mission descriptions to the
 * quests they name. A second Open clears the map before rebuilding.
 */
using System;
using System.Collections.Generic;

public sealed class QuestTable
{
    private Dictionary<int, QuestInfo> Map;

    public QuestInfo this[int id]
    {
        get
        {
            // An unknown id is logged with the table size and yields null instead of throwing.
            try { return Map[id]; }
            catch(Exception exp)
            {
                UnityEngine.Debug.LogWarning(exp);
                UnityEngine.Debug.LogWarning("bad quest id = " + id + ", size = " + Map.Count);
                return null;
            }
        }
    }

    public enum BUILD_IDX
    {
        N_ID,
        N_NAME,
        N_DESC,
        MaxNum
    };
    public enum BUILD_MISSION_IDX
    {
        N_ID,
        N_DESC,
        MaxNum
    };

    public void Open(byte[] csvFileByte, byte[] csvMissionFileByte)
    {
        if (null == Map)
            Map = new Dictionary<int, QuestInfo>(1024);
        else
            Close();

        Build(csvFileByte);
        BuildMissions(csvMissionFileByte);
    }

    public void Close()
    {
        Map.Clear();
    }

    private void Build(byte[] csvFileByte)
    {
        CSVParser csvParser = new CSVParser(csvFileByte);
        string[] rowTokens;

        while (null != (rowTokens = csvParser.ReadLine()))
        {
            // int.Parse throws on a non-numeric id and Map.Add throws on a repeated one; a row
            // with id -1 makes the later placeholder Add throw.
            int id = int.Parse(rowTokens[(int)BUILD_IDX.N_ID]);
            string name = rowTokens[(int)BUILD_IDX.N_NAME];
            string description = rowTokens[(int)BUILD_IDX.N_DESC];

            QuestInfo qi = new QuestInfo();
            qi.Open(id, name, description);
            Map.Add(id, qi);
        }
        
        QuestInfo qi_invalid = new QuestInfo();
        qi_invalid.Open(-1, string.Empty, string.Empty);
        Map.Add(-1, qi_invalid);
    }

    private void BuildMissions(byte[] csvFileByte)
    {
        CSVParser csvParser = new CSVParser(csvFileByte);
        string[] rowTokens;

        while (null != (rowTokens = csvParser.ReadLine()))
        {
            int id = int.Parse(rowTokens[(int)BUILD_MISSION_IDX.N_ID]);
            string missionDescription = rowTokens[(int)BUILD_MISSION_IDX.N_DESC];

            // Indexes the dictionary directly, so a mission for an unknown quest id throws
            // KeyNotFoundException; row order sets each mission's index.
            Map[id].PushMissionDescription(missionDescription);
        }
    }
}
