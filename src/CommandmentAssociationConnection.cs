/*
 * Empty component marked as a protobuf contract; it has no fields or behaviour.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class CommandmentAssociationConnection : MonoBehaviour
{
}
