using UnityEngine;

/// <summary>
/// Hands out the sound stores to every scene: the object that holds them (created at startup)
/// publishes them when it wakes, and they stay set after it is gone.
/// </summary>
public class GlobalSFXStore : MonoBehaviour
{
    [SerializeField]
    private SFXStore store;

    [SerializeField]
    private SFXStoreUI storeUI;

    public static SFXStore Store { get; private set; }

    public static SFXStoreUI StoreUI { get; private set; }

    private void Awake()
    {
        Store = store;
        StoreUI = storeUI;
    }
}
