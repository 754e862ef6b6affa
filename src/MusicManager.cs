/*
 * Switches the active MusicState of an adaptive score in step with a Metronome, as a scene
 * singleton found by tag. Start subscribes Beat, SixBeat and EightBeat to the metronome and starts
 * the altitude-high state. The Break methods stop the current state and leave a state name in
 * returnstate, and the next Beat turns that name into a SetState call, so switches land on a tick.
 * EightBeat moves to the plenty state while births stay high, and SetState carries the old state's
 * song position into the new one.
 */
using UnityEngine;
using System;

public class MusicManager : MonoBehaviour
{
	//instance
	static MusicManager instance;
	
	//tag
	public const string TAG = "MusicManager";
	
	//public
	public Metronome metronome;
	public AudioStateTime timestate;
	public AudioStateAltitudeLow altitudelowstate;
	public AudioStateAltitudeHigh altitudehighstate;
	public AudioStatePlenty plentystate;
	public AudioStateFillin fillinstate;
	[NonSerialized]
	public int gamespeed;
	[NonSerialized]
	public float births;
	[NonSerialized]
	public bool playfromzero;
	
	//private reference
	SFXSpeedControl sfxspeedcontrol;
	
	//private
	float songposition;
	/// <summary>
	/// Pending state name that Beat reads; empty means no switch is pending, and a name Beat does
	/// not match stays stored.
	/// </summary>
	string returnstate = string.Empty;
	MusicState workingstate;
	MusicState oldstate;
	const float DELTA_TIME = 60.0f;
	
	public static MusicManager GetInstance()
	{
		if (!instance)
		{
			instance = Tag.GetComponent<MusicManager>(TAG);
		}
		return instance;
	}

	void OnDestroy()
	{
		instance = null;
	}

	public string getOldState()
	{
		return oldstate.stateName;
	}

	public float getdeltaTime()
	{
		return DELTA_TIME;
	}

	void Beat()
	{
		workingstate.Beat();
		switch (returnstate)
		{
			case "audiostatealtitudelow":
				SetState(altitudelowstate);
				returnstate = string.Empty;
			break;
			case "audiostatealtitudehigh":
				SetState(altitudehighstate);
				returnstate = string.Empty;
				break;
			case "audiostatetime":
				SetState(timestate);
				returnstate = string.Empty;
				break;
			case "audiostatefillin":
				SetState(fillinstate);
				returnstate = string.Empty;
				break;
		}
	}

	public void SixBeat()
	{
		workingstate.SixBeat();
	}
	public void BreakTo(string _statename)
	{
		workingstate.Break();
		returnstate = _statename;
	}
	
	public void Break()
	{
		returnstate = workingstate.Break();;
	}

	/// <summary>
	/// Only speed 1 while the time state plays schedules a break. Speed 3 switches at once to the
	/// first AudioStateTime found in the scene, which need not be the timestate field, and speeds 0
	/// and 2 change nothing.
	/// </summary>
	public void BreakSpeed(bool doChange = true)
	{
		if (!doChange) {
			return;
		}
		gamespeed = sfxspeedcontrol.speed;
		switch (gamespeed) {
			case 0:
				break;
			case 1:
				if ((workingstate.stateName == "audiostatetime")) {
					returnstate = workingstate.Break();
				}
				break;
			case 2:
				break;
			case 3:
				SetState(FindObjectOfType<AudioStateTime>());
				break;
		}
	}

	public void BreakSpecific(MusicState _state)
	{
        if (workingstate.stateName == _state.stateName)
        {
    		returnstate = workingstate.Break();
    	}
	}
	/// <summary>
	/// While the fillin state plays, the early return also skips the births decay below.
	/// </summary>
	void EightBeat()
	{
		workingstate.EightBeat();
		if (((births/60.0f) > 0.03f) && (workingstate.stateName != "audiostateplenty")) {
			if (workingstate.stateName == "audiostatefillin") {
				return;
			}
			playfromzero = true;
			SetState(plentystate);
		}
		births -= 2;
		if (births < 0) {
			births = 0;
		}
	}

	//set the music state to play
	public void SetState(MusicState _state)
	{
		// States are matched by stateName rather than by reference, so a state with the same name
		// whose clip is running is not restarted.
		if ((workingstate.stateName == _state.stateName) && (workingstate.currentClip().isrunning()))
        {
            return;
        }
		if (workingstate != null)
		{
			oldstate = workingstate;
			if (workingstate.currentClip().isrunning()) {
				workingstate.Break();
			}
	        songposition = workingstate.getSongPosition();
		}
		workingstate = _state;
        // Resumes the new state at the old position unless that lies past its clip's end; leaving
        // at 95 s into an 80 s clip restarts at 0.
        if (songposition > workingstate.audiosource.clip.length)
        {
			metronome.ChangeTempo(workingstate.bpm);
            workingstate.Play(0.0f);
        }
        else
        {
        	metronome.ChangeTempo(workingstate.bpm);
			if (!playfromzero) {
	            workingstate.Play(songposition);
	        } else {
	        	workingstate.Play(0.0f);
	        	playfromzero = false;
	        }
        }
	}

	void Start()
	{
		//add event listener methods to metronome.tick
		metronome.Tick.AddListener(Beat);
		metronome.SixSteps.AddListener(SixBeat);
		metronome.EightMeasure.AddListener(EightBeat);
		//beginning playing 
		workingstate = altitudehighstate;
		metronome.ChangeTempo(workingstate.bpm);
        workingstate.Play(0.0f);
        
	}

    void Awake()
    {
    	sfxspeedcontrol = GetComponent<SFXSpeedControl>();
    	if (sfxspeedcontrol == null) {
    		Debug.LogError("musicmanager has no sfxspeedcontrol!", this);
    	}
    }
}
