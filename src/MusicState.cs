/*
 * Base class for one layer of the adaptive score. Awake adds a looping AudioSource and an
 * AudioFade to this object, routes the output to mixerGroup and loads the first MusicClip and its
 * bpm. Play and Stop set the position and start a fade, and Update clears fading once the fade
 * time in audiofade.speed has passed. Next steps through musicClips in a cycle. Subclasses hook in
 * through StateStart, StateUpdate, Beat, SixBeat, EightBeat and Break, the last four being what
 * MusicManager calls.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

public abstract class MusicState : MonoBehaviour
{

	//public
	public string stateName;
	public AudioMixerGroup mixerGroup;
	public List<MusicClip> musicClips;

	[NonSerialized]
	public AudioSource audiosource;
	[NonSerialized]
	public bool fading;
    [NonSerialized]
    public float bpm;

	//protected
	protected int clipIndex;
	protected MusicManager musicmanager;
	protected MusicClip activeClip;

	AudioFade audiofade;
	float songposition;
	float timeplayed;
	float timer;

	void Awake()
	{
		musicmanager = MusicManager.GetInstance();
		// Any inspector value is replaced here, and MusicManager compares states by this name.
		stateName = "musicstate";
		audiosource = gameObject.AddComponent<AudioSource>();
		audiofade = gameObject.AddComponent<AudioFade>();
		audiosource.loop = true;
		audiosource.playOnAwake = false;
		audiosource.bypassReverbZones = true;
		audiosource.outputAudioMixerGroup = mixerGroup;
		// With no clips, activeClip stays null and bpm stays 0, so the setspeed call below divides
		// by zero and sets audiofade.speed to infinity.
		if (musicClips.Count > 0) {
			activeClip = musicClips[0];
			audiosource.clip = activeClip.clip;
            bpm = activeClip.bpm;
            setspeed();
		} else {
			Debug.LogError(stateName + ": no. of clips in state is 0!", this);
		}
		audiosource.volume = 0;
		audiofade.ignoreTimeScale = true;
		audiofade.max = 1.0f;
		audiofade.min = 0.0f;
		audiofade.startStop = true;
		audiofade.onStart = ValueFade.StartAction.Nothing;
		setspeed();
		timer = 0.0f;
	}


	void Start()
	{
        StateStart();
	}

    public bool nearlydone()
    {
        // True in the last two seconds; for a 120 s clip, from 118 s on.
        if (audiosource.time >= (audiosource.clip.length-2.0f))
        {
            return true;
        }
        return false;
    }

	void Update()
    {
        // getSongPosition returns this cached value, so it lags the source by up to one frame.
        songposition = audiosource.time;
        timeplayed     += Time.unscaledDeltaTime;
        if (fading)
        {
            timer += Time.unscaledDeltaTime;
            if (timer >= audiofade.speed)
            {
                timer = 0.0f;
                fading = false;
            }
        }
        StateUpdate();
    }

	public virtual void SixBeat() {}
	#region virtual
    protected virtual void StateUpdate() {}
    protected virtual void StateStart() {}
    public virtual float getSongPosition() { return songposition; }
    public virtual void Beat() { }
    public virtual void EightBeat() { }
	/// <summary>
	/// The base version resets the fade to half a beat, fades out, and returns an empty string,
	/// which leaves MusicManager with no switch pending.
	/// </summary>
	public virtual string Break()
	{
		setspeed();
		Stop();
		return string.Empty;
	}
    #endregion

	public void Next() {
		int size = (musicClips.Count - 1);
		// With 3 clips, index 2 wraps back to 0. The next clip's fade is stretched to 10 seconds.
		if (clipIndex < size) {
			activeClip.Done();
			activeClip.Stop();
			clipIndex++;
		} else {
			activeClip.Done();
			activeClip.Stop();
			clipIndex = 0;
		}
		activeClip = musicClips[clipIndex];
		audiosource.clip = activeClip.clip;
		bpm = activeClip.bpm;
        setspeed(10.0f);
		Play(0.0f);
		activeClip.Play();
	}

	//public methods
	//set fading coroutine speed according to music tempo
	public void setspeed(float seconds)
	{
		audiofade.speed = seconds;
	}

	public void setspeed()
	{
		// At 120 bpm a beat is 0.5 s, so fades last 0.25 s.
		float secondsPerBeat = 60.0f/bpm;
		audiofade.speed = (secondsPerBeat)/2.0f;
	}

	public virtual void Play(float position)
	{
		audiosource.time = position;
		audiosource.volume = 0;
		activeClip.Play();
		FadeIn();
	}

	public MusicClip currentClip()
	{
		return activeClip;
	}

	public void Stop()
	{
		activeClip.Stop();
		FadeOut();
	}

	//to fade in the state
	public void FadeIn()
	{
		audiofade.StartFadeIn();
		fading = true;
	}

	//to fade out the state
	public void FadeOut()
	{
		audiofade.StartFadeOut();
		fading = true;
	}

}
