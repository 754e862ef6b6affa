/*
 * Creates an Antelope for save loading by spawning the save context map's antelope prefab.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class Antelope : Animal
{
    public static Antelope Create(SerializationContext context)
    {
        var saveData = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Antelope>(saveData.map.antelopePrefab);
    }
}
