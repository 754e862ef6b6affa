using UnityEngine;

/// <summary>
/// Put on UI that the world camera's mouse controls must not reach through: pressing over it does
/// not drag or click the world, and with blocksZoom the wheel does not zoom either.
/// </summary>
public class MouseFunctionBlocker : MonoBehaviour
{
    public bool blocksZoom = true;
}
