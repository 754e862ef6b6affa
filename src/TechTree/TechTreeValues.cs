/*
 * Holds the designer-edited data for the tech trees in a ScriptableObject asset. The asset has two
 * arrays of tiers, where each tier lists entries that pair a bonus ID with a word, and it has
 * separate arrays of major and minor bonus descriptions. The protobuf attributes let tiers and
 * descriptions be serialized. ProtoInclude lets a BonusDescription slot carry a
 * MinorBonusDescription. allBonusDescriptions merges both bonus arrays into one sequence for
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TechTree;
using ProtoBuf;

namespace TechTree
{
    [Serializable, ProtoContract]
    public class TechTier
    {
        [HideInInspector][ProtoMember(1)] public string name;
        [ProtoMember(2)]
        public List<TechDescriptions> techs;
    }

    [Serializable, ProtoContract]
    public class TechDescriptions
    {
        [ProtoMember(1)] public TechBonusID bonus;
        [ProtoMember(2)] public Word word;

        public override string ToString()
        {
            // Each label is empty when its field holds Unassigned or None. The two labels are
            // joined with no separator, so an entry with neither set gives an empty string.
            string wordString = word != Word.Unassigned ? "Word: " + word.ToString() : string.Empty;
            string bonusString = bonus != TechBonusID.None ? "Insight: " + bonus.ToString() : string.Empty;
            return string.Format("{0}{1}", wordString, bonusString);
        }
    }

    /// <summary>
    /// Subtype tag 10 must stay distinct from this class's member tags 1 to 4.
    /// </summary>
    [Serializable, ProtoContract(), ProtoInclude(10, typeof(MinorBonusDescription))]
    public class BonusDescription
    {
        [ProtoMember(1)] public string name = default;
        [ProtoMember(2)] public TechBonusID bonus = default;
        [Range(0, 1)]
        [ProtoMember(3)] public float basePercentage = default;
        [ProtoMember(4), TextArea] public string descriptionText = default;
    }

    [Serializable, ProtoContract()]
    public class MinorBonusDescription : BonusDescription
    {
        [Space]
        [Range(0, 1)]
        [ProtoMember(1)] public float increasePerTier = 0;
    }

    [CreateAssetMenu(fileName = "TechTreeValues", menuName = "Assets/Values/Tech Tree Values", order = 31)]
    public class TechTreeValues : ScriptableObject
    {
        [Space]
        public TechTier[] followerAnimalsTechTree = default;
        [Space]
        public TechTier[] biomesResourcesTechTree = default;

        [Space, Header("Bonuses")]
        public BonusDescription[] majorBonusDescriptions;
        public MinorBonusDescription[] minorBonusDescriptions;

        [Space, Tooltip("0 = first. Negative values will cause errors.")]
        public MinMaxInt earlyMajorBonusesPosition = new MinMaxInt(1, 3);

        public IEnumerable<BonusDescription> allBonusDescriptions 
        { 
            get
            {
                // Minor descriptions come first, then major ones. The Cast gives both sequences
                // the common element type BonusDescription. A null array in either field makes the
                // call throw.
                return minorBonusDescriptions.Concat(majorBonusDescriptions.Cast<BonusDescription>());
            }
        }

        /// <summary>
        /// Maps 0, 1 and 2 to Low, Mid and High. Every other index, including negatives, gives an
        /// empty string.
        /// </summary>
        string GetTierName(int index)
        {
            if (index == 0)
                return "Low";

            if (index == 1)
                return "Mid";
            
            if (index == 2)
                return "High";

            return string.Empty;
        }
    }
}
