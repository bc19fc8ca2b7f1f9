/*
 * Serializable holder for a single integer duration that defaults to zero.
 */
namespace MusicXml.Domain
{
    [System.Serializable]
    public class Backup
    {
        public int Duration;
    }
}
