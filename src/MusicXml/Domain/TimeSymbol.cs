namespace MusicXml.Domain
{
    /// <summary>
    /// How a time signature is drawn (MusicXML's time symbol).
    /// </summary>
    public enum TimeSymbol
    {
        Normal,
        Common,
        Cut,
        SingleNumber,
    }
}
