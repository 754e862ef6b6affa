/*
 * Closes out a finished trade deal. It raises the static OnTradeCompleted event, marks the deal as
 * having no active trader and removes it from both cities' trade lists. It also fires a trade city
 * event for city A, plus a sea-trade event when the trade went by sea.
 */
using System;

namespace Sylatro.Actions
{
    [ProtoBuf.ProtoContract]
    public class TradeRouteCompleted : SimpleFollowerAction
    {
        /// <summary>
        /// Static, so subscribers hear about completed trades from every instance of this action.
        /// </summary>
        public static event Action<TradeDeal> OnTradeCompleted;

        [ProtoBuf.ProtoMember(1)]
        private TradeDeal tradeDealToAffect;
        [ProtoBuf.ProtoMember(2)]
        private bool bySea;

        public TradeRouteCompleted() { }

        public override SimpleFollowerActionType Type => SimpleFollowerActionType.TradeRouteCompleted;

        public TradeRouteCompleted Set(TradeDeal tradeDeal = null, bool bySea = false)
        {
            tradeDealToAffect = tradeDeal;
            this.bySea = bySea;
            return this;
        }

        public override void OnClear() { tradeDealToAffect = null; }

        protected override Status Begin()
        {
            // Raised before the deal is removed from the cities, so handlers still see it
            // registered with both.
            OnTradeCompleted(tradeDealToAffect);
            tradeDealToAffect.traderCurrentlyActive = false;
            tradeDealToAffect.tradeCityA.cProps.trade.RemoveTradeDeal(tradeDealToAffect);
            tradeDealToAffect.tradeCityB.cProps.trade.RemoveTradeDeal(tradeDealToAffect);
            EventManager.Invoke(GameEvents.CityEvent.MakeTrade(tradeDealToAffect.tradeCityA));
            if (bySea) EventManager.Invoke(GameEvents.CityEvent.MakeSeaTrade(tradeDealToAffect.tradeCityA));
            return Status.Running;
        }

        public override ITarget GetTarget() => null;
    }
}
