/*
 * Cycles a Text through the strings in frames, one step every delay seconds of unscaled time, so
 * it keeps animating while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextAnimation : MonoBehaviour
{
    private Text text;
    public string[] frames;
    public float delay;
    private int frame;
    private float time;

    void Awake()
    {
        text = GetComponent<Text>();
    }

    void Start()
    {
        SetFrame(0);
    }

    void Update()
    {
        time += Time.unscaledDeltaTime;
        if (time >= delay)
        {
            // Subtracting delay instead of zeroing keeps the leftover time, so frame timing does
            // not drift.
            time -= delay;
            SetFrame(frame + 1);
        }
    }

    void SetFrame(int newFrame)
    {
        frame = newFrame % frames.Length;
        text.text = frames[frame];
    }
}
