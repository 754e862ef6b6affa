/// <summary>
/// Music for many births. MusicManager switches to it from the start when births pile up; it plays
/// its clip through once and then moves on to the fill-in music.
/// </summary>
public class AudioStatePlenty : MusicState
{
    protected override void StateUpdate()
    {
        base.StateUpdate();
        activeClip.ClipUpdate(this);
        if (activeClip.Done())
        {
            musicmanager.Break();
        }
    }
    protected override void StateStart()
    {
        stateName = "audiostateplenty";
    }
    /// <summary>
    /// The returned name is the next state to play.
    /// </summary>
    public override string Break()
    {
        setspeed();
        Stop();
        return "audiostatefillin";
    }
}
