/*
 * Keeps every canvas carrying this component scaled to the UI scale option. Each one joins a
 * shared static list in Start and applies Options.UIScale, and UpdateScaleToAll pushes a new scale
 * to every listed canvas. Destroyed ones leave the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Put on a canvas whose size follows the UI scale option: its CanvasScaler's scale factor is the
/// option's value.
/// </summary>
[RequireComponent(typeof(CanvasScaler))]
public class CanvasScale : MonoBehaviour
{
    static List<CanvasScale> cachedCanvasScales;

    void Start()
    {
        AddCanvasScale(this);
        UpdateScale(Options.UIScale);
    }

    static void AddCanvasScale(CanvasScale canvasScale)
    {
        // A null or empty list is refilled by a scene search, which may already include this
        // component, so Contains keeps it from being listed twice.
        if (cachedCanvasScales == null || cachedCanvasScales.Count == 0)
        {
            cachedCanvasScales = new List<CanvasScale>(FindObjectsOfType<CanvasScale>());
        }
        if (!cachedCanvasScales.Contains(canvasScale))
        {
            cachedCanvasScales.Add(canvasScale);
        }
    }

    void OnDestroy()
    {
        if (cachedCanvasScales != null)
        {
            cachedCanvasScales.Remove(this);
        }
    }

    public static void UpdateScaleToAll(float scale)
    {
        if (cachedCanvasScales == null || cachedCanvasScales.Count == 0)
        {
            cachedCanvasScales = new List<CanvasScale>(FindObjectsOfType<CanvasScale>());
        }
        for (int i = 0; i < cachedCanvasScales.Count; i++)
        {
            cachedCanvasScales[i].UpdateScale(scale);
        }
    }

    public void UpdateScale(float scale)
    {
        GetComponent<CanvasScaler>().scaleFactor = scale;
    }
}
