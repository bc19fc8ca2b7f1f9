/*
 * Collects BMS header entries as key/value strings; BPM values are clamped before they are stored
 * under the BPM key.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using UnityEngine;

public class BMSWriter
{
    private Dictionary<string, string> headerList_dic = new Dictionary<string, string>();
    public BMSWriter()
    {
    }

    public void AddBPMValue(int bpm)
    {
        // Clamps the value to 0..1000, so 1200 becomes 1000 and -5 becomes 0.
        int clampedBpm = Math.Min(1000, bpm);
        clampedBpm = Math.Max(0, clampedBpm);
        SafeAddBMSHeaderDic(GetBPMKey(), clampedBpm.ToString());
    }

    private string GetBPMKey()
    {
        return @"#BPM";
    }
    
    /// <summary>
    /// A repeated key overwrites the earlier value, so the last call wins.
    /// </summary>
    public void SafeAddBMSHeaderDic(string key, string value)
    {
        if (headerList_dic.ContainsKey(key))
        {
            headerList_dic[key] = value;
        }
        else
        {
            headerList_dic.Add(key, value);
        }
    }
}
