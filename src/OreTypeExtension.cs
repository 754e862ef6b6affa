/// <summary>
/// Converts OreType values to the matching Resource and Word. Metal, Gem, Gold and Obsidian each
/// have a counterpart, and any other ore falls back to Resource.Undefined or Word.Unassigned.
/// </summary>
public static class OreTypeExtension {
    public static Resource ToResource(this OreType ore) {
        // Metal maps to Metal and Gem to Gems; any ore not listed gives Resource.Undefined.
        return ore == OreType.Metal
            ? Resource.Metal
            : ore == OreType.Gem
                ? Resource.Gems
                : ore == OreType.Obsidian
                    ? Resource.Obsidian
                    : ore == OreType.Gold ? Resource.Gold : Resource.Undefined;
    }

    /// <summary>
    /// Metal and Gem map to the plural words Metals and Gems.
    /// </summary>
    public static Word ToWord(this OreType type) {
        switch (type) {
            case OreType.Metal:
                return Word.Metals;
            case OreType.Gem:
                return Word.Gems;
            case OreType.Gold:
                return Word.Gold;
            case OreType.Obsidian:
                return Word.Obsidian;
            default:
                return Word.Unassigned;
        }
    }
}
