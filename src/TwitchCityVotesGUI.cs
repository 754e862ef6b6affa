/*
 * Draws one city's vote panel and changes its behaviour by reassigning delegates. ShowVoting
 * installs a dataChanged that retargets the animated bar, alpha and participation closures, plus
 * an update that applies them each frame. ShowResult turns off data updates and fills the faith
 * meters once. Each animated value is a Func that the next data change replaces with a lerp
 * starting from its current output, so bars keep moving smoothly when votes arrive mid-animation.
 * SetHasViewers swaps child image materials when the joined count crosses zero.
 */
using System;
using Smooth.Algebraics;
using TwitchUnity;
using UnityEngine;
using UnityEngine.UI;

public class TwitchCityVotesGUI : MonoBehaviour
{
    public City city;

    [Space]
    public Image backgroundImage;
    public Image cityImage;
    public Text cityNameText;
    public Text viewerCountText;

    [Space]
    public GameObject votingParent;
    public Image yesBarImage;
    public Image noBarImage;
    public Text yesCountText;
    public Text noCountText;
    public Text participationText;

    [Space]
    public GameObject resultParent;
    public Image previousFaithIcon;
    public Image previousFaithMeter;
    public Image currentFaithIcon;
    public Image currentFaithMeter;

    [Space]
    [SerializeField]
    private Material activeCityUIMaterial;
    [SerializeField]
    private Material inactiveCityUIMaterial;

    public float voteBarAnimationTime = 0.5f;

    /// <summary>
    /// Neither delegate starts with a value, so ShowVoting or ShowResult must run before the first
    /// Update or DataChanged call.
    /// </summary>
    private Action update;
    private Action<VoteData> dataChanged;

    public Func<float> YesVotesAnimation { get; private set; }
    public Func<float> YesCountColorAlpha { get; private set; }
    public Func<float> NoVotesAnimation { get; private set; }
    public Func<float> NoCountColorAlpha { get; private set; }
    public Func<int> ParticipationPercent { get; private set; }
    public Func<Maybe<Smooth.Algebraics.Tuple<float, float>>> FaithChange { get; private set; }
    private bool hasViewers = true;
    public bool HasViewers { get { return hasViewers; } private set { hasViewers = value; } }

    private void Start()
    {
        var initialFaith = city.CurrentFaith;
        // initialFaith is captured once, so FaithChange returns Just(start, now) after the faith
        // has moved since Start and Nothing while it is unchanged.
        FaithChange = () => initialFaith != city.CurrentFaith 
            ? Maybe.Just(Smooth.Algebraics.Tuple.Create(initialFaith, city.CurrentFaith)) 
            : Maybe.Nothing;
    }

    private void Update()
    {
        update();
    }

    /// <summary>
    /// Runs every frame during voting and evaluates whatever animation closures are current.
    /// </summary>
    private void UpdateShowResult()
    {
        yesBarImage.transform.localScale = new Vector3(YesVotesAnimation(), 1, 1);
        noBarImage.transform.localScale = new Vector3(NoVotesAnimation(), 1, 1);
        var barWidthHalf = yesBarImage.rectTransform.sizeDelta.x / 2;
        // Sets the text x to anchoredPosition.x minus half the width plus half the width times the
        // scale; with width 200, anchored x 0 and scale 0.5 this gives -100 + 50 = -50.
        var xPos = yesBarImage.rectTransform.anchoredPosition.x - barWidthHalf + (barWidthHalf * yesBarImage.transform.localScale.x);
        yesCountText.rectTransform.localPosition = new Vector3(xPos, yesCountText.rectTransform.localPosition.y, yesCountText.rectTransform.localPosition.z);

        barWidthHalf = noBarImage.rectTransform.sizeDelta.x / 2;
        xPos = noBarImage.rectTransform.anchoredPosition.x - barWidthHalf + (barWidthHalf * noBarImage.transform.localScale.x);
        noCountText.rectTransform.localPosition = new Vector3(xPos, noCountText.rectTransform.localPosition.y, noCountText.rectTransform.localPosition.z);

        yesCountText.canvasRenderer.SetAlpha(YesCountColorAlpha());
        noCountText.canvasRenderer.SetAlpha(NoCountColorAlpha());

        participationText.text = ParticipationPercent().ToString() + "%";
    }

    public void DataChanged(VoteData data)
    {
        dataChanged(data);
    }

    public void ShowVoting()
    {
        votingParent.SetActive(true);
        resultParent.SetActive(false);

        YesVotesAnimation = () => 0f;
        NoVotesAnimation = () => 0f;
        ParticipationPercent = () => 0;

        // Alpha is four times the bar scale, clamped, so a bar at 0.1 gives 0.4 and any bar at
        // 0.25 or more is fully opaque.
        YesCountColorAlpha = () => Mathf.Clamp01(YesVotesAnimation() * 4);
        NoCountColorAlpha = () => Mathf.Clamp01(NoVotesAnimation() * 4);

        yesCountText.text = "0";
        noCountText.text = "0";
        yesCountText.canvasRenderer.SetAlpha(YesCountColorAlpha());
        noCountText.canvasRenderer.SetAlpha(NoCountColorAlpha());

        participationText.text = "0%";

        yesBarImage.transform.localScale = new Vector3(0, 1, 1);
        noBarImage.transform.localScale = new Vector3(0, 1, 1);

        dataChanged = (data) => 
        {
            yesCountText.text = data.yesScore.ToString();
            noCountText.text = data.noScore.ToString();

            // With no score the bars keep their current animations. Otherwise each bar lerps from
            // its current animated value to the new ratio, yes on a sine curve and no linearly,
            // with no set to 1 minus the clamped yes ratio.
            if (data.GetTotalScore > 0)
            {
                var currentYesRatio = data.GetCurrentYesRatio.Clamp01();
                var yes = YesVotesAnimation();
                YesVotesAnimation = Closures.TimedSineLerp(yes, currentYesRatio, voteBarAnimationTime);
                var no = NoVotesAnimation();
                float currentNoRatio = 1f - currentYesRatio;
                NoVotesAnimation = Closures.TimedLerp(no, currentNoRatio, voteBarAnimationTime);
            }

            // For example, 3 votes among 12 joined gives 0.25, and ParticipationPercent then
            // animates from its current value to 25 over 0.5 seconds.
            var participationRatio = ((float)data.GetTotalVotes / (float)data.totalJoined).Clamp01(); 

            viewerCountText.text = data.totalJoined.ToString();

            if (data.totalJoined > 0)
            {
                SetHasViewers(true);
            }
            else
            {
                SetHasViewers(false);
            }

            ParticipationPercent = Closures.TimeLerpInt(ParticipationPercent(), Mathf.RoundToInt(participationRatio * 100), 0.5f);
        };
        update = UpdateShowResult;
    }

    public void ShowResult()
    {
        // Later vote data is ignored once results are shown.
        dataChanged = (_) => { };

        update = () =>
        {
            // With a change, the previous and current meters show start and end faith; with none,
            // both show the city's current faith.
            var maybeFaithChange = FaithChange();
            if(maybeFaithChange.HasValue)
            {
                float initialFaith = maybeFaithChange.Value._1;
                float resultFaith = maybeFaithChange.Value._2;

                var iconSpriteInitialFaith = previousFaithIcon.sprite = Values.globalFaith.FaithSprite(initialFaith);
                var iconSpriteResultFaith = currentFaithIcon.sprite = Values.globalFaith.FaithSprite(resultFaith);

                previousFaithMeter.fillAmount = initialFaith / Values.globalFaith.maximumFaithUnits;
                currentFaithMeter.fillAmount = resultFaith / Values.globalFaith.maximumFaithUnits;

                votingParent.SetActive(false);
                resultParent.SetActive(true);
            }
            else
            {
                var currentFaith = city.CurrentFaith;
                var iconSprite = previousFaithIcon.sprite = currentFaithIcon.sprite = Values.globalFaith.FaithSprite(currentFaith);

                var fill = currentFaith / Values.globalFaith.maximumFaithUnits;
                previousFaithMeter.fillAmount = currentFaithMeter.fillAmount = fill;

                votingParent.SetActive(false);
                resultParent.SetActive(true);
            }
            // The update replaces itself with a no-op, so the result panel is set up only on the
            // first frame after ShowResult.
            update = () => { };
        };
    }

    public void SetHasViewers(bool hasViewers)
    {
        // Returns early when nothing changes, so child images are walked only when the state
        // flips; because hasViewers starts true, a first call with true does nothing.
        if(HasViewers == hasViewers)
        {
            return;
        }

        HasViewers = hasViewers;
        viewerCountText.enabled = hasViewers;
        participationText.enabled = hasViewers;

        var mat = hasViewers ? activeCityUIMaterial : inactiveCityUIMaterial;

        foreach(var image in GetComponentsInChildren<Image>())
        {
            image.material = mat;
        }
    }
}
