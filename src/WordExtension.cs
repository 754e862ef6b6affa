/*
 * Classifies Word values and maps them to game data: animal groups, the map's ore lists, tile
 * types, animal types, resources and localized tooltip text. Words without a mapping get fallback
 * values: an empty ore sequence, Tile.Type.Regular, AnimalType.Count or Resource.Undefined.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WordExtension
{
	public const string LocalizationKeyPrefix = "WORDTABLET_WORD_TOOLTIP_";

	public static bool IsAnimal(this Word source) { return WordHelper.Animals.Contains(source); }
	public static bool IsDangerousAnimal(this Word source) { return WordHelper.DangerousAnimals.Contains(source); }
	public static bool IsFriendlyAnimal(this Word source) { return WordHelper.FriendlyAnimals.Contains(source); }
	public static bool IsUnassigned(this Word source) { return source == Word.Unassigned; }

	public static IEnumerable<Ore> Ores(this Word word)
	{
		// Reads the matching ore list from Map.current on each call.
		return word == Word.Metals ? Map.current.metalOres
			: word == Word.Gems ? Map.current.gemOres
				: word == Word.Obsidian ? Map.current.obsidianOres
					: word == Word.Gold ? Map.current.goldOres
						: Enumerable.Empty<Ore>();
	}

	public static Tile.Type TileType(this Word word)
	{
		// Only Desert, Jungle and Savannah map to their own type. Volcanic and every other word
		// give Regular.
		return word == Word.Desert ? Tile.Type.Desert
			: word == Word.Jungle ? Tile.Type.Jungle
				: word == Word.Savannah ? Tile.Type.Savannah
					: Tile.Type.Regular;
	}

	public static AnimalType ToAnimalType(this Word word)
	{
		return word == Word.Antelope ? AnimalType.Antelope
			: word == Word.Ostrich ? AnimalType.Ostrich
				: word == Word.Hyena ? AnimalType.Hyena
					: word == Word.Lion ? AnimalType.Lion
						: word == Word.Hippo ? AnimalType.Hippo
							: AnimalType.Count;
	}

	/// <summary>
	/// Animal words all yield Food; words not handled yield Undefined.
	/// </summary>
	public static Resource ToResource(this Word word)
	{
		return word == Word.Metals ? Resource.Metal
			: word == Word.Gems ? Resource.Gems
				: word == Word.Obsidian ? Resource.Obsidian
					: word == Word.Gold ? Resource.Gold
						: word.IsAnimal() ? Resource.Food
							: Resource.Undefined;
	}

	public static string LocalizationKey(this Word word)
	{
		// For Word.Desert the key is "WORDTABLET_WORD_TOOLTIP_DESERT", which ToLocalizedString
		// then looks up.
		return string.Format("{0}{1}", LocalizationKeyPrefix, word.ToString().ToUpper());
	}

	public static string ToLocalizedString(this Word word)
	{
		return LocalizationUtility.GetTextValue(LocalizationKey(word));
	}
}
