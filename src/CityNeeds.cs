using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;
using Lockstep.Integration;

/// <summary>
/// Has no members, so as a ProtoContract it serializes to an empty message.
/// </summary>
[ProtoContract]
public class CityNeeds : MonoBehaviour
{
}
