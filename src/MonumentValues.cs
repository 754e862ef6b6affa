/*
 * Holds monument tuning as a ScriptableObject: how festival props are placed, which props belong
 * to each monument type, and how festival timing runs in ages. FestivalProps turns a monument's
 * entry into two placement descriptions, one per prop kind, and fills in the shared density, area,
 * height and spawn-time settings. MonumentTierExtensions converts between ints and MonumentTier
 * and branches on a tier.
 */
using System.Linq;
using UnityEngine;

public static class MonumentTypeExtensions
{
    /// <summary>
    /// Looks up the entry whose monument matches source and yields exactly two descriptions. The
    /// first wraps the single festivalProp1 as its only variant; the second uses the festivalProp2
    /// array as its variants. Both share festivalPropSpawnAnimationTime. When no entry matches, the
    /// result comes from Error.ThrowNotImplementedException instead.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<MonumentValues.FestivalProp> FestivalProps(this MonumentType source)
    {
        return Values.Monument.festivalProps.Find(fp => fp.monument == source)
                                            .Select(fp =>
                                            {
                                                // Repeat with a count of 1 makes each description a
                                                // one-item sequence, so the two can be joined with
                                                // Concat.
                                                var p1 = Enumerable.Repeat(new MonumentValues.FestivalProp
                                                                           {
                                                                               variants = new[] { fp.festivalProp1 },
                                                                               density = Values.Monument.festivalProp1Density,
                                                                               area = Values.Monument.festivalProp1Area,
                                                                               height = Values.Monument.festivalProp1Height,
                                                                               spawnAnimationTime = Values.Monument.festivalPropSpawnAnimationTime,
                                                                           },
                                                                           1);
                                                return p1.Concat(Enumerable.Repeat(new MonumentValues.FestivalProp
                                                                                   {
                                                                                        variants = fp.festivalProp2,
                                                                                        density = Values.Monument.festivalProp2Density,
                                                                                        area = Values.Monument.festivalProp2Area,
                                                                                        height = Values.Monument.festivalProp2Height,
                                                                                        spawnAnimationTime = Values.Monument.festivalPropSpawnAnimationTime,
                                                                                   },
                                                                                   1));
                                            })
                                            .FromMaybe(Error.ThrowNotImplementedException<System.Collections.Generic.IEnumerable<MonumentValues.FestivalProp>>);
    }
}

[CreateAssetMenu(fileName = "MonumentValues", menuName = "Values/Monument Values", order = 4)]
public class MonumentValues : ScriptableObject
{
    /// <summary>
    /// Settings for the first prop kind; the block after the next Space applies to festivalProp2
    /// variants.
    /// </summary>
    public Float01 festivalProp1Density;
    public MinMaxInt festivalProp1Area;
    public MinMaxFloat festivalProp1Height;
    [Space]
    public Float01 festivalProp2Density;
    public MinMaxInt festivalProp2Area;
    public MinMaxFloat festivalProp2Height;
    [Space]
    public MinMaxFloat festivalPropSpawnAnimationTime;
    [Space]
    public MonumentFestivalProps[] festivalProps;

    [Header("Festival")]
    [Tooltip("How many ages must a city with an erected monument stay faithful for a festival to start?")]
    public int agesBetweenFestivals = 50;
    [Tooltip("How many ages does a festival last?")]
    public int festivalDurationAges = 10;

    [System.Serializable]
    public struct FestivalProp
    {
        public Float01   density;
        public MinMaxInt   area;
        public MinMaxFloat height;
        public MinMaxFloat spawnAnimationTime;
		/// <summary>
		/// Candidate prefabs for this prop; for the first prop kind it always holds exactly one.
		/// </summary>
		public GameObject[] variants;
    }

    [System.Serializable]
    public struct MonumentFestivalProps
    {
        public MonumentType monument;
        public GameObject festivalProp1;
        public GameObject[] festivalProp2;
    }
}

public static class MonumentTierExtensions
{
    public static MonumentTier ToMonumentTier(this int source)
    {
        // Any value up to 1, including 0 and negatives, becomes One; exactly 2 becomes Two; 3 and
        // above become Three. Example: 0 maps to One, and ToInt then gives 1, so values below 1 do
        // not round-trip.
        return source <= 1       ? MonumentTier.One
               : source == 2     ? MonumentTier.Two
               : MonumentTier.Three;
    }

    public static int ToInt(this MonumentTier source)
    {
        // Returns 1 to 3; any value other than One or Two gives 3.
        return source         == MonumentTier.One ? 1
               : source == MonumentTier.Two ? 2
               : 3;
    }

    public static void Switch(this MonumentTier source, System.Action caseOne,
                               System.Action     caseTwo, System.Action caseThree)
    {
        // Runs the callback for the tier; a value outside the three tiers throws
        // NotImplementedException.
        switch(source)
        {
            case MonumentTier.One:
                caseOne();
                break;

            case MonumentTier.Two:
                caseTwo();
                break;

            case MonumentTier.Three:
                caseThree();
                break;

            default:
                throw new System.NotImplementedException();
        }
    }
}
