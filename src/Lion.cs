/*
 * Lion animal whose Create spawns the map's lion prefab, taken from the SaveDataContext in a
 * serialization context.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class Lion : Animal {
    
    public Lion() {

    }

    public static Lion Create(SerializationContext context)
    {
        var saveContext = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Lion>(saveContext.map.lionPrefab, null);
    }
}
