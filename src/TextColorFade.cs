/*
 * Fades a TextMesh's color between a and b with Color.Lerp whenever the value is set.
 */
using UnityEngine;

[AddComponentMenu("Fader/Text Color")]
[RequireComponent(typeof(TextMesh))]
public class TextColorFade : ValueFade
{
    /// <summary>
    /// Both colors default to transparent black until they are set in the Inspector.
    /// </summary>
    public Color a;
    public Color b;

    [Range(0f, 1f)]
    public float fade;

    private TextMesh textMesh;

    protected override void Init()
    {
        textMesh = GetComponent<TextMesh>();
    }

    protected override float GetValue()
    {
        return fade;
    }

    protected override void SetValue(float value)
    {
        fade = value;
        UpdateColor();
    }

    void UpdateColor()
    {
        textMesh.color = Color.Lerp(a, b, fade);
    }
}
