/*
 * Maps trait alignments to tuning values in Values. It gives a per-minute need modifier for one
 * alignment, and an opinion modifier based on how far apart two alignments sit on the Negative,
 * Neutral, Positive scale.
 */
using UnityEngine;

public static class TraitAlignmentExtensions
{
	public static float NeedModificationPerMinute(this TraitAlignment source)
	{
		return source == TraitAlignment.Positive
			? Values.follower.positiveTraitAlignmentNeedModifier
			: source == TraitAlignment.Neutral
				? Values.follower.neutralTraitAlignmentNeedModifier
				: source == TraitAlignment.Negative
					? Values.follower.negativeTraitAlignmentNeedModifier
					: Error.ThrowNotImplementedException<float>();
	}

	public static float OpinionModifier(this TraitAlignment source, TraitAlignment other)
	{
		// ToInt gives 0, 1 and 2. Negative against Positive is 2, a big difference; Neutral
		// against either is 1, a small one; equal alignments are 0.
		var difference = Mathf.Abs(source.ToInt() - other.ToInt());
		return difference >= 2 ? Values.diplomacy.traitAlignmentOpinionModifierBigDifference
				: difference >= 1 ? Values.diplomacy.traitAlignmentOpinionModifierSmallDifference
						: difference >= 0 ? Values.diplomacy.traitAlignmentOpinionModifierNoDifference
								: Error.ThrowNotImplementedException<float>();
	}

	public static int ToInt(this TraitAlignment source) { return source == TraitAlignment.Negative ? 0 : source == TraitAlignment.Neutral ? 1 : source == TraitAlignment.Positive ? 2 : Error.ThrowNotImplementedException<int>(); }
}
