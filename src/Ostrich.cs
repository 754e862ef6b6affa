/*
 * Ostrich animal whose Create spawns the map's ostrich prefab, taken from the SaveDataContext in a
 * serialization context.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class Ostrich : Animal
{
    
    public Ostrich()
    {

    }

    public static Ostrich Create(SerializationContext context)
    {
        var saveContext = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Ostrich>(saveContext.map.ostrichPrefab, null);
    }
}
