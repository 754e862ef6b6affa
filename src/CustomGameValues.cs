/*
 * Stores the end values for each custom-game group: animals, ores, berries, water and islands.
 * Each value is kept as a min/max range or a plain integer, once for the lowest setting and once
 * for the highest. The asset only holds these pairs, and nothing in it combines them into a value
 * for an in-between setting. The slider floats at the end are hidden from the Inspector but are
 * still public, so runtime code can store slider positions on the asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CustumGameValues", menuName = "Values/CustumGame")]
public class CustomGameValues : ScriptableObject
{
    /// <summary>
    /// Each animal group has four ranges: habitat count and animals per habitat, each at the lowest
    /// and at the highest setting.
    /// </summary>
    [Header("Antelope Start Values Lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many habitats min/max on lowest setting")]
    public MinMaxInt habitatsAntelopeStartLow;
    [Tooltip("how many animals min/max in each habitat on lowest setting")]
    public MinMaxInt inhabitatsAntelopePerHabitatLow;
    [Tooltip("how many habitats min/max on highest setting")]
    public MinMaxInt habitatsAntelopeStartHigh;
    [Tooltip("how many animals min/max in each habitat on highest setting")]
    public MinMaxInt inhabitatsAntelopePerHabitatHigh;

    /// <summary>
    /// The ostrich, hyena, lion and hippo groups repeat the antelope layout field for field, with
    /// only the animal name changed.
    /// </summary>
    [Header("Ostrich Start Values Lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many habitats min/max on lowest setting")]
    public MinMaxInt habitatsOstrichStartLow;
    [Tooltip("how many animals min/max in each habitat on lowest setting")]
    public MinMaxInt inhabitatsOstrichPerHabitatLow;
    [Tooltip("how many habitats min/max on highest setting")]
    public MinMaxInt habitatsOstrichStartHigh;
    [Tooltip("how many animals min/max in each habitat on highest setting")]
    public MinMaxInt inhabitatsOstrichPerHabitatHigh;

    [Header("Hyena Start Values Lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many habitats min/max on lowest setting")]
    public MinMaxInt habitatsHyenaStartLow;
    [Tooltip("how many animals min/max in each habitat on lowest setting")]
    public MinMaxInt inhabitatsHyenaPerHabitatLow;
    [Tooltip("how many habitats min/max on highest setting")]
    public MinMaxInt habitatsHyenaStartHigh;
    [Tooltip("how many animals min/max in each habitat on highest setting")]
    public MinMaxInt inhabitatsHyenaPerHabitatHigh;

    [Header("Lion Start Values Lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many habitats min/max on lowest setting")]
    public MinMaxInt habitatsLionStartLow;
    [Tooltip("how many animals min/max in each habitat on lowest setting")]
    public MinMaxInt inhabitatsLionPerHabitatLow;
    [Tooltip("how many habitats min/max on highest setting")]
    public MinMaxInt habitatsLionStartHigh;
    [Tooltip("how many animals min/max in each habitat on highest setting")]
    public MinMaxInt inhabitatsLionPerHabitatHigh;

    [Header("Hippo Start Values Lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many habitats min/max on lowest setting")]
    public MinMaxInt habitatsHippoStartLow;
    [Tooltip("how many animals min/max in each habitat on lowest setting")]
    public MinMaxInt inhabitatsHippoPerHabitatLow;
    [Tooltip("how many habitats min/max on highest setting")]
    public MinMaxInt habitatsHippoStartHigh;
    [Tooltip("how many animals min/max in each habitat on highest setting")]
    public MinMaxInt inhabitatsHippoPerHabitatHigh;

    /// <summary>
    /// Each ore group stores only ores per lode, at the lowest and at the highest setting; no lode
    /// count is kept in this asset.
    /// </summary>
    [Header("metal count on lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many ores min/max on lowest setting")]
    public MinMaxInt metalOresPerLodeLow;
    [Tooltip("how many ores min/max on highest setting")]
    public MinMaxInt metalOresPerLodeHigh;

    [Header("gold count on lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many ores min/max on lowest setting")]
    public MinMaxInt goldOresPerLodeLow;
    [Tooltip("how many ores min/max on highest setting")]
    public MinMaxInt goldOresPerLodeHigh;

    [Header("gems count on lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many ores min/max on lowest setting")]
    public MinMaxInt gemsOresPerLodeLow;
    [Tooltip("how many ores min/max on highest setting")]
    public MinMaxInt gemsOresPerLodeHigh;

    [Header("obsidian count on lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many ores min/max on lowest setting")]
    public MinMaxInt obsidianOresPerLodeLow;
    [Tooltip("how many ores min/max on highest setting")]
    public MinMaxInt obsidianOresPerLodeHigh;

    /// <summary>
    /// Berries follow the animal pattern with clusters in place of habitats: a cluster count and
    /// bushes per cluster, each at both ends of the setting.
    /// </summary>
    [Header("berry count on lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many berry clusters min/max on lowest setting")]
    public MinMaxInt spawnClustersCountLow;
    [Tooltip("how many bushes per cluster min/max on lowest setting")]
    public MinMaxInt spawnCountPerClusterLow;

    [Tooltip("how many berry clusters min/max on highest setting")]
    public MinMaxInt spawnClustersCountHigh;
    [Tooltip("how many bushes per cluster min/max on highest setting")]
    public MinMaxInt spawnCountPerClusterHigh;

    /// <summary>
    /// In the water group, iterations and water per tile are single integers at each end, while
    /// river count and river water are min/max ranges.
    /// </summary>
    [Header("Water settings on lowest/highest Setting")]
    [Space(5)]
    [Tooltip("how many water iterations on lowest setting")]
    public int waterIterationsLow;
    [Tooltip("how many rivers min/max on lowest setting")]
    public MinMaxInt riverCountLow;
    [Tooltip("how much river water min/max on lowest setting")]
    public MinMaxInt riverWaterLow;
    [Tooltip("how much water per tile on lowest setting")]
    public int waterPerTileLow;

    /// <summary>
    /// This highest-setting block repeats the four lowest-setting water fields in the same order
    /// and with the same types.
    /// </summary>
    [Tooltip("how many water iterations on Highest setting")]
    public int waterIterationsHigh;
    [Tooltip("how many rivers min/max on Highest setting")]
    public MinMaxInt riverCountHigh;
    [Tooltip("how much river water min/max on Highest setting")]
    public MinMaxInt riverWaterHigh;
    [Tooltip("how much water per tile on Highest setting")]
    public int waterPerTileHigh;

    /// <summary>
    /// Island size is one range with no Low/High split, unlike the groups above, even though its
    /// header names both ends.
    /// </summary>
    [Header("island settings on lowest/highest Setting")]
    [Space(5)]
    [Tooltip("How big will islands be?")]
    public MinMaxInt islandSize;


    /// <summary>
    /// HideInInspector keeps these public fields serialized but out of the Inspector, so values
    /// that runtime code assigns stay on the asset without appearing as editable fields.
    /// </summary>
    [HideInInspector]public float antelopeSlider;
    [HideInInspector]public float ostrichSlider;
    [HideInInspector]public float hyenaSlider;
    [HideInInspector]public float lionSlider;
    [HideInInspector]public float hippoSlider;

    /// <summary>
    /// The resource, berry and terrain slider positions are listed here; this asset has no slider
    /// field for island size or island count.
    /// </summary>
    [HideInInspector]public float metalSlider;
    [HideInInspector]public float goldSlider;
    [HideInInspector]public float gemsSlider;
    [HideInInspector]public float obsidianSlider;
    [HideInInspector]public float berrysSlider;
    [HideInInspector]public float terrainSlider;
}
