/*
 * Groups a city's parts (storage, diplomacy, trade, faith, predictions, monument, expertise,
 * traits, thoughts and sound) on one component that is saved as a protobuf contract. Each field is
 * matched to saved data by its ProtoMember tag, so a tag must not be changed or reused. The two
 * _NOT_USED fields keep tags 17 and 4 in the contract.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class CityProperties : MonoBehaviour
{
    [System.NonSerialized, ProtoMember(2)] public City         ourCity;
    [ProtoMember(3)]                       public CityStorage  storage;
    [ProtoMember(17)]                      private CityAssociations _NOT_USED_associations;
    [ProtoMember(4)]                       private CityDoctrine     _NOT_USED_doctrine;
    [ProtoMember(5)]                       public CityDiplomacy     diplomacy;
    [ProtoMember(6)]                       public CityTrade    trade;
    [ProtoMember(7)]                       public CityFaith    faith;
    [ProtoMember(9)]                       public CityPredictions predictionAverages;
    [ProtoMember(20)]                      public CityMonument   monument;
    [ProtoMember(21)]                      public CityExpertise expertise;
    [ProtoMember(22)]                      public CityTraits cityTraits;
    [ProtoMember(23)]                      public ThoughtCollection cityThoughts;
    [ProtoMember(24)]                      public CitySound citySound;
}
