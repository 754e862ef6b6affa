using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the bonuses of the unlocked insight techs. Sits beside the TechTreeManager. Bonuses of
/// techs unlocked in play come in through the tech tree event; those of a loaded game are added
/// again by the tech tree window (TechTreeManager.AddBonusOnLoad).
/// </summary>
public class TechBonus : MonoBehaviour
{
    public static TechBonus Instance { get; private set; }

    /// <summary>
    /// Raised for each bonus added, with the value that the tech gives.
    /// </summary>
    public event Action<TechTree.TechBonusID, float> OnActiveBonusAdded = (b, v) => { };

    private Dictionary<TechTree.TechBonusID, float> activeBonuses = new Dictionary<TechTree.TechBonusID, float>();

    private EventManager.Disposer disposer;

    void Awake()
    {
        Instance = this;
        disposer = EventManager.Subscribe<GameEvents.TechTreeEvent>(e =>
        {
            if(e.unlockedTech != null)
            {
                OnTechUnlocked(e.unlockedTech);
            }
        });
    }

    void OnDestroy()
    {
        disposer();
        Instance = null;
    }

    /// <summary>
    /// The sum of the values of every unlocked tech with this bonus; 0 when there is none.
    /// </summary>
    public static float GetBonus(TechTree.TechBonusID bonus)
    {
        float value;
        if(Instance != null && Instance.activeBonuses.TryGetValue(bonus, out value))
        {
            return value;
        }
        return 0f;
    }

    public void OnTechUnlocked(TechTree.Tech tech)
    {
        if(tech.bonus == TechTree.TechBonusID.None) return;

        float value = tech.BonusModifier;
        activeBonuses[tech.bonus] = GetBonus(tech.bonus) + value;
        OnActiveBonusAdded(tech.bonus, value);
    }
}
