using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace TechTree
{
    /// <summary>
    /// A tech tree: one node for each tier, holding the tier's techs as alternatives. Unlocking one
    /// tech of the current node moves on to the next node.
    /// </summary>
    [ProtoContract]
    public class Tree
    {
        [ProtoContract]
        public class TechNode
        {
            [ProtoMember(1)]
            public Tech[] techs;
        }

        [ProtoMember(1)]
        public List<TechNode> techNodes = new List<TechNode>();

        /// <summary>
        /// The descriptions of the bonuses that techs of this tree give, saved with the tree so
        /// that a loaded game does not need the values.
        /// </summary>
        [ProtoMember(2)]
        public List<BonusDescription> bonusDescriptions = new List<BonusDescription>();

        public event Action<Tech> OnTechUnlocked = t => { };

        public int TechCount
        {
            get { return techNodes.Sum(n => n.techs.Length); }
        }

        public int IndexCount
        {
            get { return techNodes.Count; }
        }

        /// <summary>
        /// The first node that has no unlocked tech yet; IndexCount once every node has one.
        /// </summary>
        public int CurrentNodeIndex
        {
            get
            {
                int index = 0;
                while(index < techNodes.Count && techNodes[index].techs.Any(t => t.IsUnlocked))
                {
                    index++;
                }
                return index;
            }
        }

        public static Tree Create(TechTier[] techTiers, TechTreeValues values)
        {
            Tree tree = new Tree();
            foreach(var tier in techTiers)
            {
                tree.techNodes.Add(new TechNode { techs = tier.techs.Select(t => new Tech { word = t.word, bonus = t.bonus }).ToArray() });
            }
            tree.bonusDescriptions = values.allBonusDescriptions
                .Where(d => tree.techNodes.Any(n => n.techs.Any(t => t.bonus == d.bonus)))
                .ToList();
            tree.Link();
            return tree;
        }

        public void UnlockTech(Tech tech)
        {
            if(!tech.IsUnlockable) return;
            tech.IsUnlocked = true;
            OnTechUnlocked(tech);
        }

        /// <summary>
        /// Links each tech to the techs of the next node that sit beside it: a node's height is
        /// shared evenly among its techs, and a parent and a child are linked where their shares
        /// overlap. Nodes of equal size link straight across; a single tech links to all.
        /// </summary>
        [ProtoAfterDeserialization]
        private void Link()
        {
            for(int i = 0; i < techNodes.Count; i++)
            {
                Tech[] techs = techNodes[i].techs;
                foreach(var tech in techs)
                {
                    tech.tree = this;
                    tech.nodeIndex = i;
                }
                if(i == 0) continue;

                Tech[] parents = techNodes[i - 1].techs;
                for(int p = 0; p < parents.Length; p++)
                {
                    for(int c = 0; c < techs.Length; c++)
                    {
                        if(p * techs.Length < (c + 1) * parents.Length && c * parents.Length < (p + 1) * techs.Length)
                        {
                            parents[p].children.Add(techs[c]);
                            techs[c].parents.Add(parents[p]);
                        }
                    }
                }
            }
        }
    }
}
