/// <summary>
/// Enumerates minor tech bonuses covering resource yields, action costs, fertility, faith and build
/// speed.
/// </summary>
public enum AllTechMinors {
	MetalYield,		   
	BerryYield,		  
	FoodCostFeedingAnimals,
	MetalCostHunting,      
	StaminaCostWalking,    
	FertilityIncrease,     
	FaithIncrease,         
	MetalCostFoundingCities,
	BuildSpeed,            
}
