/*
 * Serializable part holding id and name strings and its list of measures.
 */
using System.Collections.Generic;

namespace MusicXml.Domain
{
    [System.Serializable]
    public class Part
    {
        public string Id = string.Empty;

        public string Name = string.Empty;

        public List<Measure> Measures = new List<Measure>();
    }
}
