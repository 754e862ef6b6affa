/*
 * Reports whether a tech bonus ID is one of the six listed monument bonuses. Every other ID
 * returns false.
 */
using UnityEngine;

public static class TechBonusIDExtension
{
    public static bool IsMonument(this TechTree.TechBonusID id)
    {
        switch (id)
        {
            case TechTree.TechBonusID.MonumentPushIt:
            case TechTree.TechBonusID.MonumentAggresiveExpansion:
            case TechTree.TechBonusID.MonumentFountainOfYouth:
            case TechTree.TechBonusID.MonumentGoldenAge:
            case TechTree.TechBonusID.MonumentBabyBoom:
            case TechTree.TechBonusID.MonumentBerryBushes:
                return true;
            default:
                return false;
        }

    }
}
