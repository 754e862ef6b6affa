using UnityEngine;

/// <summary>
/// The game's log, as a bug report attaches it. Its backend collects the messages; the scene
/// object sets up a UnityLog backend if none is set yet.
/// </summary>
public class Log : MonoBehaviour
{
    public const string TAG = "Log";

    public static UnityLog Backend { get; set; }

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
    }

    /// <summary>
    /// Empty while no backend is set.
    /// </summary>
    public string GetLogString()
    {
        return Backend != null ? Backend.GetLogString() : string.Empty;
    }
}
