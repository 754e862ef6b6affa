/*
 * Ore kinds, with NoOre as zero followed by four ore types.
 */
using UnityEngine;

public enum OreType : int {
	NoOre,
    Metal,
    Gem,
    Obsidian,
    Gold
}
