namespace Sylatro {
	public enum FollowerActionType {
		BuildCity,
		BuildFarm,
		BuildMine,
		DestroyFish,
		DestroyFishInSchool,
		EatFollower,
		Farm,
		FeedAnimal,
		FeedFish,
		FishAtSea,
		FollowerDecide,
		FollowerHunt,
		FollowerKillAnimal,
		GatherWater,
		KillFollower,
		Mine,
		Move,
		MoveChildren,
		/// <summary>
		/// Resting lowers stamina cost instead of producing anything.
		/// </summary>
		Rest,                  // reduces stamina cost
		Rite,
		SocialiseRite,
		SpawnSocialisePartner,
		SwitchHut,
		ScareAnimal,
		Terraform,
		ProgressBuildProject,
        ErectMonument,
		PickBerries,
		PlantBerries,
		DestroyBerries,
		Praise,                 // To praise god
		ScareHarmlessAnimal,    // Antelope
		ScareHarmfulAnimal,		// Lion/Ostrich.Hyena
		FeedHarmlessAnimal,     // Antelope
		FeedHarmfulAnimal,      // Lion/Ostrich.Hyena
		/// <summary>
		/// Kept apart from MineOther because the activity trait applies a smaller penalty to metal.
		/// </summary>
		MineMetal,              // Used to show it is a metal that is being mined since it has less penalty with activity trait 
		MineOther,
		BuildHut,
		QuickConstruct,
	}
}
