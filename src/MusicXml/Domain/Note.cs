/*
 * Serializable note record holding placement, pitch, lyric and tie fields, most of which default
 * to -1 or empty. Notes sort by measure, then by horizontal position, then by duration.
 */
using UnityEngine;
using System;

namespace MusicXml.Domain
{
    [System.Serializable]
    public class Note : System.IComparable<Note>
    {
        public int Part = -1;
        public int Measure = -1;
        public string Type = string.Empty;
        public int Voice = -1;
        public int Duration = -1;
        public bool IsChordTone = false;
        public bool IsSlash = false;
        public bool IsRest = false;
        public bool IsBackup = false;
        public TIE_TYPE TieType = TIE_TYPE.NONE;
        public TIE_TYPE TieTypeNext = TIE_TYPE.NONE;
        public Lyric Lyric = new Lyric();
        public Pitch Pitch = new Pitch();
        public int Staff = -1;
        public int PosMeasure = -1;

        public float Xpos = 0;
        public float Ypos = 0;

        /// <summary>
        /// For example, two notes in measure 3 at Xpos 10 with durations 4 and 2 put the duration 2
        /// note first. The Xpos check is an exact float comparison, and a null other throws.
        /// </summary>
        public int CompareTo(Note other)
        {
            if (this.Measure == other.Measure)
            {
                if (this.Xpos == other.Xpos)
                {
                    return this.Duration.CompareTo(other.Duration);
                }
                return this.Xpos.CompareTo(other.Xpos);
            }
            return this.Measure.CompareTo(other.Measure);
        }
    }
}
