/*
 * Groups several IClaimable items behind one IClaimable so they are claimed or released together.
 * Members are serialized as references, and list handling is switched off so protobuf treats the
 * object as a message.
 */
using System.Collections.Generic;
using ProtoBuf;
using Sylatro;

[ProtoContract (IgnoreListHandling = true, AsReferenceDefault = true)]
public class MultiClaimable : IClaimable, System.Collections.IEnumerable
{
	[ProtoMember (1, AsReference = true)]
	List <IClaimable> claimables;
	[ProtoMember (2)]
	bool _isClaimed;

	public bool isClaimed
	{
		get
		{
			return _isClaimed;
		}
		set
		{
			_isClaimed = value;
			// The flag reaches only the current members, so items added later keep their own value
			// until the next set.
			for (int i = 0, claimablesCount = claimables.Count; i < claimablesCount; i++)
			{
				claimables [i].isClaimed = value;
			}
		}
	}

	public MultiClaimable ()
	{
		claimables = Memory.New <List <IClaimable>> ();
	}

	public MultiClaimable (int capacity)
	{
		claimables = Memory.NewList <IClaimable> (capacity);
	}

	public void Add (IClaimable claimable)
	{
		claimables.Add (claimable);
	}

	public void Add <T> (ICollection <T> collection) where T : IClaimable
	{
		claimables.Reserve (collection.Count);
		foreach (T claimable in collection)
		{
			Add (claimable);
		}
	}

	public void Clear ()
	{
		claimables.Clear ();
		// Members removed here keep whatever isClaimed value they last received.
		_isClaimed = false;
	}

	public System.Collections.IEnumerator GetEnumerator ()
	{
		return claimables.GetEnumerator ();
	}
}
