/*
 * Runs a countdown once the map reports a single remaining follower. The icon tracks that follower
 * on screen and its fill drains over timeToDie seconds; when time runs out, the follower is killed
 * with loneliness as the cause. The countdown is cancelled by any follower birth, by a follower
 * death event, or when IsPossible returns false. The follower, the active flag and the timer are
 * protobuf members, so a countdown in progress is serialized with the object.
 */
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;

[ProtoContract]
public class LonelyIcon : MonoBehaviour {
	[SerializeField] private Vector3    iconOffset;
    [SerializeField] private float      timeToDie;
    [SerializeField] private Image      fill;
	[SerializeField] private GameObject	contents;
    [SerializeField] private Vector2    minMaxScale;
    
    [ProtoMember(1)] private Follower   lastFollower;
    [ProtoMember(2)] private bool       oneFollower;
    [ProtoMember(3)] private float      timer;

    Camera gameCamera;
    EventManager.Disposer onFollowerDieDisposer;
    [SerializeField] float minScaleAtDistance = 50f;

    void Start() {
        gameCamera = Camera.main;
        Map.current.OnLastFollower += OnLastFollower;
        Follower.OnAnyFollowerBorn += OnFollowerBorn;
        onFollowerDieDisposer = EventManager.Subscribe<GameEvents.DeathEvent>(OnFollowerDie);
    }

    void OnDestroy() {
        if(Map.current) {
            Map.current.OnLastFollower -= OnLastFollower;
        }
        Follower.OnAnyFollowerBorn -= OnFollowerBorn;
        // Calling the disposer returned by Subscribe in Start ends the death-event subscription,
        // so OnDestroy relies on Start having run.
        onFollowerDieDisposer();
    }

    void LateUpdate() {
        if (oneFollower) {
            timer += Time.deltaTime;
            // The icon is placed at the follower's position plus the offset, converted to screen
            // coordinates.
            transform.position = 
                gameCamera.WorldToScreenPoint(lastFollower.transform.position + iconOffset);
            // Fill runs from 1 down to 0 as the timer reaches timeToDie; for example, 3 of 10
            // seconds shows 0.7.
            fill.fillAmount = 1 - Mathf.InverseLerp(0, timeToDie, timer);

            //set scale to be smaller when zooomed out
            float distance = (lastFollower.transform.position - gameCamera.transform.position).magnitude;
            // At or beyond minScaleAtDistance, t is 1 and the scale is the smallest,
            // minMaxScale.x; nearer than that, it grows toward minMaxScale.y. For example, a
            // distance of 25 with the default of 50 gives the midpoint.
            float scaleT = Mathf.Clamp01(distance / minScaleAtDistance);
            float scale = Mathf.Lerp(minMaxScale.y, minMaxScale.x, scaleT);
            contents.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1) * scale;

            if (timer >= timeToDie && lastFollower) {
                lastFollower.Kill(CauseOfDeath.Loneliness);
            }

            // IsPossible also fails once the follower has any cause of death assigned, which ends
            // the countdown.
            if (lastFollower != null && !IsPossible(lastFollower)) {
                AbortCountdown();
            }
        }
    }

    public bool IsPossible(Follower follower) {
        // Returns false if any commandment's current foundation produces or distributes Birth or
        // Young, whatever the follower's state.
        foreach (var cmndmt in CommandmentManager.instance.commandments) {
            var found = cmndmt.CurrentFoundation;
            if (found.action == Verb.Produce || found.action == Verb.Distribute) {
                if (found.target == Word.Birth || found.target == Word.Young)
                    return false;
            }
        }
        return follower.causeOfDeath == CauseOfDeath.Unassigned;
    }

    void OnLastFollower(Follower follower) {
        lastFollower = follower;
		oneFollower = true;
        contents.SetActive(true);
        // Registers this icon as a dynamic target and sets the hopelessness tutorial flag;
        // AbortCountdown clears that flag.
        DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.HopelessIcon,  gameObject);
        TutorialFlags.Set(TutorialFlags.Flag.HopelessnessActive);
        // The same LonelyGivingUp trigger is sent, with true, to every city's followers when the
        // countdown is aborted.
        follower.thoughtCollection.TriggerThought(ThoughtTrigger.LonelyGivingUp);
    }

    void OnFollowerDie(GameEvents.DeathEvent e) {
        // Any follower death aborts the countdown while a last follower is held, including that
        // follower's own death.
        if (e.IsFollower && lastFollower) {
            AbortCountdown();
        }
    }

    void OnFollowerBorn(Follower follower) {
        if (oneFollower) {
            AbortCountdown();
        }
    }

    void AbortCountdown() {
        oneFollower = false;
        lastFollower = null;
        timer = 0;
        fill.fillAmount = 1;
        contents.SetActive(false);
        TutorialFlags.Clear(TutorialFlags.Flag.HopelessnessActive);

        foreach (var city in Map.current.cities) {
            city.cProps.cityThoughts.TriggerThoughtInAllFollowers(ThoughtTrigger.LonelyGivingUp, true);
        }
    }
}
