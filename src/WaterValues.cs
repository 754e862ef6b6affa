/*
 * Holds the tuning numbers of the water simulation as a ScriptableObject asset made through the
 * editor's create-asset menu, so each asset is one set of settings that other code reads. The only
 * logic is TotalHeavyRainAmount, which adds the two rain amounts each time it is read, so edits to
 * either field show at once.
 */
using UnityEngine;

/// <summary>
/// Tunable numbers of the water simulation: rivers and lakes, how far their water reaches, the
/// energy it gives the land and the energy bands of the tile types.
/// </summary>
[CreateAssetMenu(fileName = "WaterValues", menuName = "Values/Water Values")]
public class WaterValues : ScriptableObject
{
    [Header("Generation")]
    [Tooltip("How many rivers does each island start with?")]
    public MinMaxInt riverCount = new MinMaxInt(2, 4);
    [Tooltip("How much water does a new river start with?")]
    public MinMaxFloat riverWater = new MinMaxFloat(200f, 400f);
    [Tooltip("How many passes does the water simulation run before the game starts?")]
    public int waterIterations = 50;

    [Header("Sources")]
    [Tooltip("How much water does a source spend on each tile it covers?")]
    public float waterPerTile = 10f;
    [Tooltip("A river does not flow up a slope this steep or steeper.")]
    public float riverSlopeThreshold = 1.5f;
    [Tooltip("A river does not flow this much closer to another water source.")]
    public float riverCloseThreshold = 2f;
    [Tooltip("A lake does not spread up a slope this steep or steeper.")]
    public float lakeSlopeThreshold = 1.5f;
    [Tooltip("How many tiles from water does its energy reach?")]
    public int maxDistanceToSource = 10;

    [Header("Energy")]
    [Tooltip("Energy cap of a tile next to water (min) and at the edge of reach (max).")]
    public MinMaxFloat energyCap = new MinMaxFloat(100f, 10f);
    [Tooltip("Energy gained per update next to water (min) and at the edge of reach (max).")]
    public MinMaxFloat energyFillRate = new MinMaxFloat(10f, 1f);
    [Tooltip("How much water is one unit of energy?")]
    public float waterPerEnergy = 1f;

    [Header("Tile types by energy")]
    [Tooltip("A desert above this energy turns savannah.")]
    public float desertRangeMax = 25f;
    [Tooltip("A savannah below min turns desert, above max dry jungle.")]
    public MinMaxFloat savannahRange = new MinMaxFloat(20f, 50f);
    [Tooltip("A dry jungle below min turns savannah, above max jungle.")]
    public MinMaxFloat dryJungleRange = new MinMaxFloat(45f, 75f);
    [Tooltip("A jungle below this energy turns dry jungle.")]
    public float jungleRangeMin = 70f;

    [Header("Dry season drain per update")]
    public float dryDrainDesert = 0.5f;
    public float dryDrainSavannah = 1f;
    public float dryDrainDryJungle = 1.5f;
    public float dryDrainJungle = 2f;

    [Header("Rain")]
    [Tooltip("Water added to every source per update in the rain season.")]
    public float rainAmount = 5f;
    [Tooltip("Water added on top of rainAmount in a heavy rain season.")]
    public float heavyRainBonusAmount = 5f;
    [Tooltip("Collected water at which the mountains are fully snowed.")]
    public float waterThresholdForFullSnow = 500f;
    [Tooltip("How long the super clouds rain, in scaled seconds.")]
    public float durationInScaledTime = 30f;

    [Header("New rivers")]
    [Tooltip("Collected water needed for a new river; picked again after each one.")]
    public MinMaxFloat newRiverWater = new MinMaxFloat(300f, 600f);
    /// <summary>
    /// At the rain-season rate of 5 per update, 300 collected water takes 60 updates and 600 takes
    /// 120, while the dry-season rate of 0 adds nothing.
    /// </summary>
    [Tooltip("Collected water moved towards a new river per update, by season.")]
    public float newRiverFillRateDrySeason = 0f;
    public float newRiverFillRateRainSeason = 5f;
    public float newRiverFillRateTemperateSeason = 2f;

    /// <summary>
    /// With the defaults this gives 5 + 5 = 10 water per update in heavy rain.
    /// </summary>
    public float TotalHeavyRainAmount { get { return rainAmount + heavyRainBonusAmount; } }
}
