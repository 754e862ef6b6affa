/*
 * Keeps custom game settings in Unity's PlayerPrefs, with one static property and one private key
 * string per setting. Nothing is cached in the class: every getter calls PlayerPrefs.GetInt or
 * GetFloat and every setter calls SetInt or SetFloat, so any later read in the same session sees a
 * value at once. Writes reach disk when Save is called, and Save flushes PlayerPrefs as a whole.
 * The ints hold range bounds for animals, ores, berries and rivers, plus the water, island, custom
 * game and *Diff settings; the floats are the *Slide values.
 */
using UnityEngine;

public static class CustomGameOptions
{
    /// <summary>
    /// These key strings are the only link between a property and its stored entry. Changing one
    /// leaves the old entry in PlayerPrefs, and the property reads 0 until it is written again.
    /// </summary>
    static readonly string antilopeHabitatStartMinKey = "anthabstartmin";
    static readonly string antilopeHabitatStartMaxKey = "anthabstartmax";
    /// <summary>
    /// Each key must stay unique in this class, because two properties sharing one string would
    /// read and overwrite the same entry.
    /// </summary>
    static readonly string antilopeInhabitantsStartMinKey = "antinhabstartmin";
    static readonly string antilopeInhabitantsStartMaxKey = "antinhabstartmax";
    /// <summary>
    /// The ostrich, hyena, lion and hippo keys repeat the antilope pattern of four keys: habitat
    /// min and max, then inhabitants min and max.
    /// </summary>
    static readonly string ostrichHabitatStartMinKey = "osthabstartmin";
    static readonly string ostrichHabitatStartMaxKey = "osthabstartmax";
    static readonly string ostrichInhabitantsStartMinKey = "ostinhabstartmin";
    static readonly string ostrichInhabitantsStartMaxKey = "ostinhabstartmax";
    static readonly string hyenaHabitatStartMinKey = "hyehabstartmin";
    static readonly string hyenaHabitatStartMaxKey = "hyehabstartmax";
    static readonly string hyenaInhabitantsStartMinKey = "hyeinhabstartmin";
    static readonly string hyenaInhabitantsStartMaxKey = "hyeinhabstartmax";
    static readonly string lionHabitatStartMinKey = "liohabstartmin";
    static readonly string lionHabitatStartMaxKey = "liohabstartmax";
    static readonly string lionInhabitantsStartMinKey = "lioinhabstartmin";
    static readonly string lionInhabitantsStartMaxKey = "lioinhabstartmax";
    static readonly string hippoHabitatStartMinKey = "hiphabstartmin";
    static readonly string hippoHabitatStartMaxKey = "hiphabstartmax";
    static readonly string hippoInhabitantsStartMinKey = "hipinhabstartmin";
    static readonly string hippoInhabitantsStartMaxKey = "hipinhabstartmax";
    /// <summary>
    /// Each of the four ore kinds gets a min and a max key for its per-lode count.
    /// </summary>
    static readonly string metalOresPerLodeMinKey = "metorperlodestartmin";
    static readonly string metalOresPerLodeMaxKey = "metorperlodestartmax";
    static readonly string goldOresPerLodeMinKey = "golorperlodestartmin";
    static readonly string goldOresPerLodeMaxKey = "golorperlodestartmax";
    static readonly string gemsOresPerLodeMinKey = "gemorperlodestartmin";
    static readonly string gemsOresPerLodeMaxKey = "gemorperlodestartmax";
    static readonly string obsidianOresPerLodeMinKey = "obsorperlodestartmin";
    static readonly string obsidianOresPerLodeMaxKey = "obsorperlodestartmax";
    /// <summary>
    /// Berries have two separate ranges: one for the number of clusters and one for the count
    /// inside each cluster.
    /// </summary>
    static readonly string berrySpawnClusterCountMinKey = "berspwclusmin";
    static readonly string berrySpawnClusterCountMaxKey = "berspwclusmax";
    static readonly string berrySpawnPerClusterCountMinKey = "berspwperclusmin";
    static readonly string berrySpawnPerClusterCountMaxKey = "berspwperclusmax";
    /// <summary>
    /// The two water keys hold single values, not min/max pairs.
    /// </summary>
    static readonly string waterIterationsKey = "watir";
    static readonly string waterPerTileKey = "watptil";
    /// <summary>
    /// The river settings go back to min/max pairs, one for count and one for water.
    /// </summary>
    static readonly string riverCountMinKey = "rivcmin";
    static readonly string riverCountMaxKey = "rivcmax";
    static readonly string riverWaterMinKey = "rivwmin";
    static readonly string riverWaterMaxKey = "rivwmax";
    /// <summary>
    /// The island count and size are single ints; their slide values are kept under the separate
    /// float keys further down.
    /// </summary>
    static readonly string numIslandskey = "numisk";
    static readonly string islandSizeKey = "issiz";
    /// <summary>
    /// The slide keys are read and written as floats, apart from the int settings, so changing a
    /// slide never changes any int setting and the reverse is also true.
    /// </summary>
    static readonly string antelopeSlideKey = "sant";
    static readonly string ostrichSlideKey = "sost";
    static readonly string hyenaSlideKey = "shya";
    static readonly string lionSlideKey = "slio";
    static readonly string hippoSlideKey = "ship";
    static readonly string metalSlideKey = "smet";
    static readonly string goldSlideKey = "sgol";
    static readonly string gemsSlideKey = "sgem";
    static readonly string obsidianSlideKey = "sobs";
    static readonly string berriesSlideKey = "sber";
    static readonly string terrainSlideKey = "ster";
    static readonly string numIslandsSlideKey = "nuisslikey";
    static readonly string islandSizeSlideKey = "issizsli";
    /// <summary>
    /// These last five keys hold ints: the custom game flag, the has-set-values flag and the four
    /// *Diff settings.
    /// </summary>
    static readonly string isCustomGameKey = "cusg";
    static readonly string hasSetvaluesKey = "hsvalu";
    static readonly string averageDiffKey = "avdifk";
    static readonly string animalsDiffKey = "anidifk";
    static readonly string resourcesDiffKey = "recodifk";
    static readonly string islandDiffKey = "isnddifk";

    /// <summary>
    /// PlayerPrefs.Save writes every changed preference to disk, not only the keys in this class.
    /// Until it runs, values set through these properties exist only in memory.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// GetInt with no default argument returns 0 for a missing key, so on first run every int
    /// setting here, including both range bounds, reads 0.
    /// </summary>
    public static int antilopeHabitatStartMin
    {
        get { return PlayerPrefs.GetInt(antilopeHabitatStartMinKey); }
        // The setter only updates PlayerPrefs in memory; Save must be called before the value is
        // written to disk.
        set { PlayerPrefs.SetInt(antilopeHabitatStartMinKey, value); }
    }

    /// <summary>
    /// Min and Max are stored as separate entries with no check between them, so a Max written
    /// below its Min is kept as given, and writing one never changes the other.
    /// </summary>
    public static int antilopeHabitatStartMax
    {
        get { return PlayerPrefs.GetInt(antilopeHabitatStartMaxKey); }
        set { PlayerPrefs.SetInt(antilopeHabitatStartMaxKey, value); }
    }

    /// <summary>
    /// The inhabitants range is a pair apart from the habitat range above, under its own two keys.
    /// </summary>
    public static int antilopeInhabitantsStartMin
    {
        get { return PlayerPrefs.GetInt(antilopeInhabitantsStartMinKey); }
        set { PlayerPrefs.SetInt(antilopeInhabitantsStartMinKey, value); }
    }

    public static int antilopeInhabitantsStartMax
    {
        get { return PlayerPrefs.GetInt(antilopeInhabitantsStartMaxKey); }
        set { PlayerPrefs.SetInt(antilopeInhabitantsStartMaxKey, value); }
    }

    /// <summary>
    /// The ostrich properties work exactly like the antilope ones, each on its own key.
    /// </summary>
    public static int ostrichHabitatStartMin
    {
        get { return PlayerPrefs.GetInt(ostrichHabitatStartMinKey); }
        set { PlayerPrefs.SetInt(ostrichHabitatStartMinKey, value); }
    }

    public static int ostrichHabitatStartMax
    {
        get { return PlayerPrefs.GetInt(ostrichHabitatStartMaxKey); }
        set { PlayerPrefs.SetInt(ostrichHabitatStartMaxKey, value); }
    }

    public static int ostrichInhabitantsStartMin
    {
        get { return PlayerPrefs.GetInt(ostrichInhabitantsStartMinKey); }
        set { PlayerPrefs.SetInt(ostrichInhabitantsStartMinKey, value); }
    }

    public static int ostrichInhabitantsStartMax
    {
        get { return PlayerPrefs.GetInt(ostrichInhabitantsStartMaxKey); }
        set { PlayerPrefs.SetInt(ostrichInhabitantsStartMaxKey, value); }
    }

    /// <summary>
    /// Same get/set pattern for hyena, on the hyena keys.
    /// </summary>
    public static int hyenaHabitatStartMin
    {
        get { return PlayerPrefs.GetInt(hyenaHabitatStartMinKey); }
        set { PlayerPrefs.SetInt(hyenaHabitatStartMinKey, value); }
    }

    public static int hyenaHabitatStartMax
    {
        get { return PlayerPrefs.GetInt(hyenaHabitatStartMaxKey); }
        set { PlayerPrefs.SetInt(hyenaHabitatStartMaxKey, value); }
    }

    public static int hyenaInhabitantsStartMin
    {
        get { return PlayerPrefs.GetInt(hyenaInhabitantsStartMinKey); }
        set { PlayerPrefs.SetInt(hyenaInhabitantsStartMinKey, value); }
    }

    public static int hyenaInhabitantsStartMax
    {
        get { return PlayerPrefs.GetInt(hyenaInhabitantsStartMaxKey); }
        set { PlayerPrefs.SetInt(hyenaInhabitantsStartMaxKey, value); }
    }

    /// <summary>
    /// Same pattern for lion.
    /// </summary>
    public static int lionHabitatStartMin
    {
        get { return PlayerPrefs.GetInt(lionHabitatStartMinKey); }
        set { PlayerPrefs.SetInt(lionHabitatStartMinKey, value); }
    }

    public static int lionHabitatStartMax
    {
        get { return PlayerPrefs.GetInt(lionHabitatStartMaxKey); }
        set { PlayerPrefs.SetInt(lionHabitatStartMaxKey, value); }
    }

    public static int lionInhabitantsStartMin
    {
        get { return PlayerPrefs.GetInt(lionInhabitantsStartMinKey); }
        set { PlayerPrefs.SetInt(lionInhabitantsStartMinKey, value); }
    }

    public static int lionInhabitantsStartMax
    {
        get { return PlayerPrefs.GetInt(lionInhabitantsStartMaxKey); }
        set { PlayerPrefs.SetInt(lionInhabitantsStartMaxKey, value); }
    }

    /// <summary>
    /// Same pattern for hippo, the last of the five animal groups.
    /// </summary>
    public static int hippoHabitatStartMin
    {
        get { return PlayerPrefs.GetInt(hippoHabitatStartMinKey); }
        set { PlayerPrefs.SetInt(hippoHabitatStartMinKey, value); }
    }

    public static int hippoHabitatStartMax
    {
        get { return PlayerPrefs.GetInt(hippoHabitatStartMaxKey); }
        set { PlayerPrefs.SetInt(hippoHabitatStartMaxKey, value); }
    }

    public static int hippoInhabitantsStartMin
    {
        get { return PlayerPrefs.GetInt(hippoInhabitantsStartMinKey); }
        set { PlayerPrefs.SetInt(hippoInhabitantsStartMinKey, value); }
    }

    public static int hippoInhabitantsStartMax
    {
        get { return PlayerPrefs.GetInt(hippoInhabitantsStartMaxKey); }
        set { PlayerPrefs.SetInt(hippoInhabitantsStartMaxKey, value); }
    }

    /// <summary>
    /// The ore-per-lode bounds behave like the animal bounds: ints that read 0 when unset, with no
    /// ordering kept between Min and Max.
    /// </summary>
    public static int metalOresPerLodeMin
    {
        get { return PlayerPrefs.GetInt(metalOresPerLodeMinKey); }
        set { PlayerPrefs.SetInt(metalOresPerLodeMinKey, value); }
    }

    public static int metalOresPerLodeMax
    {
        get { return PlayerPrefs.GetInt(metalOresPerLodeMaxKey); }
        set { PlayerPrefs.SetInt(metalOresPerLodeMaxKey, value); }
    }

    public static int goldOresPerLodeMin
    {
        get { return PlayerPrefs.GetInt(goldOresPerLodeMinKey); }
        set { PlayerPrefs.SetInt(goldOresPerLodeMinKey, value); }
    }

    public static int goldOresPerLodeMax
    {
        get { return PlayerPrefs.GetInt(goldOresPerLodeMaxKey); }
        set { PlayerPrefs.SetInt(goldOresPerLodeMaxKey, value); }
    }

    public static int gemsOresPerLodeMin
    {
        get { return PlayerPrefs.GetInt(gemsOresPerLodeMinKey); }
        set { PlayerPrefs.SetInt(gemsOresPerLodeMinKey, value); }
    }

    public static int gemsOresPerLodeMax
    {
        get { return PlayerPrefs.GetInt(gemsOresPerLodeMaxKey); }
        set { PlayerPrefs.SetInt(gemsOresPerLodeMaxKey, value); }
    }

    public static int obsidianOresPerLodeMin
    {
        get { return PlayerPrefs.GetInt(obsidianOresPerLodeMinKey); }
        set { PlayerPrefs.SetInt(obsidianOresPerLodeMinKey, value); }
    }

    public static int obsidianOresPerLodeMax
    {
        get { return PlayerPrefs.GetInt(obsidianOresPerLodeMaxKey); }
        set { PlayerPrefs.SetInt(obsidianOresPerLodeMaxKey, value); }
    }

    /// <summary>
    /// The berry cluster-count bounds; the per-cluster bounds follow as a separate pair.
    /// </summary>
    public static int berrySpawnClusterCountMin
    {
        get { return PlayerPrefs.GetInt(berrySpawnClusterCountMinKey); }
        set { PlayerPrefs.SetInt(berrySpawnClusterCountMinKey, value); }
    }

    public static int berrySpawnClusterCountMax
    {
        get { return PlayerPrefs.GetInt(berrySpawnClusterCountMaxKey); }
        set { PlayerPrefs.SetInt(berrySpawnClusterCountMaxKey, value); }
    }

    public static int berrySpawnPerClusterCountMin
    {
        get { return PlayerPrefs.GetInt(berrySpawnPerClusterCountMinKey); }
        set { PlayerPrefs.SetInt(berrySpawnPerClusterCountMinKey, value); }
    }

    public static int berrySpawnPerClusterCountMax
    {
        get { return PlayerPrefs.GetInt(berrySpawnPerClusterCountMaxKey); }
        set { PlayerPrefs.SetInt(berrySpawnPerClusterCountMaxKey, value); }
    }

    /// <summary>
    /// The water values are single ints, read as 0 until first set.
    /// </summary>
    public static int waterIterations
    {
        get { return PlayerPrefs.GetInt(waterIterationsKey); }
        set { PlayerPrefs.SetInt(waterIterationsKey, value); }
    }

    public static int waterPerTile
    {
        get { return PlayerPrefs.GetInt(waterPerTileKey); }
        set { PlayerPrefs.SetInt(waterPerTileKey, value); }
    }

    /// <summary>
    /// The river count and river water bounds are two more independent min/max pairs.
    /// </summary>
    public static int riverCountMin
    {
        get { return PlayerPrefs.GetInt(riverCountMinKey); }
        set { PlayerPrefs.SetInt(riverCountMinKey, value); }
    }

    public static int riverCountMax
    {
        get { return PlayerPrefs.GetInt(riverCountMaxKey); }
        set { PlayerPrefs.SetInt(riverCountMaxKey, value); }
    }

    public static int riverWaterMin
    {
        get { return PlayerPrefs.GetInt(riverWaterMinKey); }
        set { PlayerPrefs.SetInt(riverWaterMinKey, value); }
    }

    public static int riverWaterMax
    {
        get { return PlayerPrefs.GetInt(riverWaterMaxKey); }
        set { PlayerPrefs.SetInt(riverWaterMaxKey, value); }
    }

    /// <summary>
    /// The island count is stored as an int here, while numIslandsSlide below keeps its own float
    /// under a different key.
    /// </summary>
    public static int numIslands
    {
        get { return PlayerPrefs.GetInt(numIslandskey); }
        set { PlayerPrefs.SetInt(numIslandskey, value); }
    }

    public static int islandSize
    {
        get { return PlayerPrefs.GetInt(islandSizeKey); }
        set { PlayerPrefs.SetInt(islandSizeKey, value); }
    }

    /// <summary>
    /// GetFloat with no default argument returns 0f for a missing key, so every slide reads 0
    /// before it is first set.
    /// </summary>
    public static float antelopeSlide
    {
        get { return PlayerPrefs.GetFloat(antelopeSlideKey); }
        set { PlayerPrefs.SetFloat(antelopeSlideKey, value); }
    }

    public static float ostrichSlide
    {
        get { return PlayerPrefs.GetFloat(ostrichSlideKey); }
        set { PlayerPrefs.SetFloat(ostrichSlideKey, value); }
    }

    public static float hyenaSlide
    {
        get { return PlayerPrefs.GetFloat(hyenaSlideKey); }
        set { PlayerPrefs.SetFloat(hyenaSlideKey, value); }
    }

    public static float lionSlide
    {
        get { return PlayerPrefs.GetFloat(lionSlideKey); }
        set { PlayerPrefs.SetFloat(lionSlideKey, value); }
    }

    public static float hippoSlide
    {
        get { return PlayerPrefs.GetFloat(hippoSlideKey); }
        set { PlayerPrefs.SetFloat(hippoSlideKey, value); }
    }

    public static float metalSlide
    {
        get { return PlayerPrefs.GetFloat(metalSlideKey); }
        set { PlayerPrefs.SetFloat(metalSlideKey, value); }
    }

    public static float goldSlide
    {
        get { return PlayerPrefs.GetFloat(goldSlideKey); }
        set { PlayerPrefs.SetFloat(goldSlideKey, value); }
    }

    public static float gemsSlide
    {
        get { return PlayerPrefs.GetFloat(gemsSlideKey); }
        set { PlayerPrefs.SetFloat(gemsSlideKey, value); }
    }

    public static float obsidianSlide
    {
        get { return PlayerPrefs.GetFloat(obsidianSlideKey); }
        set { PlayerPrefs.SetFloat(obsidianSlideKey, value); }
    }

    public static float berriesSlide
    {
        get { return PlayerPrefs.GetFloat(berriesSlideKey); }
        set { PlayerPrefs.SetFloat(berriesSlideKey, value); }
    }

    /// <summary>
    /// The terrain slide has no matching int setting in this class.
    /// </summary>
    public static float terrainSlide
    {
        get { return PlayerPrefs.GetFloat(terrainSlideKey); }
        set { PlayerPrefs.SetFloat(terrainSlideKey, value); }
    }

    /// <summary>
    /// Apart from the numIslands int; writing either leaves the other as it was.
    /// </summary>
    public static float numIslandsSlide
    {
        get { return PlayerPrefs.GetFloat(numIslandsSlideKey); }
        set { PlayerPrefs.SetFloat(numIslandsSlideKey, value); }
    }

    public static float islandSizeSlide
    {
        get { return PlayerPrefs.GetFloat(islandSizeSlideKey); }
        set { PlayerPrefs.SetFloat(islandSizeSlideKey, value); }
    }

    /// <summary>
    /// Kept as an int because PlayerPrefs has no bool type; an unset key reads 0.
    /// </summary>
    public static int isCustomGame
    {
        get { return PlayerPrefs.GetInt(isCustomGameKey); }
        set { PlayerPrefs.SetInt(isCustomGameKey, value); }
    }

    /// <summary>
    /// Reads and writes the entry named by hasSetvaluesKey; like every int here, it reads 0 until
    /// set.
    /// </summary>
    public static int hasSetValues
    {
        get { return PlayerPrefs.GetInt(hasSetvaluesKey); }
        set { PlayerPrefs.SetInt(hasSetvaluesKey, value); }
    }

    /// <summary>
    /// The four *Diff settings are plain ints that read 0 when unset.
    /// </summary>
    public static int averageDiff
    {
        get { return PlayerPrefs.GetInt(averageDiffKey); }
        set { PlayerPrefs.SetInt(averageDiffKey, value); }
    }

    public static int animalsDiff
    {
        get { return PlayerPrefs.GetInt(animalsDiffKey); }
        set { PlayerPrefs.SetInt(animalsDiffKey, value); }
    }

    public static int resourcesDiff
    {
        get { return PlayerPrefs.GetInt(resourcesDiffKey); }
        set { PlayerPrefs.SetInt(resourcesDiffKey, value); }
    }

    public static int islandDiff
    {
        get { return PlayerPrefs.GetInt(islandDiffKey); }
        set { PlayerPrefs.SetInt(islandDiffKey, value); }
    }
}
