using System;

/// <summary>
/// The missions of a cleared stage as bits of one byte (InGameManager.MissionClearCnt, QuestActObj.actMissionClear).
/// </summary>
[Flags]
public enum MissionClearFlag : byte
{
    None = 0,
    HP_REMAIN = 0x2,
    FEVER_COMPLETE = 0x4,
    COMBO_COMPLETE = 0x8,
}
