/// <summary>
/// Music state for low camera altitude. Each update advances the active clip and moves on when it
/// finishes. Every Beat checks for High altitude and calls a break, which stops this state and
/// returns audiostatealtitudehigh.
/// </summary>
public class AudioStateAltitudeLow : MusicState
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
        stateName = "audiostatealtitudelow";
    }
    public override void Beat()
    {
        if (zoominput.GetAltitude() == CameraAltitude.High)
        {
            musicmanager.Break();
        }
    }
    public override void EightBeat() { }
    public override string Break()
    {
        setspeed();
        Stop();
        return "audiostatealtitudehigh";
    }
}
