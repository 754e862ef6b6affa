/// <summary>
/// Music for the fastest game speed. MusicManager forces it at speed 3; when the speed drops back
/// to 1 it gives way to the high-altitude music.
/// </summary>
public class AudioStateTime : MusicState
{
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
        stateName = "audiostatetime";
    }
    /// <summary>
    /// The returned name is the next state to play.
    /// </summary>
    public override string Break()
    {
        setspeed();
        Stop();
        return "audiostatealtitudehigh";
    }
}
