/*
 * A building project that, once it completes, advances its city's monument by one tier.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class MonumentProject : BuildingProject
{
    [ProtoMember(1)]
    private City city;

    public MonumentProject()
    {
    }

    public MonumentProject(City city)
    {
        this.city = city;
    }

    protected override void OnComplete()
    {
        city.cProps.monument.AdvanceMonumentTier(false);
    }
}
