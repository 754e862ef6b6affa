/*
 * Rotates the transform between Euler angles a and b by lerping quaternions that are built once in
 * Init. A toggle decides whether OnTrigger fades in or out.
 */
using UnityEngine;

[AddComponentMenu("Fader/Rotate")]
public class RotateFade : ValueFade
{
    public Vector3 a;
    public Vector3 b;

    [Range(0f, 1f)]
    public float fade;

    private Quaternion aq;
    private Quaternion bq;
    private bool toggle;

    protected override void Init()
    {
        UpdateQuaternions();
        // A fade past the halfway point counts as faded in, so the next trigger fades out.
        toggle = fade > 0.5f;
    }

    protected override float GetValue()
    {
        return fade;
    }

    protected override void SetValue(float value)
    {
        fade = value;
        UpdateRotation();
    }

    /// <summary>
    /// Flips on every fade start, including snaps and the onStart fade.
    /// </summary>
    protected override void OnBeginFade(float goal)
    {
        //invert direction
        toggle = !toggle;
    }

    void UpdateQuaternions()
    {
        aq = Quaternion.Euler(a);
        bq = Quaternion.Euler(b);
    }

    void UpdateRotation()
    {
        transform.rotation = Quaternion.Lerp(aq, bq, fade);
    }

    #region Triggers

    void OnTrigger()
    {
        if (toggle)
        {
            StartFadeOut();
        }
        else
        {
            StartFadeIn();
        }
    }

    #endregion
}
