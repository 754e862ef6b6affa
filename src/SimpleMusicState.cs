/*
 * A music state with no beat or update behavior. On start it sets its state name, and Break stops
 * playback and returns "normalmusicstate".
 */
using UnityEngine;

public class SimpleMusicState : MusicState
{
	protected override void StateUpdate() { }

	protected override void StateStart()
	{
		stateName = "audiostatealtitudehigh";
	}

	public override void Beat() { }

	public override void SixBeat() { }

	public override void EightBeat() { }

	public override string Break()
	{
		Stop();
		return "normalmusicstate";
	}

	public override float getSongPosition()
	{
		return audiosource.time;
	}
}
