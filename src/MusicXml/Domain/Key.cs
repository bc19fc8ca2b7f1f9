/*
 * Serializable key data made of an integer fifths count and a mode string.
 */
namespace MusicXml.Domain
{
    [System.Serializable]
    public class Key
    {
        public int Fifths;

        public string Mode = string.Empty;
    }
}
