using UnityEngine;
using ProtoBuf;

// A deal made in a monument to deliver the monument resource. Extra goods are then traded to whomever.
[ProtoContract]
public class TradeInProgress {
    [ProtoMember(1)]
    private CityTrade.TradeDealType deal;
    [ProtoMember(2)]
    private Resource resource;
    [ProtoMember(3)]
    private float progress;
    [ProtoMember(4)]
    private bool queued;

    /// <summary>
    /// protobuf-net builds the object through this parameterless constructor before filling saved
    /// fields, so deal and resource start Undefined.
    /// </summary>
    public TradeInProgress() : this(CityTrade.TradeDealType.Undefined, global::Resource.Undefined)
    {
    }

    public TradeInProgress(CityTrade.TradeDealType pDeal, Resource pRes) {
        this.deal = pDeal;
        this.resource = pRes;
        // queued is not set here and starts false.
        this.progress = 0f;
    }

    public CityTrade.TradeDealType Deal {
        get {
            return this.deal;
        }
    }

    public Resource Resource {
        get {
            return this.resource;
        }
    }

    /// <summary>
    /// Determines how many assets should be shown in trade relations lines. Gets incremented whenever NPC's pass.
    /// </summary>
    public float Progress {
        get {
            return this.progress;
        }

        // No limit is applied, so any value is stored.
        set {
            this.progress = value;
        }
    }

    /// <summary>
    /// For if the trader is currently walking.
    /// </summary>
    public bool Queued {
        get {
            return this.queued;
        }

        set {
            this.queued = value;
        }
    }
}
