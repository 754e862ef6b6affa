// Part of the engine stand-in (replaces Unity): Analytics. The events are accepted while analytics is on; with no network here, none is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        AnalyticsDisabled = 4
    }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return enabled ? AnalyticsResult.Ok : AnalyticsResult.AnalyticsDisabled;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return enabled ? AnalyticsResult.Ok : AnalyticsResult.AnalyticsDisabled;
        }
    }
}
