/*
 * Describes one city trait (its affected need, alignment and bonus) as a protobuf contract that
 * Unity can also serialize. GetCopy duplicates the definition and deep-copies the bonus through
 * its own GetCopy. revealed, inherited and inheritedCityName stay at their defaults in the copy.
 */
using ProtoBuf;

[System.Serializable]
[ProtoContract]
public class CityTrait
{
	[ProtoMember(1)] public string name;
	[ProtoMember(2)] public string description;
    /// <summary>
    /// protobuf-net does not write the value when it equals Unassigned, and the initializer gives
    /// the same value back on load.
    /// </summary>
    [ProtoMember(3), System.ComponentModel.DefaultValue(Need.Unassigned)] 
    public Need affectedNeed = Need.Unassigned;
	[ProtoMember(4)] public TraitAlignment alignment;
	[ProtoMember(5)] public TraitBonus traitBonus = new TraitBonus();
    [ProtoMember(6), System.NonSerialized] public bool revealed;
    [ProtoMember(7), System.NonSerialized] public bool inherited;
    [ProtoMember(8), System.NonSerialized] public string inheritedCityName = string.Empty;

    public CityTrait GetCopy()
    {
        return new CityTrait
               {
                   name         = this.name,
                   description  = this.description,
                   affectedNeed = this.affectedNeed,
                   alignment    = this.alignment,
                   traitBonus   = this.traitBonus.GetCopy()
               };
    }

    public override string ToString()
    {
        return string.Format("{0} ({1} {2})", name, alignment, affectedNeed);
    }
}
