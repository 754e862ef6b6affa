/*
 * Numbers fortune events; the negative ones carry bit 28, MisfortuneFlag, which a bitwise test
 * against that flag detects.
 */
using UnityEngine;

[System.Flags]
public enum FortuneType {
    //POSITIVE
    WindsOfCultivation  = 1,
    FriendlyNeighbours  = 2,
    BreathOfLife        = 3,
    HiddenDeposits      = 4,
	BlessedRainFall     = 5,

	//NEGATIVE
	MisfortuneFlag		= 1 << 28,

	/// <summary>
	/// The low parts run from 1 to 20 with no repeats, so masking off MisfortuneFlag still
	/// identifies each event; WitheringBerries is 268435456 + 6 = 268435462.
	/// </summary>
	WitheringBerries    = MisfortuneFlag + 6,
	RavenousAnimals     = MisfortuneFlag + 7,
	DesperateTimes 		= MisfortuneFlag + 8,
	RabidAnimals        = MisfortuneFlag + 9,
	WorkStrike          = MisfortuneFlag + 10,
    AlgalBloom          = MisfortuneFlag + 11,
    DryRivers           = MisfortuneFlag + 12,
	InsatiableHunger	= MisfortuneFlag + 13,
	PoorHarvest			= MisfortuneFlag + 14,
	WarStarted			= MisfortuneFlag + 15,

	//POSITIVE
	AllianceCreated		= 16,
	CityBuiltOnNewIsland= 17,
	CityBuilt			= 18,
	CityRazed			= MisfortuneFlag + 19,
	TerraformCompleted	= 20,
}
