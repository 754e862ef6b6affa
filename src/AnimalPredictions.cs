/*
 * Every few age updates, estimates for each animal type whether its numbers across its habitats on
 * the map are shrinking and how many calendar periods they would last, then logs the result.
 * Nothing is stored.
 */
using System.Collections.ObjectModel;
using UnityEngine;

public class AnimalPredictions: GameTimeSystem, IAgeUpdate
{
	[SerializeField]
	private Map map;

	private int ageCounter;

	public void AgeUpdate()
	{
		// The pre-increment makes the first run fall on the interval-th call: with an interval of
		// 9 it runs on calls 9, 18, 27. The interval must be nonzero.
		bool show = ++ageCounter % Values.calendar.animalsPredictAgeInterval == 0;
		if( show )
		{
			// Casts 0 through 4 to AnimalType, so only the first five values are checked.
			for( int i = 0 ; i < 5 ; ++i )
			{
				AnimalType type = (AnimalType)i;
				PredictExtinctionOfAnimalType( type );
			}
		}
	}

	private void PredictExtinctionOfAnimalType( AnimalType type )
	{
		ReadOnlyCollection<Habitat> habitats = map.GetHabitatsByAnimalType( type );
		
		float averageBirthDeathRatio = 0;
		// Holds the sum, not a mean, of each inhabited habitat's recent births minus deaths.
		int averageBirthDeathDifference = 0;

		int totalAnimalsInHabitats = 0;
		int habitatsWithInhabitants = 0;
		
		foreach( var habitat in habitats )
		{
			// Empty habitats add nothing and do not count toward the ratio's divisor.
			if( habitat.InhabitantCount > 0 )
			{
				habitatsWithInhabitants++;
				totalAnimalsInHabitats += habitat.InhabitantCount;

				float recentBirthDeathRatio;
				int recentBirthDeathDifference;
				habitat.CalculateAndGetRecentBirthDeathStats( out recentBirthDeathRatio, out recentBirthDeathDifference );

				averageBirthDeathRatio += recentBirthDeathRatio;
				averageBirthDeathDifference += recentBirthDeathDifference;
			}
		}

		if( habitatsWithInhabitants > 0 )
			averageBirthDeathRatio /= habitatsWithInhabitants;
		else
			averageBirthDeathRatio = 0;

		bool predictExtinction = averageBirthDeathDifference < 0;

		if( predictExtinction )
		{
			int averageKillsInRecentSpan = Mathf.Abs( averageBirthDeathDifference );
			// This is integer math, and the divisor is nonzero because the sum is negative. For
			// example, 30 animals, a sum of -4 and a span of 80 give 30/4 = 7, and 7 × 80 = 560
			// ages. At 50 ages per period that is 11 periods.
			int averageAgesLeftOfLife = ( totalAnimalsInHabitats / averageKillsInRecentSpan ) * Values.calendar.animalsRecentAgeSpan;

			int periodsLeft = averageAgesLeftOfLife / CalendarProgressionSystem.agesPerPeriod;

			Debug.LogFormat( "{0} extinction! birth-death raio {1}, killed per span {2}, ages left of life {3}, periods left {4}",
							 type,
							 averageBirthDeathRatio,
							 averageKillsInRecentSpan,
							 averageAgesLeftOfLife,
							 periodsLeft );
		}
		else
		{
			Debug.LogFormat( "{0} extinction! birth-death raio {1}, diff {2}. they are fine", 
			                 type,
			                 averageBirthDeathRatio,
			                 averageBirthDeathDifference );
		}

	}
}
