/*
 * Runs a custom-game setup screen with thirteen sliders for animal populations, ores per lode,
 * berry bushes, terrain water, island count and island size. Four three-step difficulty selectors
 * (overall, animals, resources, island) move the sliders to presets, and the selectors are in turn
 * re-derived from the sliders. Slider positions and difficulties persist through
 * CustomGameOptions: OnEnable reads them back, and CalculateValues writes them along with the
 * concrete spawn and map numbers. Each numeric slider is centred on 5, where the standard assets
 * apply; below 5 it blends toward the Low values in gameValues and above 5 toward the High values,
 * rounding up. ValueChanged refreshes a slider's label and the selectors after a change, and the
 * slider panel opens on entry only when the sliders sit off every preset.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every serialized reference is dereferenced without null checks, so each one must be assigned in
/// the Inspector for the methods below to run.
/// </summary>
public class CustomGameMenu : MonoBehaviour {

    /// <summary>
    /// Supplies the Low and High ends each slider blends toward, plus the min, average and max
    /// island size; all of it is read by CalculateValues.
    /// </summary>
    [SerializeField]
    private CustomGameValues gameValues;
    [SerializeField]
    private NewGameBehaviour newGameBehaviour;
 
    [Header("Sliders")]
    [SerializeField]
    private Slider antelopeSetting;
    [SerializeField]
    private Slider ostrichSetting;
    [SerializeField]
    private Slider hyenaSetting;
    [SerializeField]
    private Slider lionSetting;
    [SerializeField]
    private Slider hippoSetting;

    /// <summary>
    /// Each ore slider shifts only the ores per lode of its own ore type.
    /// </summary>
    [SerializeField]
    private Slider metalSetting;
    [SerializeField]
    private Slider goldSetting;
    [SerializeField]
    private Slider gemsSetting;
    [SerializeField]
    private Slider obsidianSetting;

    [SerializeField]
    private Slider berrysSetting;

    /// <summary>
    /// Terrain feeds the six water settings in CalculateValues and, together with berries, the
    /// island difficulty level.
    /// </summary>
    [SerializeField]
    private Slider terrainSetting;
    /// <summary>
    /// ValueChanged recognises this slider by a maxValue of 3 and labels it ONE, TWO or THREE;
    /// CalculateValues uses its position directly as the island count.
    /// </summary>
    [SerializeField]
    private Slider numIslandSetting;
    [SerializeField]
    private Slider islandSizeSetting;

    [Header("Values")]
    [SerializeField]
    private AnimalValues antelopeValuesStandard;
    [SerializeField]
    private AnimalValues ostrichValuesStandard;
    [SerializeField]
    private AnimalValues hyenaValuesStandard;
    [SerializeField]
    private AnimalValues lionValuesStandard;
    [SerializeField]
    private AnimalValues hippoValuesStandard;

    [SerializeField]
    private MapValues mapValuesStandard;

    [SerializeField]
    private BerryBushValues berryBushvaluesStandard;

    [SerializeField]
    private WaterValues waterValuesStandard;

    [SerializeField]
    private IslandValues islandValuesStandard;

    [Header("Other")]
    [SerializeField]
    private GameObject sliderGroup;
    [SerializeField]
    private GameObject difficultyGroup;
    [SerializeField]
    private Button advancedSettingsButton;

    /// <summary>
    /// Indexed 0 to 3 like difficultySettings; SetDifficultyTexts writes EASY, MEDIUM or HARD into
    /// each entry, so it needs at least four entries.
    /// </summary>
    [SerializeField]
    private Text[] difficultySettingTexts;
    /// <summary>
    /// Indexed 0 to 2 for animals, resources and island, one below the matching difficultySettings
    /// index; the overall difficulty has no explanation text.
    /// </summary>
    [SerializeField]
    private Text[] difficultySettingExplainTexts;
    /// <summary>
    /// Slider preset used on the first opening and for medium overall difficulty;
    /// AreSettingsSetToPresets also accepts it as a match.
    /// </summary>
    [SerializeField]
    private CustomGameDifficultyValues standardSettings;
    /// <summary>
    /// SetSlidersOnDifficultyChange applies entry 0 for an easy choice and entry 1 for a hard one,
    /// so at least two entries are required; every entry counts as a preset in the match checks.
    /// </summary>
    [SerializeField]
    private CustomGameDifficultyValues[] easyHardSettingsAll;

    /// <summary>
    /// Index 0 is overall, 1 animals, 2 resources, 3 island; each holds 0 for easy, 1 for medium or
    /// 2 for hard. DifficultyIncreased and DifficultyDecreased keep it in that range, and any value
    /// other than 0 or 1 is shown as HARD.
    /// </summary>
    int[] difficultySettings = new int[4];

    /// <summary>
    /// Tracks whether the slider panel is showing, so ToggleAdvancedSettings can flip it.
    /// </summary>
    private bool slidersActive = false;
    /// <summary>
    /// Layout position of the difficulty group, captured in Awake; showing the sliders restores it,
    /// and hiding them moves the group to x = 0 at the same y.
    /// </summary>
    private Vector3 difficultyGroupPosition;

    /// <summary>
    /// True when the animal, resource and island groups each match some preset. The groups are
    /// checked independently, so entry-0 animals combined with standard resources and island values
    /// still count as preset.
    /// </summary>
    private bool AreSettingsSetToPresets
    {
        get
        {
            return (AnimalsSetToAnyPreset && ResourcesSetToAnyPreset && IslandSetToAnyPreset);
        }
    }

    /// <summary>
    /// All five animal sliders must equal one preset's values at once, using exact equality. The
    /// easyHardSettingsAll entries are tried first, then standardSettings, and a match in either
    /// place returns true.
    /// </summary>
    private bool AnimalsSetToAnyPreset
    {
        get
        {

            foreach (var c in easyHardSettingsAll)
            {
                if (antelopeSetting.value == c.antelope && ostrichSetting.value == c.ostrich && hyenaSetting.value == c.hyena && lionSetting.value == c.lion
                    && hippoSetting.value == c.hippo)
                {
                    return true;
                }
            }
            if (antelopeSetting.value == standardSettings.antelope && ostrichSetting.value == standardSettings.ostrich && hyenaSetting.value == standardSettings.hyena
                && lionSetting.value == standardSettings.lion && hippoSetting.value == standardSettings.hippo)
            {
                return true;
            }

            return false; 
        }
    }
    /// <summary>
    /// The same test over the four ore sliders.
    /// </summary>
    private bool ResourcesSetToAnyPreset
    {
        get
        {

            foreach (var c in easyHardSettingsAll)
            {
                if (metalSetting.value == c.metal && goldSetting.value == c.gold && gemsSetting.value == c.gems && obsidianSetting.value == c.obsidian)
                {
                    return true;
                }
            }
            if (metalSetting.value == standardSettings.metal && goldSetting.value == standardSettings.gold && gemsSetting.value == standardSettings.gems
                && obsidianSetting.value == standardSettings.obsidian)
            {
                return true;
            }

            return false;
        }
    }
    /// <summary>
    /// The same test over berries, terrain, island count and island size; the last two are part of
    /// the match here even though SetDifficultysOnSliderChange does not read them.
    /// </summary>
    private bool IslandSetToAnyPreset
    {
        get
        {

            foreach (var c in easyHardSettingsAll)
            {
                if (berrysSetting.value == c.berry && terrainSetting.value == c.terrain && numIslandSetting.value == c.nrIslands
                    && islandSizeSetting.value == c.islandSize)
                {
                    return true;
                }
            }
            if (berrysSetting.value == standardSettings.berry && terrainSetting.value == standardSettings.terrain && numIslandSetting.value == standardSettings.nrIslands
                && islandSizeSetting.value == standardSettings.islandSize)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Awake runs before this component's first OnEnable, so the position is cached before
    /// EnableAdvancedSettings can move the group.
    /// </summary>
    private void Awake()
    {
        difficultyGroupPosition = difficultyGroup.GetComponent<RectTransform>().localPosition;
    }

    void OnEnable () {

        // Zero means no slider values have been stored yet, so the standard preset is loaded
        // instead of restored values.
        if (CustomGameOptions.hasSetValues == 0)
        {
            SetStandardValues();
            // With the flag set, every later opening takes the restore branch below.
            CustomGameOptions.hasSetValues = 1;
            // The panel starts hidden because the standard preset is in place.
            EnableAdvancedSettings(false);
        }
        else
        {
            // Restore the positions written by the last CalculateValues call.
            antelopeSetting.value = CustomGameOptions.antelopeSlide;
            ostrichSetting.value = CustomGameOptions.ostrichSlide;
            hyenaSetting.value = CustomGameOptions.hyenaSlide;
            lionSetting.value = CustomGameOptions.lionSlide;
            hippoSetting.value = CustomGameOptions.hippoSlide;

            metalSetting.value = CustomGameOptions.metalSlide;
            goldSetting.value = CustomGameOptions.goldSlide;
            gemsSetting.value = CustomGameOptions.gemsSlide;
            obsidianSetting.value = CustomGameOptions.obsidianSlide;

            berrysSetting.value = CustomGameOptions.berriesSlide;

            terrainSetting.value = CustomGameOptions.terrainSlide;
            numIslandSetting.value = CustomGameOptions.numIslandsSlide;
            islandSizeSetting.value = CustomGameOptions.islandSizeSlide;

            // Refresh every label. Each call also re-derives difficultySettings from the sliders,
            // which matters for the assignments further down.
            ValueChanged(antelopeSetting);
            ValueChanged(ostrichSetting);
            ValueChanged(hyenaSetting);
            ValueChanged(lionSetting);
            ValueChanged(hippoSetting);

            ValueChanged(metalSetting);
            ValueChanged(goldSetting);
            ValueChanged(gemsSetting);
            ValueChanged(obsidianSetting);

            ValueChanged(berrysSetting);

            ValueChanged(terrainSetting);
            ValueChanged(numIslandSetting);
            ValueChanged(islandSizeSetting);

            // Open the slider panel when any group was left off its presets, so custom values stay
            // visible.
            EnableAdvancedSettings(!AreSettingsSetToPresets);

            // These are assigned after the ValueChanged calls, which overwrite difficultySettings,
            // so the stored difficulty choices are what the selectors show.
            difficultySettings[0] = CustomGameOptions.averageDiff;
            difficultySettings[1] = CustomGameOptions.animalsDiff;
            difficultySettings[2] = CustomGameOptions.resourcesDiff;
            difficultySettings[3] = CustomGameOptions.islandDiff;
            SetDifficultyTexts();
        }

    }

    /// <summary>
    /// Turns each slider into spawn and map numbers in CustomGameOptions, then stores slider
    /// positions and difficulties and calls Save. For a slider value v: at 5 the standard values
    /// are copied; above 5 the result is Lerp(standard, High, (v - 5) / 5); below 5 it is Lerp(Low,
    /// standard, v / 5); both blends round up. Example: antelope at 8, standard habitat min 2, High
    /// min 7 gives fraction 0.6 and 2 + 0.6 * 5 = 5.
    /// </summary>
    public void CalculateValues()
    {
        // An exact 5 bypasses the blend, so the standard values are copied as they are, without
        // going through the rounding in GetValueFromSettings.
        if(antelopeSetting.value == 5)
        {
            CustomGameOptions.antilopeHabitatStartMin = antelopeValuesStandard.habitatsStart.min;
            CustomGameOptions.antilopeHabitatStartMax = antelopeValuesStandard.habitatsStart.max;
            CustomGameOptions.antilopeInhabitantsStartMin = antelopeValuesStandard.inhabitantsPerHabitatStart.min;
            CustomGameOptions.antilopeInhabitantsStartMax = antelopeValuesStandard.inhabitantsPerHabitatStart.max;
        }
        else if(antelopeSetting.value > 5)
        {
            // A value of 6 maps to 0.2 and 10 to 1.0; a value past 10 still gives the High end,
            // because Mathf.Lerp clamps the fraction to 1.
            float fraction = (antelopeSetting.value - 5f) / 5f;
            CustomGameOptions.antilopeHabitatStartMin = GetValueFromSettings(antelopeValuesStandard.habitatsStart.min, gameValues.habitatsAntelopeStartHigh.min, fraction);
            CustomGameOptions.antilopeHabitatStartMax = GetValueFromSettings(antelopeValuesStandard.habitatsStart.max, gameValues.habitatsAntelopeStartHigh.max, fraction);
            CustomGameOptions.antilopeInhabitantsStartMin = GetValueFromSettings(antelopeValuesStandard.inhabitantsPerHabitatStart.min, gameValues.inhabitatsAntelopePerHabitatHigh.min, fraction);
            CustomGameOptions.antilopeInhabitantsStartMax = GetValueFromSettings(antelopeValuesStandard.inhabitantsPerHabitatStart.max, gameValues.inhabitatsAntelopePerHabitatHigh.max, fraction);
        }
        else 
        {
            // At 0 the fraction stays 0 and the Low values are used as they are. At 3 the fraction
            // is 0.6, so a Low min of 1 and a standard min of 2 give Lerp 1.6, rounded up to 2.
            float fraction = 0;
            if (antelopeSetting.value != 0)
            {
                fraction = antelopeSetting.value / 5f;
            }
            CustomGameOptions.antilopeHabitatStartMin = GetValueFromSettings(gameValues.habitatsAntelopeStartLow.min, antelopeValuesStandard.habitatsStart.min, fraction);
            CustomGameOptions.antilopeHabitatStartMax = GetValueFromSettings(gameValues.habitatsAntelopeStartLow.max, antelopeValuesStandard.habitatsStart.max, fraction);
            CustomGameOptions.antilopeInhabitantsStartMin = GetValueFromSettings(gameValues.inhabitatsAntelopePerHabitatLow.min, antelopeValuesStandard.inhabitantsPerHabitatStart.min, fraction);
            CustomGameOptions.antilopeInhabitantsStartMax = GetValueFromSettings(gameValues.inhabitatsAntelopePerHabitatLow.max, antelopeValuesStandard.inhabitantsPerHabitatStart.max, fraction);
        }

        // Ostrich, hyena, lion and hippo follow the same three-way pattern as antelope, each with
        // its own standard asset and its own Low and High pairs in gameValues.
        if (ostrichSetting.value == 5)
        {
            CustomGameOptions.ostrichHabitatStartMin = ostrichValuesStandard.habitatsStart.min;
            CustomGameOptions.ostrichHabitatStartMax = ostrichValuesStandard.habitatsStart.max;
            CustomGameOptions.ostrichInhabitantsStartMin = ostrichValuesStandard.inhabitantsPerHabitatStart.min;
            CustomGameOptions.ostrichInhabitantsStartMax = ostrichValuesStandard.inhabitantsPerHabitatStart.max;
        }
        else if (ostrichSetting.value > 5)
        {
            float fraction = (ostrichSetting.value - 5f)/5f;
            CustomGameOptions.ostrichHabitatStartMin = GetValueFromSettings(ostrichValuesStandard.habitatsStart.min, gameValues.habitatsOstrichStartHigh.min, fraction);
            CustomGameOptions.ostrichHabitatStartMax = GetValueFromSettings(ostrichValuesStandard.habitatsStart.max, gameValues.habitatsOstrichStartHigh.max, fraction);
            CustomGameOptions.ostrichInhabitantsStartMin = GetValueFromSettings(ostrichValuesStandard.inhabitantsPerHabitatStart.min, gameValues.inhabitatsOstrichPerHabitatHigh.min, fraction);
            CustomGameOptions.ostrichInhabitantsStartMax = GetValueFromSettings(ostrichValuesStandard.inhabitantsPerHabitatStart.max, gameValues.inhabitatsOstrichPerHabitatHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (ostrichSetting.value != 0)
            {
                fraction = ostrichSetting.value / 5f;
            }
            CustomGameOptions.ostrichHabitatStartMin = GetValueFromSettings(gameValues.habitatsOstrichStartLow.min, ostrichValuesStandard.habitatsStart.min, fraction);
            CustomGameOptions.ostrichHabitatStartMax = GetValueFromSettings(gameValues.habitatsOstrichStartLow.max, ostrichValuesStandard.habitatsStart.max, fraction);
            CustomGameOptions.ostrichInhabitantsStartMin = GetValueFromSettings(gameValues.inhabitatsOstrichPerHabitatLow.min, ostrichValuesStandard.inhabitantsPerHabitatStart.min, fraction);
            CustomGameOptions.ostrichInhabitantsStartMax = GetValueFromSettings(gameValues.inhabitatsOstrichPerHabitatLow.max, ostrichValuesStandard.inhabitantsPerHabitatStart.max, fraction);
        }

        if (hyenaSetting.value == 5)
        {
            CustomGameOptions.hyenaHabitatStartMin = hyenaValuesStandard.habitatsStart.min;
            CustomGameOptions.hyenaHabitatStartMax = hyenaValuesStandard.habitatsStart.max;
            CustomGameOptions.hyenaInhabitantsStartMin = hyenaValuesStandard.inhabitantsPerHabitatStart.min;
            CustomGameOptions.hyenaInhabitantsStartMax = hyenaValuesStandard.inhabitantsPerHabitatStart.max;
        }
        else if (hyenaSetting.value > 5)
        {
            // Hyena at 10 gives fraction 1.0, so both habitat bounds and both inhabitant bounds
            // take the High values, rounded up.
            float fraction = (hyenaSetting.value - 5f) / 5f;
            CustomGameOptions.hyenaHabitatStartMin = GetValueFromSettings(hyenaValuesStandard.habitatsStart.min, gameValues.habitatsHyenaStartHigh.min, fraction);
            CustomGameOptions.hyenaHabitatStartMax = GetValueFromSettings(hyenaValuesStandard.habitatsStart.max, gameValues.habitatsHyenaStartHigh.max, fraction);
            CustomGameOptions.hyenaInhabitantsStartMin = GetValueFromSettings(hyenaValuesStandard.inhabitantsPerHabitatStart.min, gameValues.inhabitatsHyenaPerHabitatHigh.min, fraction);
            CustomGameOptions.hyenaInhabitantsStartMax = GetValueFromSettings(hyenaValuesStandard.inhabitantsPerHabitatStart.max, gameValues.inhabitatsHyenaPerHabitatHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (hyenaSetting.value != 0)
            {
                fraction = hyenaSetting.value / 5f;
            }
            CustomGameOptions.hyenaHabitatStartMin = GetValueFromSettings(gameValues.habitatsHyenaStartLow.min, hyenaValuesStandard.habitatsStart.min, fraction);
            CustomGameOptions.hyenaHabitatStartMax = GetValueFromSettings(gameValues.habitatsHyenaStartLow.max, hyenaValuesStandard.habitatsStart.max, fraction);
            CustomGameOptions.hyenaInhabitantsStartMin = GetValueFromSettings(gameValues.inhabitatsHyenaPerHabitatLow.min, hyenaValuesStandard.inhabitantsPerHabitatStart.min, fraction);
            CustomGameOptions.hyenaInhabitantsStartMax = GetValueFromSettings(gameValues.inhabitatsHyenaPerHabitatLow.max, hyenaValuesStandard.inhabitantsPerHabitatStart.max, fraction);
        }

        if (lionSetting.value == 5)
        {
            CustomGameOptions.lionHabitatStartMin = lionValuesStandard.habitatsStart.min;
            CustomGameOptions.lionHabitatStartMax = lionValuesStandard.habitatsStart.max;
            CustomGameOptions.lionInhabitantsStartMin = lionValuesStandard.inhabitantsPerHabitatStart.min;
            CustomGameOptions.lionInhabitantsStartMax = lionValuesStandard.inhabitantsPerHabitatStart.max;
        }
        else if (lionSetting.value > 5)
        {
            float fraction = (lionSetting.value - 5f) / 5f;
            CustomGameOptions.lionHabitatStartMin = GetValueFromSettings(lionValuesStandard.habitatsStart.min, gameValues.habitatsLionStartHigh.min, fraction);
            CustomGameOptions.lionHabitatStartMax = GetValueFromSettings(lionValuesStandard.habitatsStart.max, gameValues.habitatsLionStartHigh.max, fraction);
            CustomGameOptions.lionInhabitantsStartMin = GetValueFromSettings(lionValuesStandard.inhabitantsPerHabitatStart.min, gameValues.inhabitatsLionPerHabitatHigh.min, fraction);
            CustomGameOptions.lionInhabitantsStartMax = GetValueFromSettings(lionValuesStandard.inhabitantsPerHabitatStart.max, gameValues.inhabitatsLionPerHabitatHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (lionSetting.value != 0)
            {
                fraction = lionSetting.value / 5f;
            }
            CustomGameOptions.lionHabitatStartMin = GetValueFromSettings(gameValues.habitatsLionStartLow.min, lionValuesStandard.habitatsStart.min, fraction);
            CustomGameOptions.lionHabitatStartMax = GetValueFromSettings(gameValues.habitatsLionStartLow.max, lionValuesStandard.habitatsStart.max, fraction);
            CustomGameOptions.lionInhabitantsStartMin = GetValueFromSettings(gameValues.inhabitatsLionPerHabitatLow.min, lionValuesStandard.inhabitantsPerHabitatStart.min, fraction);
            CustomGameOptions.lionInhabitantsStartMax = GetValueFromSettings(gameValues.inhabitatsLionPerHabitatLow.max, lionValuesStandard.inhabitantsPerHabitatStart.max, fraction);
        }

        if (hippoSetting.value == 5)
        {
            CustomGameOptions.hippoHabitatStartMin = hippoValuesStandard.habitatsStart.min;
            CustomGameOptions.hippoHabitatStartMax = hippoValuesStandard.habitatsStart.max;
            CustomGameOptions.hippoInhabitantsStartMin = hippoValuesStandard.inhabitantsPerHabitatStart.min;
            CustomGameOptions.hippoInhabitantsStartMax = hippoValuesStandard.inhabitantsPerHabitatStart.max;
        }
        else if (hippoSetting.value > 5)
        {
            float fraction = (hippoSetting.value - 5f) / 5f;
            CustomGameOptions.hippoHabitatStartMin = GetValueFromSettings(hippoValuesStandard.habitatsStart.min, gameValues.habitatsHippoStartHigh.min, fraction);
            CustomGameOptions.hippoHabitatStartMax = GetValueFromSettings(hippoValuesStandard.habitatsStart.max, gameValues.habitatsHippoStartHigh.max, fraction);
            CustomGameOptions.hippoInhabitantsStartMin = GetValueFromSettings(hippoValuesStandard.inhabitantsPerHabitatStart.min, gameValues.inhabitatsHippoPerHabitatHigh.min, fraction);
            CustomGameOptions.hippoInhabitantsStartMax = GetValueFromSettings(hippoValuesStandard.inhabitantsPerHabitatStart.max, gameValues.inhabitatsHippoPerHabitatHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (hippoSetting.value != 0)
            {
                fraction = hippoSetting.value / 5f;
            }
            CustomGameOptions.hippoHabitatStartMin = GetValueFromSettings(gameValues.habitatsHippoStartLow.min, hippoValuesStandard.habitatsStart.min, fraction);
            CustomGameOptions.hippoHabitatStartMax = GetValueFromSettings(gameValues.habitatsHippoStartLow.max, hippoValuesStandard.habitatsStart.max, fraction);
            CustomGameOptions.hippoInhabitantsStartMin = GetValueFromSettings(gameValues.inhabitatsHippoPerHabitatLow.min, hippoValuesStandard.inhabitantsPerHabitatStart.min, fraction);
            CustomGameOptions.hippoInhabitantsStartMax = GetValueFromSettings(gameValues.inhabitatsHippoPerHabitatLow.max, hippoValuesStandard.inhabitantsPerHabitatStart.max, fraction);
        }

        // Ore sliders change only the ores per lode, both min and max, with mapValuesStandard as
        // the standard point for all four ores.
        if(metalSetting.value == 5)
        {
            CustomGameOptions.metalOresPerLodeMin = mapValuesStandard.metalOresPerLode.min;
            CustomGameOptions.metalOresPerLodeMax = mapValuesStandard.metalOresPerLode.max;
        }
        else if (metalSetting.value > 5)
        {
            // Metal at 7 gives fraction 0.4; a standard min of 3 and a High min of 8 then give 3 +
            // 0.4 * 5 = 5.
            float fraction = (metalSetting.value - 5f) / 5f;
            CustomGameOptions.metalOresPerLodeMin = GetValueFromSettings(mapValuesStandard.metalOresPerLode.min, gameValues.metalOresPerLodeHigh.min, fraction);
            CustomGameOptions.metalOresPerLodeMax = GetValueFromSettings(mapValuesStandard.metalOresPerLode.max, gameValues.metalOresPerLodeHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (metalSetting.value != 0)
            {
                fraction = metalSetting.value / 5f;
            }
            // The Low end comes first and the standard second, so raising the slider from 0 toward
            // 5 moves from the Low numbers toward standard.
            CustomGameOptions.metalOresPerLodeMin = GetValueFromSettings(gameValues.metalOresPerLodeLow.min, mapValuesStandard.metalOresPerLode.min, fraction);
            CustomGameOptions.metalOresPerLodeMax = GetValueFromSettings(gameValues.metalOresPerLodeLow.max, mapValuesStandard.metalOresPerLode.max, fraction);
        }

        if (goldSetting.value == 5)
        {
            CustomGameOptions.goldOresPerLodeMin = mapValuesStandard.goldOresPerLode.min;
            CustomGameOptions.goldOresPerLodeMax = mapValuesStandard.goldOresPerLode.max;
        }
        else if (goldSetting.value > 5)
        {
            float fraction = (goldSetting.value - 5f) / 5f;
            CustomGameOptions.goldOresPerLodeMin = GetValueFromSettings(mapValuesStandard.goldOresPerLode.min, gameValues.goldOresPerLodeHigh.min, fraction);
            CustomGameOptions.goldOresPerLodeMax = GetValueFromSettings(mapValuesStandard.goldOresPerLode.max, gameValues.goldOresPerLodeHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (goldSetting.value != 0)
            {
                fraction = goldSetting.value / 5f;
            }
            CustomGameOptions.goldOresPerLodeMin = GetValueFromSettings(gameValues.goldOresPerLodeLow.min, mapValuesStandard.goldOresPerLode.min, fraction);
            CustomGameOptions.goldOresPerLodeMax = GetValueFromSettings(gameValues.goldOresPerLodeLow.max, mapValuesStandard.goldOresPerLode.max, fraction);
        }

        if (gemsSetting.value == 5)
        {
            CustomGameOptions.gemsOresPerLodeMin = mapValuesStandard.gemOresPerLode.min;
            CustomGameOptions.gemsOresPerLodeMax = mapValuesStandard.gemOresPerLode.max;
        }
        else if (gemsSetting.value > 5)
        {
            float fraction = (gemsSetting.value - 5f) / 5f;
            CustomGameOptions.gemsOresPerLodeMin = GetValueFromSettings(mapValuesStandard.gemOresPerLode.min, gameValues.gemsOresPerLodeHigh.min, fraction);
            CustomGameOptions.gemsOresPerLodeMax = GetValueFromSettings(mapValuesStandard.gemOresPerLode.max, gameValues.gemsOresPerLodeHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (gemsSetting.value != 0)
            {
                fraction = gemsSetting.value / 5f;
            }
            CustomGameOptions.gemsOresPerLodeMin = GetValueFromSettings(gameValues.gemsOresPerLodeLow.min, mapValuesStandard.gemOresPerLode.min, fraction);
            CustomGameOptions.gemsOresPerLodeMax = GetValueFromSettings(gameValues.gemsOresPerLodeLow.max, mapValuesStandard.gemOresPerLode.max, fraction);
        }

        if (obsidianSetting.value == 5)
        {
            CustomGameOptions.obsidianOresPerLodeMin = mapValuesStandard.obsidianOresPerLode.min;
            CustomGameOptions.obsidianOresPerLodeMax = mapValuesStandard.obsidianOresPerLode.max;
        }
        else if (obsidianSetting.value > 5)
        {
            float fraction = (obsidianSetting.value - 5f) / 5f;
            CustomGameOptions.obsidianOresPerLodeMin = GetValueFromSettings(mapValuesStandard.obsidianOresPerLode.min, gameValues.obsidianOresPerLodeHigh.min, fraction);
            CustomGameOptions.obsidianOresPerLodeMax = GetValueFromSettings(mapValuesStandard.obsidianOresPerLode.max, gameValues.obsidianOresPerLodeHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (obsidianSetting.value != 0)
            {
                fraction = obsidianSetting.value / 5f;
            }
            CustomGameOptions.obsidianOresPerLodeMin = GetValueFromSettings(gameValues.obsidianOresPerLodeLow.min, mapValuesStandard.obsidianOresPerLode.min, fraction);
            CustomGameOptions.obsidianOresPerLodeMax = GetValueFromSettings(gameValues.obsidianOresPerLodeLow.max, mapValuesStandard.obsidianOresPerLode.max, fraction);
        }


        // Berries scale both the number of bush clusters and the bushes per cluster, each as a min
        // and max pair.
        if (berrysSetting.value == 5)
        {
            CustomGameOptions.berrySpawnClusterCountMin = berryBushvaluesStandard.spawnClustersCount.min;
            CustomGameOptions.berrySpawnClusterCountMax = berryBushvaluesStandard.spawnClustersCount.max;
            CustomGameOptions.berrySpawnPerClusterCountMin = berryBushvaluesStandard.spawnCountPerCluster.min;
            CustomGameOptions.berrySpawnPerClusterCountMax = berryBushvaluesStandard.spawnCountPerCluster.max;
        }
        else if (berrysSetting.value > 5)
        {
            // Berries at 6 give fraction 0.2, moving one fifth of the way from standard to High
            // for all four numbers.
            float fraction = (berrysSetting.value - 5f) / 5f;
            CustomGameOptions.berrySpawnClusterCountMin = GetValueFromSettings(berryBushvaluesStandard.spawnClustersCount.min, gameValues.spawnClustersCountHigh.min, fraction);
            CustomGameOptions.berrySpawnClusterCountMax = GetValueFromSettings(berryBushvaluesStandard.spawnClustersCount.max, gameValues.spawnClustersCountHigh.max, fraction);
            CustomGameOptions.berrySpawnPerClusterCountMin = GetValueFromSettings(berryBushvaluesStandard.spawnCountPerCluster.min, gameValues.spawnCountPerClusterHigh.min, fraction);
            CustomGameOptions.berrySpawnPerClusterCountMax = GetValueFromSettings(berryBushvaluesStandard.spawnCountPerCluster.max, gameValues.spawnCountPerClusterHigh.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (berrysSetting.value != 0)
            {
                fraction = berrysSetting.value / 5f;
            }
            CustomGameOptions.berrySpawnClusterCountMin = GetValueFromSettings(gameValues.spawnClustersCountLow.min, berryBushvaluesStandard.spawnClustersCount.min, fraction);
            CustomGameOptions.berrySpawnClusterCountMax = GetValueFromSettings(gameValues.spawnClustersCountLow.max, berryBushvaluesStandard.spawnClustersCount.max, fraction);
            CustomGameOptions.berrySpawnPerClusterCountMin = GetValueFromSettings(gameValues.spawnCountPerClusterLow.min, berryBushvaluesStandard.spawnCountPerCluster.min, fraction);
            CustomGameOptions.berrySpawnPerClusterCountMax = GetValueFromSettings(gameValues.spawnCountPerClusterLow.max, berryBushvaluesStandard.spawnCountPerCluster.max, fraction);
        }

        // Terrain drives six water settings together: water iterations, the river count range, the
        // river water range and water per tile.
        if(terrainSetting.value == 5)
        {
            CustomGameOptions.waterIterations = waterValuesStandard.waterIterations;
            CustomGameOptions.riverCountMin = waterValuesStandard.riverCount.min;
            CustomGameOptions.riverCountMax = waterValuesStandard.riverCount.max;
            // The standard riverWater and waterPerTile are truncated to whole numbers by these
            // casts, and again before each blend below, so a standard of 2.7 would be treated as
            // 2.
            CustomGameOptions.riverWaterMin = (int)waterValuesStandard.riverWater.min;
            CustomGameOptions.riverWaterMax = (int)waterValuesStandard.riverWater.max;
            CustomGameOptions.waterPerTile= (int)waterValuesStandard.waterPerTile;
        }
        else if (terrainSetting.value > 5)
        {
            float fraction = (terrainSetting.value - 5f) / 5f;
            CustomGameOptions.waterIterations = GetValueFromSettings(waterValuesStandard.waterIterations, gameValues.waterIterationsHigh, fraction);
            CustomGameOptions.riverCountMin = GetValueFromSettings(waterValuesStandard.riverCount.min, gameValues.riverCountHigh.min, fraction);
            CustomGameOptions.riverCountMax = GetValueFromSettings(waterValuesStandard.riverCount.max, gameValues.riverCountHigh.max, fraction);
            CustomGameOptions.riverWaterMin = GetValueFromSettings((int)waterValuesStandard.riverWater.min, gameValues.riverWaterHigh.min, fraction);
            CustomGameOptions.riverWaterMax = GetValueFromSettings((int)waterValuesStandard.riverWater.max, gameValues.riverWaterHigh.max, fraction);
            // waterIterations and waterPerTile blend against single High and Low values in
            // gameValues rather than min and max pairs.
            CustomGameOptions.waterPerTile = GetValueFromSettings((int)waterValuesStandard.waterPerTile, gameValues.waterPerTileHigh, fraction);
        }
        else
        {
            float fraction = 0;
            if (terrainSetting.value != 0)
            {
                fraction = terrainSetting.value / 5f;
            }
            CustomGameOptions.waterIterations = GetValueFromSettings(gameValues.waterIterationsLow, waterValuesStandard.waterIterations, fraction);
            CustomGameOptions.riverCountMin = GetValueFromSettings(gameValues.riverCountLow.min, waterValuesStandard.riverCount.min, fraction);
            CustomGameOptions.riverCountMax = GetValueFromSettings(gameValues.riverCountLow.max, waterValuesStandard.riverCount.max, fraction);
            CustomGameOptions.riverWaterMin = GetValueFromSettings(gameValues.riverWaterLow.min, (int)waterValuesStandard.riverWater.min, fraction);
            CustomGameOptions.riverWaterMax = GetValueFromSettings(gameValues.riverWaterLow.max, (int)waterValuesStandard.riverWater.max, fraction);
            CustomGameOptions.waterPerTile = GetValueFromSettings(gameValues.waterPerTileLow, (int)waterValuesStandard.waterPerTile, fraction);
 
        }

        // Island count is the slider position cast to int, with no blending and no standard point.
        CustomGameOptions.numIslands = (int)numIslandSetting.value;
 
        // Island size takes all three points from gameValues.islandSize: min at 0, average at 5
        // and max at 10.
        if(islandSizeSetting.value == 5)
        {
            CustomGameOptions.islandSize = gameValues.islandSize.average;
        }
        else if(islandSizeSetting.value > 5)
        {
            float fraction = (islandSizeSetting.value - 5f) / 5f; ;
            // Size at 6 gives fraction 0.2, one fifth of the way from average to max, rounded up.
            CustomGameOptions.islandSize = GetValueFromSettings(gameValues.islandSize.average, gameValues.islandSize.max, fraction);
        }
        else
        {
            float fraction = 0;
            if (islandSizeSetting.value != 0)
            {
                fraction = islandSizeSetting.value / 5f;
            }
            // Size 0 yields exactly the min size; size 5 never reaches this branch, so average is
            // used unrounded there.
            CustomGameOptions.islandSize = GetValueFromSettings(gameValues.islandSize.min, gameValues.islandSize.average, fraction);
        }

        // The raw positions are stored so OnEnable can put the sliders back where they were.
        CustomGameOptions.antelopeSlide = antelopeSetting.value;
        CustomGameOptions.ostrichSlide = ostrichSetting.value;
        CustomGameOptions.hyenaSlide = hyenaSetting.value;
        CustomGameOptions.lionSlide = lionSetting.value;
        CustomGameOptions.hippoSlide = hippoSetting.value;

        CustomGameOptions.metalSlide = metalSetting.value;
        CustomGameOptions.goldSlide = goldSetting.value;
        CustomGameOptions.gemsSlide = gemsSetting.value;
        CustomGameOptions.obsidianSlide = obsidianSetting.value;

        CustomGameOptions.berriesSlide = berrysSetting.value;

        CustomGameOptions.terrainSlide = terrainSetting.value;
        CustomGameOptions.numIslandsSlide = numIslandSetting.value;
        CustomGameOptions.islandSizeSlide = islandSizeSetting.value;

        // The difficulty choices are stored too; OnEnable restores them after its label refresh
        // has overwritten difficultySettings.
        CustomGameOptions.averageDiff = difficultySettings[0];
        CustomGameOptions.animalsDiff = difficultySettings[1];
        CustomGameOptions.resourcesDiff = difficultySettings[2];
        CustomGameOptions.islandDiff = difficultySettings[3];


        // Called only after every field above has been written, so the saved set is complete.
        CustomGameOptions.Save();

        Values._startingFromWorld = false;
    }

    /// <summary>
    /// Puts every slider at the standardSettings preset and all four difficulties at medium, then
    /// redraws the difficulty labels. This method does not call ValueChanged itself, so slider
    /// labels refresh only where a caller does so.
    /// </summary>
    public void SetStandardValues()
    {
        antelopeSetting.value = standardSettings.antelope;
        ostrichSetting.value = standardSettings.ostrich;
        hyenaSetting.value = standardSettings.hyena;
        lionSetting.value = standardSettings.lion;
        hippoSetting.value = standardSettings.hippo;

        metalSetting.value = standardSettings.metal;
        goldSetting.value = standardSettings.gold;
        gemsSetting.value = standardSettings.gems;
        obsidianSetting.value = standardSettings.obsidian;

        berrysSetting.value = standardSettings.berry;

        terrainSetting.value = standardSettings.terrain;
        numIslandSetting.value = standardSettings.nrIslands;
        islandSizeSetting.value = standardSettings.islandSize;

        // All four entries, including overall, become 1 (medium), matching the standard preset.
        for (int i = 0; i < 4; ++i)
        {
            difficultySettings[i] = 1;
        }
        SetDifficultyTexts();
    }

    /// <summary>
    /// Picks each slider position at random. Random.Range with int arguments excludes the upper
    /// bound, so animals, ores, berries, terrain and size fall in 1 to 10 and island count in 1 to
    /// 3, never 0. Difficulty levels are not updated here.
    /// </summary>
    public void SetRandomValues()
    {
        antelopeSetting.value = Random.Range(1, 11);
        ostrichSetting.value = Random.Range(1, 11);
        hyenaSetting.value = Random.Range(1, 11);
        lionSetting.value = Random.Range(1, 11);
        hippoSetting.value = Random.Range(1, 11);

        metalSetting.value = Random.Range(1, 11);
        goldSetting.value = Random.Range(1, 11);
        gemsSetting.value = Random.Range(1, 11);
        obsidianSetting.value = Random.Range(1, 11);

        berrysSetting.value = Random.Range(1, 11);

        terrainSetting.value = Random.Range(1, 11);
        numIslandSetting.value = Random.Range(1, 4);
        islandSizeSetting.value = Random.Range(1, 11);
    }

    /// <summary>
    /// Updates one slider's label, then re-derives every difficulty from all sliders. A slider
    /// whose maxValue is 3 is taken to be the island count and labelled by number; every other
    /// slider is labelled by its position on a 0 to 10 scale.
    /// </summary>
    public void ValueChanged(Slider slider)
    {
        if (slider.maxValue != 3)
        {
            Text valueText = slider.GetComponentInChildren<Text>(true);
            // InverseLerp clamps the result to 0..1. The thresholds work out as: 9 and 10 VERY
            // HIGH, 6 to 8 HIGH (0.8 is not above 0.8), exactly 5 STANDARD, 2 to 4 LOW, and 0 and
            // 1 VERY LOW.
            var fraction = Mathf.InverseLerp(0, 10, slider.value);
            if (fraction > 0.8)
            {
                valueText.text = "VERY HIGH";
            }
            else if (fraction > 0.5)
            {
                valueText.text = "HIGH";
            }
            else if (fraction == 0.5)
            {
                valueText.text = "STANDARD";
            }
            else if (fraction >= 0.2)
            {
                valueText.text = "LOW";
            }
            else
            {
                valueText.text = "VERY LOW";
            }
        }
        else
        {
            // Any value other than 1 or 2, including 0, reads THREE.
            Text numIslandText = slider.GetComponentInChildren<Text>(true);
            if(slider.value == 1)
            {
                numIslandText.text = "ONE";
            } else if (slider.value == 2)
            {
                numIslandText.text = "TWO";
            }
            else
            {
                numIslandText.text = "THREE";
            }
        }
        // This runs on every label refresh, so calling ValueChanged on all sliders also leaves
        // difficultySettings matching the sliders.
        SetDifficultysOnSliderChange();
    }

    /// <summary>
    /// Steps one difficulty up, capped at 2 (hard); a press at the cap does nothing. Raising
    /// overall (id 0) copies the new level to all three groups, while raising a group recomputes
    /// overall from the three. The sliders are then moved to the matching preset and the labels
    /// redrawn.
    /// </summary>
    public void DifficultyIncreased(int id)
    {
        if(difficultySettings[id] < 2)
        {
            difficultySettings[id] += 1;
            if (id == 0)
            {
                // Overall drives the groups, so all three match it before
                // SetSlidersOnDifficultyChange runs.
                difficultySettings[1] = difficultySettings[0];
                difficultySettings[2] = difficultySettings[0];
                difficultySettings[3] = difficultySettings[0];
            }
            else
            {
                // A group change only recomputes overall; the other groups keep their levels.
                CalculateDifficulty();
            }
            
            SetSlidersOnDifficultyChange(id);
            SetDifficultyTexts();
        }
    }

    /// <summary>
    /// Mirrors DifficultyIncreased, with a floor of 0 (easy) instead of a cap.
    /// </summary>
    public void DifficultyDecreased(int id)
    {
        if (difficultySettings[id] > 0)
        {
            difficultySettings[id] -= 1;
            if (id == 0)
            {
                difficultySettings[1] = difficultySettings[0];
                difficultySettings[2] = difficultySettings[0];
                difficultySettings[3] = difficultySettings[0];
            } else
            {
                CalculateDifficulty();
            }

            SetSlidersOnDifficultyChange(id);
            SetDifficultyTexts();
        }
    }

    /// <summary>
    /// Overall follows the sum of the three group levels, which ranges from 0 to 6: 4 or more is
    /// hard, 2 or 3 medium, 0 or 1 easy. Example: animals 2, resources 1, island 1 sum to 4, giving
    /// hard; 1, 1 and 0 sum to 2, giving medium.
    /// </summary>
    private void CalculateDifficulty()
    {
        int temp = 0;
        // Skips index 0 and sums indexes 1 to 3.
        for (int i = 0; i < 3; ++i)
        {
            temp += difficultySettings[i + 1];
        }
        if (temp >= 4)
        {
            difficultySettings[0] = 2;
        }
        else if (temp >= 2)
        {
            difficultySettings[0] = 1;
        }
        else
        {
            difficultySettings[0] = 0;
        }
    }

    /// <summary>
    /// Writes EASY, MEDIUM or HARD for all four levels. For groups 1 to 3 it also writes the
    /// localized explanation, fetched by key, into the explain text one index lower.
    /// </summary>
    private void SetDifficultyTexts()
    {
        for(int i = 0; i < 4; ++i)
        {
            if (difficultySettings[i] == 0)
            {
                difficultySettingTexts[i].text = "EASY";
                if (i == 1)
                {
                    difficultySettingExplainTexts[0].text = LocalizationUtility.GetTextValue("DIFFICULTY_ANIMALS_EASY");
                }
                else if (i == 2)
                {
                    difficultySettingExplainTexts[1].text = LocalizationUtility.GetTextValue("DIFFICULTY_RESOURCES_EASY");
                }
                else if (i == 3)
                {
                    difficultySettingExplainTexts[2].text = LocalizationUtility.GetTextValue("DIFFICULTY_ISLAND_EASY");
                }
            }
            else if (difficultySettings[i] == 1)
            {
                difficultySettingTexts[i].text = "MEDIUM";
                if(i == 1)
                {
                    difficultySettingExplainTexts[0].text = LocalizationUtility.GetTextValue("DIFFICULTY_ANIMALS_MEDIUM");
                } else if(i == 2)
                {
                    difficultySettingExplainTexts[1].text = LocalizationUtility.GetTextValue("DIFFICULTY_RESOURCES_MEDIUM");
                } else if(i == 3)
                {
                    difficultySettingExplainTexts[2].text = LocalizationUtility.GetTextValue("DIFFICULTY_ISLAND_MEDIUM");
                }
            }
            else
            {
                difficultySettingTexts[i].text = "HARD";
                if (i == 1)
                {
                    difficultySettingExplainTexts[0].text = LocalizationUtility.GetTextValue("DIFFICULTY_ANIMALS_HARD");
                }
                else if (i == 2)
                {
                    difficultySettingExplainTexts[1].text = LocalizationUtility.GetTextValue("DIFFICULTY_RESOURCES_HARD");
                }
                else if (i == 3)
                {
                    difficultySettingExplainTexts[2].text = LocalizationUtility.GetTextValue("DIFFICULTY_ISLAND_HARD");
                }
            }
        }
    }

    /// <summary>
    /// Moves the sliders to match the difficulty just changed. For overall, easy applies entry 0 of
    /// easyHardSettingsAll to all thirteen sliders, medium runs SetStandardValues, and hard applies
    /// entry 1. For a single group only that group's sliders move, and medium means fixed positions
    /// of 5 rather than standardSettings.
    /// </summary>
    private void SetSlidersOnDifficultyChange(int id)
    {
        if(id == 0 && difficultySettings[0] == 0)
        {
            antelopeSetting.value = easyHardSettingsAll[0].antelope;
            ostrichSetting.value = easyHardSettingsAll[0].ostrich;
            hyenaSetting.value = easyHardSettingsAll[0].hyena;
            lionSetting.value = easyHardSettingsAll[0].lion;
            hippoSetting.value = easyHardSettingsAll[0].hippo;

            metalSetting.value = easyHardSettingsAll[0].metal;
            goldSetting.value = easyHardSettingsAll[0].gold;
            gemsSetting.value = easyHardSettingsAll[0].gems;
            obsidianSetting.value = easyHardSettingsAll[0].obsidian;

            terrainSetting.value = easyHardSettingsAll[0].terrain;
            berrysSetting.value = easyHardSettingsAll[0].berry;
            islandSizeSetting.value = easyHardSettingsAll[0].islandSize;
            numIslandSetting.value = easyHardSettingsAll[0].nrIslands;
        } else if(id == 0 && difficultySettings[0] == 1)
        {
            // This also resets all four difficulties to 1 and redraws their labels.
            SetStandardValues();
        } else if(id == 0)
        {
            antelopeSetting.value = easyHardSettingsAll[1].antelope;
            ostrichSetting.value = easyHardSettingsAll[1].ostrich;
            hyenaSetting.value = easyHardSettingsAll[1].hyena;
            lionSetting.value = easyHardSettingsAll[1].lion;
            hippoSetting.value = easyHardSettingsAll[1].hippo;

            metalSetting.value = easyHardSettingsAll[1].metal;
            goldSetting.value = easyHardSettingsAll[1].gold;
            gemsSetting.value = easyHardSettingsAll[1].gems;
            obsidianSetting.value = easyHardSettingsAll[1].obsidian;

            terrainSetting.value = easyHardSettingsAll[1].terrain;
            berrysSetting.value = easyHardSettingsAll[1].berry;
            islandSizeSetting.value = easyHardSettingsAll[1].islandSize;
            numIslandSetting.value = easyHardSettingsAll[1].nrIslands;
        }


        // Each group branch below touches only its own sliders, leaving the other groups where
        // they were.
        if(id == 1 && difficultySettings[1] == 0)
        {
            antelopeSetting.value = easyHardSettingsAll[0].antelope;
            ostrichSetting.value = easyHardSettingsAll[0].ostrich;
            hyenaSetting.value = easyHardSettingsAll[0].hyena;
            lionSetting.value = easyHardSettingsAll[0].lion;
            hippoSetting.value = easyHardSettingsAll[0].hippo;
        } else if (id == 1 && difficultySettings[1] == 1)
        {
            // Medium for animals puts every animal slider at 5, the point where CalculateValues
            // copies the standard values.
            antelopeSetting.value = 5;
            ostrichSetting.value = 5;
            hyenaSetting.value = 5;
            lionSetting.value = 5;
            hippoSetting.value = 5;
        }
        else if (id == 1)
        {
            antelopeSetting.value = easyHardSettingsAll[1].antelope;
            ostrichSetting.value = easyHardSettingsAll[1].ostrich;
            hyenaSetting.value = easyHardSettingsAll[1].hyena;
            lionSetting.value = easyHardSettingsAll[1].lion;
            hippoSetting.value = easyHardSettingsAll[1].hippo;
        }

        if (id == 2 && difficultySettings[2] == 0)
        {
            metalSetting.value = easyHardSettingsAll[0].metal;
            goldSetting.value = easyHardSettingsAll[0].gold;
            gemsSetting.value = easyHardSettingsAll[0].gems;
            obsidianSetting.value = easyHardSettingsAll[0].obsidian;
        }
        else if (id == 2 && difficultySettings[2] == 1)
        {
            metalSetting.value = 5;
            goldSetting.value = 5;
            gemsSetting.value = 5;
            obsidianSetting.value = 5;
        }
        else if (id == 2)
        {
            metalSetting.value = easyHardSettingsAll[1].metal;
            goldSetting.value = easyHardSettingsAll[1].gold;
            gemsSetting.value = easyHardSettingsAll[1].gems;
            obsidianSetting.value = easyHardSettingsAll[1].obsidian;
        }

        if(id == 3 && difficultySettings[3] == 0)
        {
            terrainSetting.value = easyHardSettingsAll[0].terrain;
            berrysSetting.value = easyHardSettingsAll[0].berry;
            islandSizeSetting.value = easyHardSettingsAll[0].islandSize;
            numIslandSetting.value = easyHardSettingsAll[0].nrIslands;
        } else if (id == 3 && difficultySettings[3] == 1)
        {
            // Medium for the island group sets three islands, with berries, terrain and size at 5.
            berrysSetting.value = 5;
            terrainSetting.value = 5;
            numIslandSetting.value = 3;
            islandSizeSetting.value = 5;
        }
        else if (id == 3)
        {
            terrainSetting.value = easyHardSettingsAll[1].terrain;
            berrysSetting.value = easyHardSettingsAll[1].berry;
            islandSizeSetting.value = easyHardSettingsAll[1].islandSize;
            numIslandSetting.value = easyHardSettingsAll[1].nrIslands;
        }

        // Refresh every label. Each call also re-derives difficultySettings from the new slider
        // positions, so the levels shown afterwards are the ones the sliders imply.
        ValueChanged(antelopeSetting);
        ValueChanged(ostrichSetting);
        ValueChanged(hyenaSetting);
        ValueChanged(lionSetting);
        ValueChanged(hippoSetting);

        ValueChanged(metalSetting);
        ValueChanged(goldSetting);
        ValueChanged(gemsSetting);
        ValueChanged(obsidianSetting);

        ValueChanged(berrysSetting);

        ValueChanged(terrainSetting);
        ValueChanged(numIslandSetting);
        ValueChanged(islandSizeSetting);


    }

    /// <summary>
    /// Derives the three group levels from the slider positions, then overall through
    /// CalculateDifficulty, and redraws the labels.
    /// </summary>
    private void SetDifficultysOnSliderChange()
    {
        // Antelope and ostrich subtract while hyena, lion and hippo add. With all five at 5 the
        // total is -10 + 15 = 5, which is medium; below 5 is easy and above is hard. Example:
        // raising lion to 7 gives 7, which is hard.
        float tempDiff = 0;
        tempDiff -= antelopeSetting.value;
        tempDiff -= ostrichSetting.value;
        tempDiff += hyenaSetting.value;
        tempDiff += lionSetting.value;
        tempDiff += hippoSetting.value;
        if (tempDiff == 5)
        {
            difficultySettings[1] = 1;
        } else if(tempDiff < 5)
        {
            difficultySettings[1] = 0;
        } else
        {
            difficultySettings[1] = 2;
        }

        tempDiff = 0;
        tempDiff += metalSetting.value;
        tempDiff += goldSetting.value;
        tempDiff += gemsSetting.value;
        tempDiff += obsidianSetting.value;
        // Four ore sliders at 5 sum to 20, which is medium; more ore gives easy and less gives
        // hard. Example: metal at 7 with the others at 5 gives 22, which is easy.
        if (tempDiff == 4 * 5)
        {
            difficultySettings[2] = 1;
        }
        else if (tempDiff > 4 * 5)
        {
            difficultySettings[2] = 0;
        }
        else
        {
            difficultySettings[2] = 2;
        }

        // Only terrain and berries count here: 5 + 5 = 10 is medium, higher is easy, lower is
        // hard. Island count and size do not affect this level.
        tempDiff = 0;
        tempDiff += terrainSetting.value;
        tempDiff += berrysSetting.value;
        if (tempDiff == 10)
        {
            difficultySettings[3] = 1;
        }
        else if (tempDiff > 10)
        {
            difficultySettings[3] = 0;
        }
        else
        {
            difficultySettings[3] = 2;
        }

        // Overall is recomputed only after all three group levels are set, because it reads them.
        CalculateDifficulty();
        SetDifficultyTexts();
    }
  
    /// <summary>
    /// Flips the panel using slidersActive as the current state.
    /// </summary>
    public void ToggleAdvancedSettings()
    {
        EnableAdvancedSettings(!slidersActive);
    }

    /// <summary>
    /// Shows or hides the slider panel and moves the difficulty group, either back to its cached
    /// position or to x = 0 at the same height. It also scales the button's tint by 0.8 while the
    /// panel is open and by 1 while it is closed.
    /// </summary>
    public void EnableAdvancedSettings(bool enable = true)
    {
        slidersActive = enable;
        if (enable)
        {
            // sliderGroup is already a GameObject, so .gameObject returns the same object.
            sliderGroup.gameObject.SetActive(true);
            difficultyGroup.GetComponent<RectTransform>().localPosition = difficultyGroupPosition;
            // ColorBlock is a struct, so it is copied, changed and assigned back; assigning
            // advancedSettingsButton.colors.colorMultiplier directly would not compile.
            ColorBlock cb = advancedSettingsButton.colors;
            cb.colorMultiplier = 0.8f;
            advancedSettingsButton.colors = cb;
        }
        else
        {
            sliderGroup.gameObject.SetActive(false); 
            difficultyGroup.GetComponent<RectTransform>().localPosition = new Vector3(0,difficultyGroupPosition.y, 0);
            ColorBlock cb = advancedSettingsButton.colors;
            cb.colorMultiplier = 1;
            advancedSettingsButton.colors = cb;
        }
    }

    /// <summary>
    /// Blends from min to max by fraction and rounds up, so any fractional result moves to the next
    /// whole number: Lerp(2, 7, 0.3) = 3.5 becomes 4. Mathf.Lerp clamps the fraction to 0..1, so
    /// the result stays between the two ends.
    /// </summary>
    private int GetValueFromSettings(int min, int max, float fraction)
    {
        return Mathf.CeilToInt(Mathf.Lerp(min, max, fraction));
    }

    /// <summary>
    /// Chosen when either end is a float; it uses the same blend and the same rounding up.
    /// </summary>
    private int GetValueFromSettings(float min, float max, float fraction)
    {
        return Mathf.CeilToInt(Mathf.Lerp(min, max, fraction));
    }

    /// <summary>
    /// Gives where current sits between min and max as a value from 0 to 1, clamped; min 2, max 6
    /// and current 4 give 0.5.
    /// </summary>
    private float GetSettingFromValue(int min, int max, int current)
    {
        return Mathf.InverseLerp(min, max, current);
    }
}
