/*
 * Fades a UI Graphic's color between colors a and b. The faded value is stored in fade, and
 * Color.Lerp is applied on every set. The default a is transparent white, so a plain fade changes
 * only alpha.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Fader/Graphic")]
[RequireComponent(typeof(Graphic))]
public class GraphicFade : ValueFade
{
    [Range(0f, 1f)]
    public float fade;

    private Graphic graphic;
    public Color a = new Color(1f, 1f, 1f, 0f);
    public Color b = Color.white;

    protected override void Init()
    {
        graphic = GetComponent<Graphic>();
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
        graphic.color = Color.Lerp(a, b, fade);
    }
}
