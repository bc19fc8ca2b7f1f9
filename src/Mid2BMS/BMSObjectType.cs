namespace Mid2BMS
{
    /// <summary>
    /// What a BMS channel holds (BMSParser.BMSChannelToObjectType).
    /// </summary>
    public enum BMSObjectType
    {
        Unknown,
        Bgm,
        BarLength,
        Bpm,
        Bga,
        ExtendedBpm,
        Stop,
        Note,
        InvisibleNote,
        LongNote,
    }
}
