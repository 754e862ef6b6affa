using System;
using UnityEngine;

/// <summary>
/// One clip of a music state with its tempo. It runs from Play to Stop and is done once the state's
/// looping AudioSource has played it through, i.e. has wrapped back to its start.
/// </summary>
[Serializable]
public class MusicClip
{
    public AudioClip clip;
    public float bpm;

    private bool running;
    private bool playedThrough;
    private float lastTime;

    public void Play()
    {
        running = true;
        playedThrough = false;
        lastTime = 0f;
    }

    public void Stop()
    {
        running = false;
    }

    public bool isrunning()
    {
        return running;
    }

    public void ClipUpdate(MusicState state)
    {
        if (!running)
            return;

        float time = state.audiosource.time;
        if (time < lastTime)
            playedThrough = true;
        lastTime = time;
    }

    public bool Done()
    {
        return running && playedThrough;
    }
}
