using UnityEngine;

// A word is either an adjective or a verun
public enum Word : int {
	Unassigned = 0,
	/// <summary>
	/// Masks the 12-bit word number out of a combined value.
	/// </summary>
	WordMask = 0xFFF << 16,
	
	Food = 5 << 16,   // What is it a source of
	Metals = 6 << 16,
	Farm = 27 << 16,
	Fish = 30 << 16,
	Gems = 23 << 16,
	Gold = 32 << 16,
	Obsidian = 33 << 16,
	Birth = 13 << 16,
	Death = 14 << 16,
	Wealth = 26 << 16,
	Socialise = 29 << 16,

	Overfed = 7 << 16,  // The conditions concerning food
	Hungry = 8 << 16,

	Young =  11 << 16,    //Ages
	Old =    12 << 16,
	MiddleAged = 38 << 16,

	Desert = 2 << 16,   // All terrains
	Mountain = 3 << 16,
	Water = 4 << 16,
	Ocean = 31 << 16,
	Volcanic = 35 << 16,
	Coast = 34 << 16,
	/// <summary>
	/// All stands for every word and is not a word of its own.
	/// </summary>
	All = 36 << 16,  // Representative of all words

	Berries =  39 << 16,

	Lion = 18 << 16,              // All animals
	Ostrich = 20 << 16,
	Hyena = 22 << 16,
	Hippo = 37 << 16,
	Antelope = 17 << 16,
	Jungle = 21 << 16,
	Savannah = 19 << 16,
}
