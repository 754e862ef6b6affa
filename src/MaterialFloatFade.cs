/*
 * Fades one float property of a material, using the renderer's material when none is assigned.
 * When the component is disabled, the property is written back to the value read in Start.
 */
using UnityEngine;

[AddComponentMenu("Fader/Material Float")]
public class MaterialFloatFade : ValueFade
{
    [Tooltip("Will use material on renderer if empty")]
    public Material material;
    public string property;

    private int propertyID;
    private float startValue;

    void Awake()
    {
        if (material == null)
        {
            Renderer renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                // Renderer.material returns this renderer's own material instance, so the fade is
                // not applied to the shared asset.
                material = renderer.material;
            }
        }
    }

    void OnDisable()
    {
        SetValue(startValue);
    }

    protected override void Init()
    {
        propertyID = Shader.PropertyToID(property);
        // This is read only after propertyID is set, because GetValue looks the property up by
        // that ID.
        startValue = GetValue();
    }

    protected override float GetValue()
    {
        return material.GetFloat(propertyID);
    }

    protected override void SetValue(float value)
    {
        material.SetFloat(propertyID, value);
    }
}
