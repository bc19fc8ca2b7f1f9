namespace MusicXml.Domain
{
    /// <summary>
    /// The kind of a MeasureElement's Element: a Note, a Backup or a Forward.
    /// </summary>
    public enum MeasureElementType
    {
        Note,
        Backup,
        Forward,
    }
}
