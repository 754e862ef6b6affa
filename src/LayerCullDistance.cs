/*
 * Pushes one cull distance per layer, and the choice of spherical culling, into the attached
 * camera when it wakes and when values are edited during play.
 */
using UnityEngine;
[RequireComponent(typeof(Camera))]
public class LayerCullDistance : MonoBehaviour
{
    public bool sphereCulling;
    public float[] distances = Memory.NewArray<float>(32);

    void Reset()
    {
        var cam = GetComponent<Camera>();
        // Reset fills every layer's distance with the camera's far clip plane.
        for (int i = 0; i < distances.Length; i++)
        {
            distances[i] = cam.farClipPlane;
        }
    }

    void OnValidate()
    {
        // Edits made outside play mode are applied at the next Awake.
        if (Application.isPlaying) { Apply(); }
    }

    void Awake() { Apply(); }

    void Apply()
    {
        var cam = GetComponent<Camera>();
        cam.layerCullSpherical = sphereCulling;
        cam.layerCullDistances = distances;
    }
}
