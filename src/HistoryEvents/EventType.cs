/*
 * Enumerates the kinds of history entries, ending in Count, and a separate list of follower
 * actions.
 */
using UnityEngine;

namespace HistoryEvents {
	public enum EventType {
		NoType,
		GameStart,
		NewCycleFaith,
		CommandmentProclaimed,
		CommandmentForgotten,
		AssociationManifested,
		CityBuilt,
		CityRebuilt,
		CityRazed,
		FollowerActivity,
		FollowerDeath,
		DoctrineDominance,
		War,
		AllianceFormed,
		TradeEstablished,
		TradeEnded,
		CommandmentConverted,
		WordDiscovered,
		NewIsland,
		RainSeasonStarted,
		RainSeasonEnded,
		DrySeasonStarted,
		DrySeasonEnded,
		CityRenamed,

		/// <summary>
		/// Count equals the number of event kinds, 24 including NoType.
		/// </summary>
		Count,
	}

	public enum HistoryFollowerAction {
		NoAction,
		Farming,
		Mining,
		Reproducing,
		Hunting,
		Distributing
	}
}
