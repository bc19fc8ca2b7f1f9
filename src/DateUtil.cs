using System;

public static class DateUtil
{
    /// <summary>
    /// The local date and time in 14 digits, as 20261214093000.
    /// </summary>
    public static string GetDate14Now()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmss");
    }
}
