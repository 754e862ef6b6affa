using UnityEngine;

/// <summary>
/// The game's log, as a bug report attaches it. Its backend reads the messages from the log that
/// Unity keeps; the scene object sets up a UnityLog backend if none is set yet. The first one
/// (Startup's) lives through scene loads, so that a report from any scene finds it.
/// </summary>
public class Log : MonoBehaviour
{
    public const string TAG = "Log";

    public static UnityLog Backend { get; set; }

    private static Log persistent;

    public static Log GetInstance()
    {
        return Tag.GetComponent<Log>(TAG);
    }

    private void Awake()
    {
        if (Backend == null)
        {
            Backend = new UnityLog();
        }
        if (!persistent)
        {
            persistent = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Empty while no backend is set.
    /// </summary>
    public string GetLogString()
    {
        return Backend != null ? Backend.GetLogString() : string.Empty;
    }
}
