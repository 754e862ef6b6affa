/*
 * Sends game events to Unity Analytics as named custom events. Methods that send data first check
 * Analytics.enabled, then borrow a pooled dictionary in a using block, fill it and send it. The
 * methods without data call SendEvent directly. Every send goes through HandleResult, which logs a
 * warning on failure instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Smooth.Pools;
using Smooth.Dispose;

public static class AnalyticHelper
{
	/// <summary>
	/// Sends an event with a name only; the methods below that have no data use it.
	/// </summary>
	private static void SendEvent(string customEventName)
	{
		HandleResult(Analytics.CustomEvent(customEventName));
	}

	private static void SendEvent(string customEventName, IDictionary<string, object> eventData)
	{
		HandleResult(Analytics.CustomEvent(customEventName, eventData));
	}

	/// <summary>
	/// AnalyticsDisabled counts as success, so switched-off analytics stays silent. Any other
	/// result that is not Ok only logs a warning, and the caller carries on.
	/// </summary>
	private static void HandleResult(AnalyticsResult result)
	{
		switch (result)
		{
			case AnalyticsResult.AnalyticsDisabled:
			case AnalyticsResult.Ok:
				break;
			default:
				Debug.LogWarningFormat("Analytics event failed: {0}", result.ToString());
				break;
		}
	}

	/// <summary>Send the influence values of one game you've ended.</summary>
	/// <param name="used">Which amount of influence did you use total. Does not have to be capped at max amount of influence.</param>
	/// <param name="received">Which amount of influence did you receive total. Does not have to be capped at max amount of influence.</param>
	/// <param name="highest">Which were the highest amount of influence you had in your game.</param>
	public static void Influence(int used, int received, int highest)
	{
		// Checking first means that when analytics is off, no dictionary is borrowed from the pool
		// and GameTime is never read.
		if (Analytics.enabled)
		{
			// The using block returns the dictionary to the pool when it ends, even if SendEvent
			// throws, so nothing may hold on to it afterwards.
			using (Disposable<Dictionary<string, object>> disposable = DictionaryPool<string, object>.Instance.BorrowDisposable())
			{
				var dictionary = disposable.value;
				dictionary.Add("start", Values.influenceValues.startAmount);
				dictionary.Add("limit", Values.influenceValues.maxAmount);
				dictionary.Add("highest", highest);
				dictionary.Add("used", used);
                // The zero checks stop a division by zero. With a zero total, the used rate falls
                // back to the full used amount, while the received rates below fall back to 0. For
                // integer totals, used 10 over 3 ages gives 3.
                dictionary.Add("used/age", GameTime.GetInstance().totalAges == 0 ? used : used / GameTime.GetInstance().totalAges);
                dictionary.Add("used/cycle", GameTime.GetInstance().totalCycles == 0 ? used : used / GameTime.GetInstance().totalCycles);
                dictionary.Add("received", received);
                dictionary.Add("received/age", GameTime.GetInstance().totalAges == 0 ? 0 : received / GameTime.GetInstance().totalAges);
                dictionary.Add("received/cycle", GameTime.GetInstance().totalCycles == 0 ? 0 : received / GameTime.GetInstance().totalCycles);
				SendEvent("influence", dictionary);
			}
		}
	}

	/// <summary>Send the cause of death and age of a dead follower.</summary>
	/// <param name="follower">Dead follower.</param>
	public static void FollowerDeath(Follower follower)
	{
		if (Analytics.enabled)
		{
			using (Disposable<Dictionary<string, object>> disposable = DictionaryPool<string, object>.Instance.BorrowDisposable())
			{
				var dictionary = disposable.value;
				// Cause of death is sent as ToString text and age as its own value, whereas
				// AnimalDeath sends age as a string.
				dictionary.Add("cause_of_death", follower.causeOfDeath.ToString());
				dictionary.Add("age", follower.age);
				SendEvent("follower_death", dictionary);
			}
		}
	}

    public static void AnimalDeath(Animal animal, string deathID)
    {
        if (Analytics.enabled)
        {
            using (Disposable<Dictionary<string, object>> disposable = DictionaryPool<string, object>.Instance.BorrowDisposable())
            {
                var dictionary = disposable.value;
                // deathID goes into the event unchanged as the death value.
                dictionary.Add("age", animal.age.ToString());
                dictionary.Add("death", deathID);
                SendEvent("animal_death", dictionary);
            }
        }
    }

    public static void Proclaim(Commandment commandment)
    {
        if (Analytics.enabled)
        {
            // Only the current foundation is reported, as strings for condition, action and
            // target.
            CommandmentFoundation foundation = commandment.CurrentFoundation;

            using (Disposable<Dictionary<string, object>> disposable = DictionaryPool<string, object>.Instance.BorrowDisposable())
            {
                var dictionary = disposable.value;
                dictionary.Add("condition", foundation.condition.ToString());
                dictionary.Add("action", foundation.action.ToString());
                dictionary.Add("target", foundation.target.ToString());
                SendEvent("commandment_proclaim", dictionary);
            }
        }
    }

    public static void Condemn(Commandment commandment)
    {
        if (Analytics.enabled)
        {
            // Reports both foundations: original values under original_ keys and current values
            // under association_ keys.
            CommandmentFoundation originalFoundation = commandment.OriginalFoundation;
            CommandmentFoundation currentFoundation = commandment.CurrentFoundation;

            using (Disposable<Dictionary<string, object>> disposable = DictionaryPool<string, object>.Instance.BorrowDisposable())
            {
                var dictionary = disposable.value;
                dictionary.Add("original_condition", originalFoundation.condition.ToString());
                dictionary.Add("original_action", originalFoundation.action.ToString());
                dictionary.Add("original_target", originalFoundation.target.ToString());
                dictionary.Add("association_condition", currentFoundation.condition.ToString());
                dictionary.Add("association_action", currentFoundation.action.ToString());
                dictionary.Add("association_target", currentFoundation.target.ToString());
                SendEvent("commandment_condemn", dictionary);
            }
        }
    }

    public static void GotoAdvisors()
    {
        // These events skip the Analytics.enabled check; when analytics is off, HandleResult
        // ignores the AnalyticsDisabled result.
        SendEvent("goto_advisors");
    }

    public static void GotoChronicler()
    {
        SendEvent("goto_chronicler");
    }

    public static void RenameCity()
    {
        SendEvent("city_rename");
    }

    public static void RenameFollower()
    {
        SendEvent("follower_rename");
    }

    public static void WarCreated()
    {
        SendEvent("war_created");
    }

    public static void AllianceCreated()
    {
        SendEvent("alliance_created");
    }

    public static void MonumentCreated()
    {
        SendEvent("monument_created");
    }

    public static void ReviewPopupShown()
    {
        SendEvent("review_popup_shown");
    }

    public static void ReviewPopupClosed()
    {
        SendEvent("review_popup_closed");
    }

    public static void ReviewPopupClicked()
    {
        SendEvent("review_popup_clicked");
    }

    public static void GameOver(SaveDataContext context)
    {
        // Totals come from the given save context rather than from the GameTime instance that
        // Influence reads.
        if (Analytics.enabled)
        {
            using (Disposable<Dictionary<string, object>> disposable = DictionaryPool<string, object>.Instance.BorrowDisposable())
            {
                var dictionary = disposable.value;
                dictionary.Add("total_cycles", context.gameTime.totalCycles);
                dictionary.Add("total_seconds", context.gameTime.unscaledTotalTime);
                dictionary.Add("total_cities", context.statistics.Data.totalCityCount);
                SendEvent("game_over", dictionary);
            }
        }
    }
}
