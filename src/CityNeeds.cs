/*
 * Empty MonoBehaviour marked as a protobuf contract; it holds no state or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;

[ProtoContract]
public class CityNeeds : MonoBehaviour
{
}
