/*
 * Serializable time signature data holding beats, a mode string and a symbol property.
 */
using System;

namespace MusicXml.Domain
{
    [System.Serializable]
    public class MeterTime
    {
        public int Beats;

        public string Mode = string.Empty;

        public TimeSymbol Symbol { get; set; }
    }
}
