/*
 * Holds custom-game levels from 0 to 10 for each animal, resource and island trait, plus an island
 * count from 1 to 3. The Range limits only shape the Inspector sliders, so code writing these
 * fields can go outside them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CustumGameDifficultyValues", menuName = "Values/CustumGameDifficulty")]
public class CustomGameDifficultyValues : ScriptableObject
{
    [Header("ANIMALS")]
    [Range(0, 10)] public int antelope;
    [Range(0, 10)] public int ostrich;
    [Range(0, 10)] public int hyena;
    [Range(0, 10)] public int lion;
    [Range(0, 10)] public int hippo;
    [Header("RESOURCES")]
    [Range(0, 10)] public int metal;
    [Range(0, 10)] public int gold;
    [Range(0, 10)] public int gems;
    [Range(0, 10)] public int obsidian;
    [Header("ISLAND")]
    [Range(0, 10)] public int terrain;
    [Range(0, 10)] public int berry;
    [Range(0, 10)] public int islandSize;
    [Range(1,3)] public int nrIslands;
}
