/*
 * Shows one sprite from an editor-set list on this object's SpriteRenderer, chosen by index.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteArray : MonoBehaviour
{
    public Sprite[] sprites;

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetIndex(int index)
    {
        if (sprites.Length > 0)
        {
            // Out-of-range indices are clamped: with 3 sprites, -2 shows sprite 0 and 7 shows
            // sprite 2.
            index = Mathf.Clamp(index, 0, sprites.Length - 1);
            spriteRenderer.sprite = sprites[index];
        }
    }
}
