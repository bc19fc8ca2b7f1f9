using System;
using System.Globalization;
using UnityEngine;

public static class UnityUtil
{
    static int s_lastUID;

    /// <summary>
    /// A guest id for a new account: positive, from the time and chance.
    /// </summary>
    public static int GetUniqueGID()
    {
        return (int)((DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond) % 1000000) * 1000 + UnityEngine.Random.Range(0, 1000);
    }

    /// <summary>
    /// An id for a placed object, never the same twice in one run.
    /// </summary>
    public static int MakeIntUID()
    {
        int uid = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond % int.MaxValue);
        if (uid <= s_lastUID)
        {
            uid = s_lastUID + 1;
        }
        s_lastUID = uid;
        return uid;
    }

    /// <summary>
    /// Reads a server date (ISO 8601, as the server sends it) as UTC.
    /// </summary>
    public static DateTime GetDateTime(string date)
    {
        DateTime result;
        if (DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result))
        {
            return result;
        }
        return DateTime.MinValue;
    }

    public static bool IsNullOrEmpty(string s)
    {
        return string.IsNullOrEmpty(s) || s == "null";
    }

    /// <summary>
    /// 1234567 gives "1,234,567".
    /// </summary>
    public static string GetMoneyText(int money)
    {
        return money.ToString("#,0", CultureInfo.InvariantCulture);
    }

    public static string GetMoneyTypeString(long money)
    {
        return money.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The time as its largest units, at most maxUnits of them: "2d 3h", "5m 10s".
    /// </summary>
    public static string GetRemainTimeString(TimeSpan time, int maxUnits)
    {
        if (time < TimeSpan.Zero)
        {
            time = time.Negate();
        }
        int[] values = { time.Days, time.Hours, time.Minutes, time.Seconds };
        string[] units = { "d", "h", "m", "s" };
        string text = string.Empty;
        int used = 0;
        for (int i = 0; i < values.Length && used < maxUnits; i++)
        {
            if (values[i] == 0 && used == 0 && i < values.Length - 1)
            {
                continue;
            }
            text += (used > 0 ? " " : "") + values[i] + units[i];
            used++;
        }
        return text;
    }

    /// <summary>
    /// A copy of prefab under parent, keeping the prefab's local placement.
    /// </summary>
    public static GameObject Attach(GameObject parent, GameObject prefab)
    {
        GameObject obj = UnityEngine.Object.Instantiate(prefab, parent.transform, false);
        obj.transform.localPosition = prefab.transform.localPosition;
        obj.transform.localScale = prefab.transform.localScale;
        obj.SetActive(true);
        return obj;
    }

    public static void SetLayerRecursively(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }
}
