namespace MusicXml.Domain
{
    /// <summary>
    /// A note's lyric; the score keeps no lyric text, so it holds nothing.
    /// </summary>
    [System.Serializable]
    public class Lyric
    {
    }
}
