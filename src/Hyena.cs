/*
 * Hyena animal whose Create spawns the map's hyena prefab, taken from the SaveDataContext in a
 * serialization context.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class Hyena : Animal {
    
    public Hyena() {

    }

    public static Hyena Create(SerializationContext context)
    {
        SaveDataContext saveContext = (SaveDataContext)context.Context;
		return PrefabHelper.Spawn<Hyena>(saveContext.map.hyenaPrefab, null);
    }
}
