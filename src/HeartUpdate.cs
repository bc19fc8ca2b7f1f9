using System;

/// <summary>
/// Keeps the server's time, as the last login answered it, beside the device time it came at.
/// </summary>
public class HeartUpdate
{
    public static readonly HeartUpdate instance = new HeartUpdate();

    private DateTime serverTime;
    private DateTime receivedAt;

    public void SetServerTime(DateTime time)
    {
        serverTime = time;
        receivedAt = DateTime.Now;
    }
}
