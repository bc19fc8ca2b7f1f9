/*
 * Groups one bar's BMS objects by channel number, keeping each channel's objects in the order they
 * were added.
 */
using System.Collections.Generic;
using Random = System.Random;

namespace Mid2BMS
{
    public class BMSBarObject
    {
        public int barIdx;
        int cachedLength;
        private Dictionary<int, List<BMSObject>> dicBar = new Dictionary<int, List<BMSObject>>();
        public BMSBarObject()
        {
        }

        /// <summary>
        /// Creates a channel's list on first use and then appends to it; duplicates are kept.
        /// </summary>
        public void AddBMO(BMSObject obj)
        {
            if (dicBar.ContainsKey(obj.ch))
            {
                dicBar[obj.ch].Add(obj);
            }
            else
            {
                var objList = new List<BMSObject>();
                dicBar.Add(obj.ch, objList);
                dicBar[obj.ch].Add(obj);
            }

        }

        /// <summary>
        /// Returns the live dictionary, so any change the caller makes alters this bar's data.
        /// </summary>
        public Dictionary<int, List<BMSObject>> GetAllListOfChannelBMO()
        {
            return dicBar;
        }

        /// <summary>
        /// Returns null rather than an empty list for a channel with no objects, so callers must
        /// check for null.
        /// </summary>
        public List<BMSObject> GetListOfBMO(int channel)
        {
            if (dicBar.ContainsKey(channel))
            {
                return dicBar[channel];
            }
            return null;
        }
    }
 
}
