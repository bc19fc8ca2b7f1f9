/*
 * Holds one chart object: its bar, channel, wav id and position as a fraction, and sorts objects
 * by that position. Numerator, Denominator and ToString all double the numerator and denominator
 * together until the denominator is at least 16, which keeps the value but moves it onto a finer
 * grid.
 */
using System;
using UnityEngine;

namespace Mid2BMS
{
    public struct BMSObject : System.IComparable<BMSObject>
    {
        public int bar;
        public int ch;
        public int wav;
        public Frac t;	// 0が小節の先頭
        public Frac startTime;
        public Frac endTime;
        public int barLength;

        /// <summary>
        /// In this short form, t and startTime take the same time, endTime is zero and barLength is
        /// one.
        /// </summary>
        public BMSObject(int _bar, int channel, int wavid, Frac time)
        {
            bar = _bar;
            ch = channel;
            wav = wavid;
            t = time;
            startTime = time;
            endTime = 0;
            barLength = 1;
        }
        public BMSObject(int _bar, int _channel, int _wavid, Frac _startTime, Frac _endTime, int _barLength)
        {
            bar = _bar;
            ch = _channel;
            wav = _wavid;
            t = _startTime;
            startTime = _startTime;
            endTime = _endTime;
            barLength = _barLength;
        }

        /// <summary>
        /// 譜面上の出現時間順にソートするIComparableインタフェース実装
        /// 実際にソートされているかどうかの処理は呼び出しもとに依存する
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public int CompareTo(BMSObject b)
        {
            return this.t.CompareTo(b.t);
        }

        public long Numerator
        {
            get
            {

                long n = t.n;
                long d = t.d;
                // The loop needs a positive denominator to stop. Worked through: 3/4 becomes 12/16
                // and 1/3 becomes 8/24, while 5/32 is left as it is.
                while (d < 16)
                {
                    n *= 2;
                    d *= 2;
                }
                return n;
            }
            private set { }
        }
        public long Denominator
        {
            get
            {

                long n = t.n;
                long d = t.d;
                // Uses the same scaling as Numerator, so the returned pair always equals t.
                while (d < 16)
                {
                    n *= 2;
                    d *= 2;
                }
                return d;
            }
            private set { }
        }

        public BMSObjectType Type
        {
            get
            {
                // The object type depends on the channel alone.
                return BMSParser.BMSChannelToObjectType(ch);
            }
        }

        public override string ToString()
        {
            long n = t.n;
            long d = t.d;
            while (d < 16)
            {
                n *= 2;
                d *= 2;
            }
            // With t = 3/4, the output is #000, then 12/16, then the wav id in upper-case base 36.
            return "#" + (n / d).ToString("D3") + "\t" + (n % d) + "/" + d + "\t#WAV" + BMSParser.IntToHex36Upper(wav);
        }
    }
}
