/*
 * Serializable clef data made of a sign string, empty by default, and a line number.
 */
namespace MusicXml.Domain
{
    [System.Serializable]
    public class Clef
    {
        public string Sign = string.Empty;

        public int Line;
    }
}
