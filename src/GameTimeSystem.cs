using UnityEngine;

/// <summary>
/// Base class for implementing a system that derives updates on different time intervals
/// </summary>
public abstract class GameTimeSystem : MonoBehaviour
{
    public GameTime gameTime { get; private set; }

    /// <summary>
    /// Registration is buffered and takes effect at GameTime's next ApplyModBuffer. If no GameTime
    /// is found, the system never registers.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (!gameTime)
        {
            gameTime = GameTime.GetInstance();

            if (!gameTime)
            {
                Debug.LogWarning("Could not find GameTime", this);
            }
        }

        if (gameTime)
        {
            gameTime.AddSystem(this);
        }
    }

    protected virtual void OnDisable()
    {
        // Removal is also buffered, so callbacks already in progress this step still run.
        if (gameTime)
        {
            gameTime.RemoveSystem(this);
        }
    }
}
