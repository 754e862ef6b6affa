/// <summary>
/// Reports whether a cause of death is a hippo, hyena or lion kill.
/// </summary>
public static class CauseOfDeathExtensions
{
    public static bool KilledByAnimal(this CauseOfDeath source)
    {
        return source == CauseOfDeath.KilledByHippo || source == CauseOfDeath.KilledByHyena || source == CauseOfDeath.KilledByLion;
    }
}
