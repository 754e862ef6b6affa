/// <summary>
/// Maps each of five CityFeelings values to a war or alliance inclination modifier taken from the
/// shared diplomacy values. Any other value reaches Error.ThrowNotImplementedException, whose
/// generic float return type lets the throw sit as the last branch of the conditional chain.
/// </summary>
public static class CityFeelingsExtensions
{
    /// <summary>
    /// Reads global::Values.diplomacy on every access. The global:: prefix is needed because this
    /// property is itself named Values and would otherwise hide that type.
    /// </summary>
    public static DiplomacyValues Values => global::Values.diplomacy;

    public static float WarInclinationModifier(this CityFeelings feeling)
    {
        return feeling == CityFeelings.Love
                ? Values.warChangeWhenLove
                : feeling == CityFeelings.Like
                    ? Values.warChangeWhenLike
                    : feeling == CityFeelings.Indifference
                        ? Values.warChangeWhenIndifferent
                        : feeling == CityFeelings.Dislike
                            ? Values.warChangeWhenDislike
                            : feeling == CityFeelings.Hate
                                ? Values.warChangeWhenHate
                                : Error.ThrowNotImplementedException<float>();
    }

    /// <summary>
    /// Same five-way chain as WarInclinationModifier, but it reads the alliance fields.
    /// </summary>
    public static float AllianceInclinationModifier(this CityFeelings feeling)
    {
        return feeling == CityFeelings.Love
                ? Values.allianceChangeWhenLove
                : feeling == CityFeelings.Like
                    ? Values.allianceChangeWhenLike
                    : feeling == CityFeelings.Indifference
                        ? Values.allianceChangeWhenIndifferent
                        : feeling == CityFeelings.Dislike
                            ? Values.allianceChangeWhenDislike
                            : feeling == CityFeelings.Hate
                                ? Values.allianceChangeWhenHate
                                : Error.ThrowNotImplementedException<float>();
    }
}
