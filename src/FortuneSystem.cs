using ProtoBuf;
using UnityEngine;

/// <summary>
/// Holds the state of the fortunes and misfortunes that the animals' actions read: whether
/// animals are ravenous, and the kills of rabid and insatiably hungry animals, which end their
/// spree. The game's pace decides how hard the misfortunes bite.
/// </summary>
[ProtoContract]
public class FortuneSystem : MonoBehaviour
{
    public static FortuneSystem instance { get; private set; }

    [SerializeField]
    private GamePace gamePace;

    /// <summary> While set, ravenous animal types keep eating and eat more. </summary>
    [ProtoMember(1)]
    public bool isRavenousAnimals;

    public GamePace GamePace { get { return gamePace; } }

    private void Awake()
    {
        instance = this;
        if (!gamePace)
            gamePace = GetComponent<GamePace>();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// A rabid animal has killed a follower: its killing spree is over.
    /// </summary>
    public void RabidAnimalKill(Animal animal)
    {
        animal.isOnKillingSpree = false;
        animal.SetRabidEffect(false);
    }

    /// <summary>
    /// An insatiably hungry animal has killed its prey. Its habitat has a number of kills left;
    /// when they are used up, the habitat's hunger is sated.
    /// </summary>
    public void InsatiableHungerKill(Animal animal)
    {
        var habitat = animal.habitat;
        if (habitat == null)
        {
            animal.isInsatiablyHungry = false;
            animal.SetInsatiableHungerEffect(false);
            return;
        }

        habitat.insatiableKillsLeft--;
        if (habitat.insatiableKillsLeft <= 0)
        {
            habitat.insatiableKillsLeft = 0;
            habitat.PerformActionForAllAnimals(a =>
            {
                a.isInsatiablyHungry = false;
                a.SetInsatiableHungerEffect(false);
            });
        }
    }
}
