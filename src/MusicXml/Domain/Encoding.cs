/*
 * Serializable encoding metadata holding software and description strings and an encoding date.
 */
using System;

namespace MusicXml.Domain
{
    [System.Serializable]
    public class Encoding
    {
        public string Software = string.Empty;

        public string Description = string.Empty;

        public DateTime EncodingDate = new DateTime();
    }
}
