/*
 * Component holding one protobuf-serialized map from doctrine type to float.
 */
using ProtoBuf;
using UnityEngine;
[ProtoContract(AsReferenceDefault = true)]
public class DoctrineDominanceTracker : MonoBehaviour
{
	[ProtoMember(1)]
	private ProtoWrap.Dictionary<DoctrineType, float> _NOT_USED_doctrineDominance;
}
