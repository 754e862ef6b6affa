/*
 * Scales UI elements between per-object min and max scales from one shared setting. Each instance
 * registers in a static list on Start and applies Options.UIScale; UpdateScaleToAll, or the
 * wrapper that takes the raw value, pushes a new value to all cached instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScalerMinMax : MonoBehaviour
{
    static List<UIScalerMinMax> cachedUIScalers;

    [SerializeField] Vector3 minScale;
    [SerializeField] Vector3 maxScale;

    RectTransform rectTransform;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        AddScaler(this);

        UpdateScale(((Options.UIScale - 0.35f) / 0.4f));
    }

    /// <summary>
    /// Rebuilds the cache from all loaded scalers when it is null or empty, then adds the caller
    /// once.
    /// </summary>
    static void AddScaler(UIScalerMinMax uiScaler)
    {
        if(cachedUIScalers == null || cachedUIScalers.Count == 0)
        {
            cachedUIScalers = new List<UIScalerMinMax>(FindObjectsOfType<UIScalerMinMax>());
        }

        if (!cachedUIScalers.Contains(uiScaler))
        {
            cachedUIScalers.Add(uiScaler);
        }
    }

    public static void UpdateScaleToAll(float scaleValue)
    {
        if (cachedUIScalers == null || cachedUIScalers.Count == 0)
        {
            cachedUIScalers = new List<UIScalerMinMax>(FindObjectsOfType<UIScalerMinMax>());
        }

        // Drops destroyed scalers, which Unity compares equal to null.
        cachedUIScalers.RemoveAll(s => s == null);

        for (int i = 0; i < cachedUIScalers.Count; i++)
        {
            cachedUIScalers[i].UpdateScale(scaleValue);
        }
    }

    public void UpdateScale(float scaleValue)
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        rectTransform.localScale = Vector3.Lerp(minScale, maxScale, scaleValue);
    }

    public void UpdateScaleToAllWrapper(float scaleValue)
    {
        // Lerp clamps t to 0..1, so a raw 0.55 gives (0.55-0.35)/0.4 = 0.5, midway between
        // minScale and maxScale.
        scaleValue = (scaleValue - 0.35f) / 0.4f;
        UpdateScaleToAll(scaleValue);
    }
}
