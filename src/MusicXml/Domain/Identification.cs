/*
 * Serializable identification data holding composer and rights strings and a preallocated nested
 * Encoding.
 */
namespace MusicXml.Domain
{
    [System.Serializable]
    public class Identification
    {
        public string Composer = string.Empty;

        public string Rights = string.Empty;

        public Encoding Encoding = new Encoding();
    }
}
