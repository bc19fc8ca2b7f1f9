using System;

/// <summary>
/// One act of the quest map: its song, its tile, and the player's progress on it (saved with JsonUtility).
/// </summary>
[Serializable]
public class QuestActObj
{
    public int actIdx;
    public int scoreId;
    public bool isClear;
    public byte actMissionClear;
    public int tileUID;
    public bool preClear;
    public long score;
    public long timeRecord;

    public QuestActObj(int actIdx, int scoreId, int tileUID)
    {
        this.actIdx = actIdx;
        this.scoreId = scoreId;
        this.tileUID = tileUID;
    }

    public QuestActObj(int actIdx, int scoreId, bool isClear, byte actMissionClear, int tileUID, bool preClear, long score, long timeRecord)
    {
        this.actIdx = actIdx;
        this.scoreId = scoreId;
        this.isClear = isClear;
        this.actMissionClear = actMissionClear;
        this.tileUID = tileUID;
        this.preClear = preClear;
        this.score = score;
        this.timeRecord = timeRecord;
    }
}
