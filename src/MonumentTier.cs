/// <summary>
/// Three monument tiers, One to Three, numbered 0 to 2.
/// </summary>
public enum MonumentTier {
    One, Two, Three
}
