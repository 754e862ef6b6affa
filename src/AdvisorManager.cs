/*
 * Connects the advisor UI to the game. Init on a fresh start and OnDeserialized after loading both
 * pass this manager to the ancestor screen. Each frame, Update advances the shared
 * random-animation timer while advice is showing on the active advisor screen.
 * AdvisorScreen.Initialize sets that timer's first delay.
 */
using Smooth.Collections;
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class AdvisorManager : MonoBehaviour
{
    public AdvisorValues advisorValues;
        [ProtoMember(1)] private ProtoWrap.Dictionary<DoctrineType, int> _NOT_USED_deadFollowersCollection;
    [NonSerialized] [ProtoMember(2)] private Advisor[] _NOT_USED_advisors;

    [ProtoContract(AsReferenceDefault = true)]
    public struct Advisor
    {
        [ProtoMember(4)] private string _NOT_USED_nextAdviceKey;
    }

    [SerializeField] private CalendarProgressionSystem calendar;
    public AncestorScreen ancestorScreen;
    public Map map;
    public UnityEngine.UI.Image advisorScreenButtonNoAdviceImage;
    public UnityEngine.UI.Image advisorScreenButtonAdviceImage;
        [NonSerialized] public AdvisorScreen advisorScreen;
    private MinMaxFloat minMaxNeeds;
        [NonSerialized] public Timer randomExtraAnimationTimer = new Timer();

    public bool HasAnyAdvisor
    {
        get
        {
            return false;
        }
    }

    public void Init()
    {
        ancestorScreen.Initialize(this);
    }

    public void OnDeserialized()
    {
        ancestorScreen.Initialize(this);
    }

    void Update()
    {
        if (HasAnyAdvisor && advisorScreen != null && advisorScreen.isAdvisorScreenActive && advisorScreen.showingAdvice)
        {
            // The timer uses unscaled time, so it keeps running when Time.timeScale is zero. When
            // AddTime returns true, a new random delay from extraAnimationTime is drawn before the
            // reset, so the waits between extra animations vary.
            if (randomExtraAnimationTimer.AddTime(Time.unscaledDeltaTime))
            {
                randomExtraAnimationTimer.delay = advisorScreen.extraAnimationTime.RandomValue();
                randomExtraAnimationTimer.Reset();
            }
        }
    }
}
