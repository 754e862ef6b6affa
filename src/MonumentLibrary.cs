/*
 * Holds the monument prefabs and which of them can be built, exposed through a static instance set
 * in Awake and cleared in OnDestroy. Tech-tree events received after Start unlock a monument type,
 * which adds its prefab to the pick list and the type to the saved list. Only the types are saved;
 * after loading, OnDeserialized rebuilds the prefab list from them. Spawning picks a random prefab
 * from that list.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class MonumentLibrary : MonoBehaviour
{
    public static MonumentLibrary instance { get; private set; }

    [SerializeField] private TechTreeManager techTreeManager;

    [Header("Monument Prefabs")] [SerializeField] private GameObject[] monumentPrefabs;

    [ProtoMember(1)] private List<MonumentType> unlockedTypes = new List<MonumentType>();
    private List<GameObject> unlockedMonuments = Memory.New<List<GameObject>>();

    public bool IsAnyUnlocked => unlockedMonuments.Count > 0;

    void Awake()
    {
        instance = this;

        var i = 0;
        foreach (var monumentGameObject in monumentPrefabs)
        {
            var monument = monumentGameObject.GetComponent<MonumentObject>();
            i++;
        }
    }

    /// <summary>
    /// Appends rather than replaces, so it relies on unlockedMonuments being empty when loading
    /// starts. Each type value is used directly as an index into monumentPrefabs, so the array must
    /// follow the enum's order.
    /// </summary>
    [ProtoAfterDeserialization]
    void OnDeserialized()
    {
        for(var i = 0; i < unlockedTypes.Count; i++)
        {
            unlockedMonuments.Add(monumentPrefabs[(int)unlockedTypes[i]]);
        }
    }

    void Start()
    {
        EventManager.Subscribe<GameEvents.TechTreeEvent>(e =>
            {
                if(e.unlockedTech != null)
                {
                    UnlockMonument(e.unlockedTech);
                }
            });
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Only the six monument tech bonuses map to a type; any other tech unlocks nothing.
    /// </summary>
    public void UnlockMonument(TechTree.Tech tech)
    {
        if(tech.bonus == TechTree.TechBonusID.MonumentPushIt)
        {
            UnlockMonument(MonumentType.TheImmortal);
        }
        else if(tech.bonus == TechTree.TechBonusID.MonumentAggresiveExpansion)
        {
            UnlockMonument(MonumentType.TheConviction);
        }
        else if(tech.bonus == TechTree.TechBonusID.MonumentFountainOfYouth)
        {
            UnlockMonument(MonumentType.TheTimeless);
        }
        else if(tech.bonus == TechTree.TechBonusID.MonumentGoldenAge)
        {
            UnlockMonument(MonumentType.TheSurge);
        }
        else if(tech.bonus == TechTree.TechBonusID.MonumentBabyBoom)
        {
            UnlockMonument(MonumentType.TheFertile);
        }
        else if(tech.bonus == TechTree.TechBonusID.MonumentBerryBushes)
        {
            UnlockMonument(MonumentType.TheProvider);
        }
    }

    /// <summary>
    /// Unlocking a type twice lists its prefab twice, which doubles its chance in random picks.
    /// </summary>
    public void UnlockMonument(MonumentType type)
    {
        unlockedMonuments.Add(monumentPrefabs[(int)type]);
        unlockedTypes.Add(type);
    }

    public MonumentObject SpawnRandomMonumentObject(Transform parent)
    {
        var monument = PrefabHelper.Spawn<MonumentObject>(TakeRandomPossibleMonument(), parent);
		return monument;
    }

    /// <summary>
    /// If nothing is unlocked, every prefab is added, so the pick always has a choice and
    /// IsAnyUnlocked reports true afterwards.
    /// </summary>
    private GameObject TakeRandomPossibleMonument()
    {
        if(unlockedMonuments.Count == 0)
        {
            PopulatePossibleMonuments();
        }
        return unlockedMonuments.RandomElement().Value;
    }

    /// <summary>
    /// Returns the prefab at index whether or not it is unlocked; the empty check only fills the
    /// pick list as a side effect.
    /// </summary>
    public GameObject TakeSpecificMonument(int index)
    {
        if(unlockedMonuments.Count == 0)
        {
            PopulatePossibleMonuments();
        }
        return monumentPrefabs[index];
    }

    private void PopulatePossibleMonuments()
    {
        unlockedMonuments.AddRange(monumentPrefabs);
    }
}
