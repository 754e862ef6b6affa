/*
 * Builds localization keys and text for Verb values, and classifies verbs as valid, negative or
 * positive.
 */
using System;

public static class VerbExtensions
{
	public const string LocalizationKeyPrefix = "WORDTABLET_VERB_TOOLTIP_";

	public static string LocalizationKey(this Verb verb)
	{
		return string.Format ("{0}{1}", LocalizationKeyPrefix, verb.ToString().ToUpper());
	}

	public static string ToLocalizedString(this Verb verb)
	{
		return LocalizationUtility.GetTextValue(LocalizationKey (verb));
	}

	public static bool IsValid(this Verb verb) { return verb != Verb.Unassigned && verb != Verb.VerbMask && verb != Verb.DontFlag; }

	public static bool VerbIsNegative(this Verb verb) { return Commandment.VerbIsNegative(verb); }

	/// <summary>
	/// This is the plain negation of VerbIsNegative, so every verb that is not negative counts as
	/// positive, invalid ones included.
	/// </summary>
	public static bool VerbIsPositive(this Verb verb) { return !Commandment.VerbIsNegative(verb); }
}
