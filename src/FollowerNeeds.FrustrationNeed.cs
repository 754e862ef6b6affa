/*
 * Holds the on/off frustration state shared by the subclasses and raises an event only on a
 * transition. Going from inactive to active fires OnFrustrationActivated with the stored need, and
 * going from active to inactive fires OnFrustrationSated. A repeat call in the same state raises
 * nothing. ProtoInclude tags let protobuf restore the concrete subclass.
 */
using ProtoBuf;

[ProtoContract]
[ProtoInclude(10, typeof(IntervalFrustration))]
[ProtoInclude(11, typeof(TimedFrustration))]
[ProtoInclude(12, typeof(ValueFrustration))]
public abstract class Frustration
{
	[ProtoMember (1)]
	protected bool active;

	[ProtoMember (2)]
	private Need _need;

	[ProtoMember (3)]
	protected bool _alreadyFrustrated;

	public abstract bool FrustrationAllowed { get; }

	public event FrustrationStateChangeEvent OnFrustrationSated;

	public event FrustrationStateChangeEvent OnFrustrationActivated;

	protected Frustration () { }

	public Frustration (Need need)
	{
		_need = need;
	}

	public virtual void ActivateFrustration()
	{
		// The check runs before active is set, so only the inactive-to-active edge fires the
		// event.
		if (!active)
			if (OnFrustrationActivated != null)
				OnFrustrationActivated.Invoke (_need);
		
		active = true;
	}

	public virtual void SatisfyFrustration()
	{
		if (active)
			if (OnFrustrationSated != null)
				OnFrustrationSated.Invoke (_need);
		
		active = false;
	}

	public delegate void FrustrationStateChangeEvent (Need need);
}
