/*
 * Serializable repeat ranges. A Repeat spans a start and an end measure, both 1 by default, and
 * lists EndingRepeat entries, each with an index and its own measure range.
 */
using System;
using System.Collections.Generic;

namespace MusicXml.Domain
{
    [Serializable]
    public class Repeat
    {
        public Repeat() { }
        public int StartMeasure = 1;
        public int EndMeasure = 1;

        public List<EndingRepeat> repeatEndingList = new List<EndingRepeat>();

        /// <summary>
        /// Copies both range values and appends a new EndingRepeat for each source ending. Entries
        /// already in this list are kept, so copying twice duplicates the endings.
        /// </summary>
        public void Copy(Repeat origin_obj)
        {
            StartMeasure = origin_obj.StartMeasure;
            EndMeasure = origin_obj.EndMeasure;

            foreach(var origin_ending_repeat in origin_obj.repeatEndingList)
            {
                repeatEndingList.Add(new EndingRepeat(origin_ending_repeat.Idx, origin_ending_repeat.StartMeasure, origin_ending_repeat.EndMeasure));
            }
        }
    }

    [Serializable]
    public class EndingRepeat
    {
        public EndingRepeat() { }

        public EndingRepeat(int endingIdx, int startMeasure, int endMeasure)
        {
            Idx = endingIdx;
            StartMeasure = startMeasure;
            EndMeasure = endMeasure;
        }

        public int Idx = 1;
        public int StartMeasure = 1;
        public int EndMeasure = 1;
    }
}
