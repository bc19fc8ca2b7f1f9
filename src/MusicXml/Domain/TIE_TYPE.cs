namespace MusicXml.Domain
{
    /// <summary>
    /// Whether a note starts or ends a tie (MusicXML's tie type), or has none.
    /// </summary>
    public enum TIE_TYPE
    {
        NONE,
        START,
        STOP,
    }
}
