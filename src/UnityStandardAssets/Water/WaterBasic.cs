/*
 * Scrolls a water material's wave offset over time: each frame the wave speed vector is multiplied
 * by time/20 times the wave scale. Every component is wrapped into [0, 1) and written back.
 * Because the material is shared, every renderer that uses it scrolls too, and this also runs in
 * edit mode.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterBasic : MonoBehaviour
    {

        // Update is called once per frame
        private void Update ()
        {
            var renderer = GetComponent<Renderer> ();
            if (!renderer) {
                return;
            }

            var material = renderer.sharedMaterial;
            if (!material) {
                return;
            }

            var vector = material.GetVector ("WaveSpeed");
            var scale = material.GetFloat ("_WaveScale");

            var t = Time.time / 20.0f;
            var offset = (vector) * (t * scale);

            // Repeat wraps each component into [0, 1), e.g. 2.3 becomes 0.3, so the offset stays
            // small as time grows.
            var offsetVector = new Vector4 (Mathf.Repeat (offset.x, 1.0f), Mathf.Repeat (offset.y, 1.0f), Mathf.Repeat (offset.z, 1.0f), Mathf.Repeat (offset.w, 1.0f));

            material.SetVector ("_WaveOffset", offsetVector);
        }

    }
}
