/*
 * Hippo animal: on every stayInHabitatInterval-th age update, a hippo standing outside its
 * habitat's tiles has its orders replaced with a strut-then-decide order. It then runs the base
 * Animal update.
 */
using UnityEngine;
using ProtoBuf;
using System.Linq;

[ProtoContract(AsReferenceDefault = true)]
public class Hippo : Animal
{

    [ProtoMember(1)]
    private int currentAge = 0;

    [SerializeField]
    private int stayInHabitatInterval = 1;

    public Hippo()
    {

    }

    public static Hippo Create(SerializationContext context)
    {
        SaveDataContext saveContext = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<Hippo>(saveContext.map.hippoPrefab, null);
    }

    public override void AgeUpdate()
    {
        if(!alive)
        {
            return;
        }
        currentAge += 1;
        // stayInHabitatInterval must be positive. With 3, the check runs on ages 3, 6 and 9.
        if(currentAge % stayInHabitatInterval == 0 && !habitat.Tiles.Contains(centerTile))
        {
            agent.CancelAllOrders();
            var strutOrder = Sylatro.Order.Create().SetAndClear(Sylatro.Task.Unassigned, null);
            Tile unused;
            AddStrutActionToOrder(strutOrder, centerTile, out unused);
            AddDecideActionToOrder(strutOrder);
            agent.AddOrder(strutOrder);
        }
        base.AgeUpdate();
    }
}
