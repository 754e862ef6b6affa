/*
 * Maps Reason.Tired to EsteemFrustrated and returns every other reason unchanged.
 */
using static Sylatro.FollowerOrder;

public static class ReasonExtension
{
    public static Reason GetFrustratedReason(this Reason reason)
    {
        if (reason == Reason.Tired)
            return Reason.EsteemFrustrated;

        return reason;
    }
}
