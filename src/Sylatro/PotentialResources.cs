/*
 * Resource kinds with explicit values out of order; Prosperity through Faith continue from Wealth
 * as 5 to 8, below Gold at 9.
 */
using System;

namespace Sylatro {
	[Serializable]
	public enum PotentialResources {
		None = 0,
		Food = 1,
		Gems = 2,
		Gold = 9,
		Obsidian = 10,
		Metal = 3,
		Wealth = 4,
		Prosperity,
		Production,
		Expertise,
		Faith,
	}
}
