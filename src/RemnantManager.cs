using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Spawns the remnants that the dead leave behind (bones, a cow's carcass) under one folder, where
/// the praise of Death finds them, and keeps the remnants that are saved with the game.
/// </summary>
[ProtoContract]
public class RemnantManager : MonoBehaviour
{
    public static RemnantManager Instance { get; private set; }

    [SerializeField]
    private Transform remnantFolder;
    [SerializeField]
    private Remnant animalRemnantPrefab;
    [SerializeField, Range(0f, 1f), Tooltip("Chance that a dead animal leaves a remnant")]
    private float animalRemnantChance = 0.5f;
    [SerializeField]
    private Remnant watusiRemnantPrefab;

    [ProtoMember(1, AsReference = true)]
    private List<Remnant> savedRemnants = new List<Remnant>();

    public Transform RemnantFolder { get { return remnantFolder; } }

    private void Awake()
    {
        Instance = this;
        if (!remnantFolder)
            remnantFolder = transform;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// With animalRemnantChance, leaves a remnant where the animal died, on its tile.
    /// </summary>
    public void SpawnAnimalRemnant(Animal animal)
    {
        if (!animalRemnantPrefab || Random.value >= animalRemnantChance)
            return;

        var remnant = Spawn(animalRemnantPrefab, animal.transform);
        remnant.tile = animal.centerTile;
        remnant.island = animal.island;
    }

    /// <summary>
    /// Leaves a remnant where a watusi (a trade cow) died.
    /// </summary>
    public void SpawnWatusiRemnant(FollowerAnimation animation)
    {
        if (!watusiRemnantPrefab)
            return;

        Spawn(watusiRemnantPrefab, animation.transform);
    }

    private Remnant Spawn(Remnant prefab, Transform at)
    {
        var remnant = PrefabHelper.Spawn(prefab, at.position, at.rotation, remnantFolder);
        remnant.Initialize();
        return remnant;
    }

    public void RemoveSavedRemnant(Remnant remnant)
    {
        savedRemnants.Remove(remnant);
    }
}
