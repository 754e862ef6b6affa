/*
 * Holds tunable calendar timing as an editor asset: ages per period, the span over which recent
 * animal births and deaths are recorded, and how often predictions run.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "CalendarValues", menuName = "Values/Calendar Values", order = 10 )]
public class CalendarValues: ScriptableObject
{
	[Header( "Time" )]
	[Tooltip( "Amount of age updates for each period" )]
	public int agesPerPeriod = 50;
	[Tooltip( "How many ages are recent animal births and deaths recorded?" )]
	public int animalsRecentAgeSpan = 80;
	[Tooltip( "How often, in ages, are animal predictions performed?" )]
	public int animalsPredictAgeInterval = 9;
}
