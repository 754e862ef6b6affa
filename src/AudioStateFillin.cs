/// <summary>
/// Fill-in music that bridges back from the plenty music: it plays its clip through once and then
/// returns to the high-altitude music.
/// </summary>
public class AudioStateFillin : MusicState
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
        stateName = "audiostatefillin";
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
