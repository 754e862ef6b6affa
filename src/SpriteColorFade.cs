/*
 * Fades a SpriteRenderer's color between a and b with Color.Lerp on each value set. By default
 * only alpha changes, from transparent white to white.
 */
using UnityEngine;

[AddComponentMenu("Fader/Sprite Color")]
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteColorFade : ValueFade
{
    [Range(0f, 1f)]
    public float fade;

    private SpriteRenderer spriteRenderer;
    public Color a = new Color (1f, 1f, 1f, 0f);
    public Color b = Color.white;

    protected override void Init()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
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
        spriteRenderer.color = Color.Lerp(a, b, fade);
    }
}
