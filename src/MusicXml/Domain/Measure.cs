/*
 * Serializable measure data holding repeat flags, generic elements, notes and attributes. Width
 * and number start at -1, and the lists and the attributes object are preallocated, so none of
 * them start null.
 */
using System.Collections.Generic;

namespace MusicXml.Domain
{
    [System.Serializable]
    public class Measure
    {
        public bool StartRepeat, EndRepeat;
        public float Width = -1f;
        public int Number = -1;
        public List<MeasureElement> MeasureElements = new List<MeasureElement>();
        public List<Note> MeasureNotes = new List<Note>();
        public MeasureAttributes Attributes = new MeasureAttributes();
    }
}
