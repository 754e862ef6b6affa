namespace Sylatro {
	public enum SimpleFollowerActionType {
		// Internal
		Diplomat, Distribute, Priest, Trader, TradeRouteCompleted,
		// To enter foreign city
		Warrior, SimpleKillFollower, RaidCity, WarriorReturn,
		// external
		Heckle,
        /// <summary>
        /// Only Heckle and DeliverChild act outside the follower's own city.
        /// </summary>
        DeliverChild
    }
}
