public enum Resource : int {

	//Tile Resources
	Undefined = 0,

	//PotentialResource
	Metal = 1,
	Food = 2,
	Gems = 3,
	Gold = 4,
	Obsidian = 5,
	Wealth = 6,

}
