using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace TechTree
{
    /// <summary>
    /// One tech of a Tree: it teaches a word or gives a bonus. Only one tech of each node can be
    /// unlocked, and only one whose parent in the previous node was unlocked. The links to parents,
    /// children and the tree are not saved; Tree rebuilds them.
    /// </summary>
    [ProtoContract]
    public class Tech
    {
        [ProtoMember(1)]
        public Word word;
        [ProtoMember(2)]
        public TechBonusID bonus;
        [ProtoMember(3)]
        public bool IsUnlocked { get; internal set; }

        /// <summary>
        /// The techs of the next node that depend on this one.
        /// </summary>
        public List<Tech> children = new List<Tech>();
        internal List<Tech> parents = new List<Tech>();
        internal Tree tree;
        /// <summary>
        /// The index of the node, which is also the tier that the tech came from.
        /// </summary>
        internal int nodeIndex;

        public bool IsUnlockable
        {
            get
            {
                return !IsUnlocked && tree.CurrentNodeIndex == nodeIndex && (parents.Count == 0 || GetUnlockedParent != null);
            }
        }

        /// <summary>
        /// The parent that was unlocked, or null if there is none.
        /// </summary>
        public Tech GetUnlockedParent
        {
            get { return parents.FirstOrDefault(p => p.IsUnlocked); }
        }

        /// <summary>
        /// The description of the bonus, or null for a tech without one.
        /// </summary>
        public BonusDescription BonusDescription
        {
            get { return tree.bonusDescriptions.FirstOrDefault(d => d.bonus == bonus); }
        }

        public bool IsMinorBonus
        {
            get { return BonusDescription is MinorBonusDescription; }
        }

        /// <summary>
        /// The bonus this tech gives: the base percentage, and for a minor bonus its increase once
        /// for each tier before this one.
        /// </summary>
        public float BonusModifier
        {
            get
            {
                var description = BonusDescription;
                var minor = description as MinorBonusDescription;
                return description.basePercentage + (minor != null ? minor.increasePerTier * nodeIndex : 0f);
            }
        }
    }
}
