using ProtoBuf;
using UnityEngine;

/// <summary>
/// A component of the city prefab that City saves as member 10; nothing reads from it.
/// </summary>
[ProtoContract]
public class CityTiers : MonoBehaviour
{
}
