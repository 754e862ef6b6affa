/// <summary>
/// Classifies animal types by diet and danger. Any type outside the herbivore list counts as
/// carnivore, and any type outside the harmless list counts as harmful.
/// </summary>
public static class AnimalTypeExtensions
{
    public static bool IsCarnivore(this AnimalType source)
    {
        return !source.IsHerbivore();
    }

    public static bool IsHerbivore(this AnimalType source)
    {
        return source == AnimalType.Antelope || source == AnimalType.Ostrich || source == AnimalType.Hippo;
    }

    public static bool IsHarmful(this AnimalType source)
    {
        return !source.IsHarmless();
    }

    /// <summary>
    /// Hippo is a herbivore yet still harmful.
    /// </summary>
    public static bool IsHarmless(this AnimalType source)
    {
        return source == AnimalType.Antelope || source == AnimalType.Ostrich;
    }
}
