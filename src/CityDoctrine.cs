/*
 * Protobuf-serializable city component that has no fields or behaviour.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class CityDoctrine : MonoBehaviour
{

}
