public static class OreTypeExtension {
    public static Resource ToResource(this OreType ore) {
        // Metal maps to Steel and Gem to Diamond; any ore not listed gives Resource.Empty.
        return ore == OreType.Metal
            ? Resource.Steel
            : ore == OreType.Gem
                ? Resource.Diamond
                : ore == OreType.Obsidian
                    ? Resource.Obsidian
                    : ore == OreType.Gold ? Resource.Gold : Resource.Empty;
    }

    /// <summary>
    /// Unlisted ore types give Word.Unassigned; a new ore needs a case here and in ToResource.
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
