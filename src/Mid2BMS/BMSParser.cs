using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Mid2BMS
{
    /// <summary>
    /// Reads a BMS chart (a TextAsset under Resources): the #BPM and #WAVxx headers, and the channel
    /// lines "#bbbcc:data" where bbb is the bar, cc the channel (two decimal digits) and data pairs of
    /// base-36 ids ("00" is empty; channel 03 holds hexadecimal BPM values) spread evenly over the bar.
    /// Channel 02 holds the bar's length as a number and gives no objects. A line that does not fit is
    /// skipped with a warning; with no #BPM the chart runs at the format's default, 130.
    /// </summary>
    public class BMSParser : MonoBehaviour
    {
        const string Digits36 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        const double DefaultBPM = 130;

        List<BMSObject> m_listBmo = new List<BMSObject>();
        Dictionary<int, string> m_dicWav = new Dictionary<int, string>();

        public double BPM { get; private set; }
        public int LastBarIdx { get; private set; }

        /// <summary>
        /// Reads the chart now, then calls back; the objects come sorted by bar, then position.
        /// </summary>
        public void BMSLoadFile(string fileName, Action callback)
        {
            m_listBmo.Clear();
            m_dicWav.Clear();
            BPM = DefaultBPM;
            LastBarIdx = 0;

            TextAsset chart = Resources.Load<TextAsset>(fileName);
            if (chart == null)
            {
                Debug.LogWarning("BMS chart not found: " + fileName);
            }
            else
            {
                foreach (string rawLine in chart.text.Split('\n'))
                {
                    string line = rawLine.Trim();
                    if (line.StartsWith("#") && !ReadLine(line))
                    {
                        Debug.LogWarning("BMS line skipped: " + line);
                    }
                }
                m_listBmo = m_listBmo.OrderBy(o => o.bar).ThenBy(o => o.t).ToList();
            }

            if (callback != null)
            {
                callback();
            }
        }

        bool ReadLine(string line)
        {
            int colon = line.IndexOf(':');
            if (colon == 6)
            {
                return line.Skip(1).Take(5).All(char.IsDigit) && ReadChannel(int.Parse(line.Substring(1, 3)), int.Parse(line.Substring(4, 2)), line.Substring(7).Trim());
            }

            string[] header = line.Substring(1).Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string key = header.Length > 0 ? header[0].ToUpperInvariant() : string.Empty;
            string value = header.Length > 1 ? header[1].Trim() : string.Empty;
            if (key == "BPM")
            {
                double bpm;
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out bpm) || bpm <= 0)
                {
                    return false;
                }
                BPM = bpm;
            }
            else if (key.Length == 5 && key.StartsWith("WAV"))
            {
                int id = ParseId(key.Substring(3), 36);
                if (id < 0 || value.Length == 0)
                {
                    return false;
                }
                m_dicWav[id] = value;
            }
            return true;
        }

        bool ReadChannel(int bar, int channel, string data)
        {
            if (channel == 2)
            {
                double length;
                if (!double.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out length) || length <= 0)
                {
                    return false;
                }
            }
            else
            {
                if (data.Length == 0 || data.Length % 2 != 0)
                {
                    return false;
                }
                int count = data.Length / 2;
                var objects = new List<BMSObject>();
                for (int i = 0; i < count; i++)
                {
                    int id = ParseId(data.Substring(i * 2, 2), channel == 3 ? 16 : 36);
                    if (id < 0)
                    {
                        return false;
                    }
                    if (id != 0)
                    {
                        objects.Add(new BMSObject(bar, channel, id, new Frac(i, count)));
                    }
                }
                m_listBmo.AddRange(objects);
            }
            LastBarIdx = Math.Max(LastBarIdx, bar);
            return true;
        }

        /// <summary>
        /// The value of a two-character id in the given radix, or -1.
        /// </summary>
        static int ParseId(string id, int radix)
        {
            int value = 0;
            foreach (char c in id.ToUpperInvariant())
            {
                int digit = Digits36.IndexOf(c);
                if (digit < 0 || digit >= radix)
                {
                    return -1;
                }
                value = value * radix + digit;
            }
            return value;
        }

        public List<BMSObject> Getm_listBmo()
        {
            return m_listBmo;
        }

        /// <summary>
        /// The file name of #WAVxx, or an empty string for an id with none.
        /// </summary>
        public string GetWaveFileName(int id)
        {
            string name;
            return m_dicWav.TryGetValue(id, out name) ? name : string.Empty;
        }

        public static BMSObjectType BMSChannelToObjectType(int channel)
        {
            switch (channel)
            {
                case 1: return BMSObjectType.Bgm;
                case 2: return BMSObjectType.BarLength;
                case 3: return BMSObjectType.Bpm;
                case 4:
                case 6:
                case 7: return BMSObjectType.Bga;
                case 8: return BMSObjectType.ExtendedBpm;
                case 9: return BMSObjectType.Stop;
            }
            if (channel % 10 == 0 || channel < 11 || channel > 69)
            {
                return BMSObjectType.Unknown;
            }
            switch (channel / 10)
            {
                case 1:
                case 2: return BMSObjectType.Note;
                case 3:
                case 4: return BMSObjectType.InvisibleNote;
                default: return BMSObjectType.LongNote;
            }
        }

        /// <summary>
        /// Two upper-case base-36 digits: 1 is "01", 36 is "10", 1295 is "ZZ".
        /// </summary>
        public static string IntToHex36Upper(int value)
        {
            return Digits36[value / 36 % 36].ToString() + Digits36[value % 36];
        }
    }
}
