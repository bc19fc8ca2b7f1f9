using UnityEngine;

/// <summary>
/// The game's log, written to the player's log.
/// </summary>
public class LogManager : SingletonTemplate<LogManager>
{
    public void Log(string message)
    {
        Debug.Log(message);
    }
}
