/// <summary>
/// Music state for high camera altitude. Each update advances the active clip and moves to the next
/// one when it finishes. On SixBeat, a Low altitude calls a break, which stops this state and names
/// audiostatealtitudelow as the next state.
/// </summary>
public class AudioStateAltitudeHigh : MusicState
{
    public ZoomInput zoominput;

    protected override void StateUpdate()
    {
        base.StateUpdate();
        activeClip.ClipUpdate(this);
        if (activeClip.Done())
        {
            setspeed();
            Next();
        }
    }
    protected override void StateStart()
    {
        stateName = "audiostatealtitudehigh";
    }
    public override void Beat() { }
    public override void SixBeat()
    {
        if (zoominput.GetAltitude() == CameraAltitude.Low)
        {
            musicmanager.Break();
        }
    }
    public override void EightBeat() { }
    public override string Break()
    {
        setspeed();
        Stop();
        return "audiostatealtitudelow";
    }
}
