/*
 * Fills and controls a side popup for one selected simple follower: its name, home city and icon,
 * and a localized sentence about what it is doing. OpenPopup chooses that sentence from war-leader
 * status first and from the follower model next, records the model for the info button and sound,
 * and plays a selection clip. ClosePopup clears the follower's highlights and active flag, hides
 * the panel and removes the info button listener that OpenPopup added. OnInfoButtonClicked maps
 * the model to an information page key.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleFollowerPopup : MonoBehaviour
{
    [Header("Identity")]
    [SerializeField]
    private Text NameText;

    [SerializeField]
    private Text CityNameText;

    [SerializeField]
    private CityIcon CityIcon;

    [Header("Doing")]
    [SerializeField]
    private Text ActionText;

    [System.NonSerialized]
    public SimpleFollower selectedSimpleFollower;

    /// <summary>
    /// Declared but never assigned or read.
    /// </summary>
    private FollowerFeedback SimpleFollowerFeedback;

    [Header("Snap Button")]
    [SerializeField]
    private CameraTransform cameraRig;
  
    [SerializeField]
    private float distanceFromSnapTarget;

    [SerializeField]
    private float angleUpwardFromSnapTarget;

    [Header("Info page")]
    [SerializeField]
    private Button _infoButton;

    [Header("References")]
    [SerializeField]
    private RightWindows rightWindows;

    /// <summary>
    /// Recorded in OpenPopup; OnInfoButtonClicked and PlayAudio read it, so they rely on OpenPopup
    /// having run first.
    /// </summary>
    private SimpleFollower.Model currentFollowerType;
    [SerializeField]
    private string cityNameOfKey = "FOLLOWERPOPUP_TEXT_NAME_OF";

    public void OpenPopup(SimpleFollower simpleFollower)
    {
        // Paired with the RemoveListener call in ClosePopup; each open adds one listener.
        _infoButton.onClick.AddListener(OnInfoButtonClicked);

        // The right-window notice is sent only when the panel turns on, so switching to another
        // follower while it is open skips it.
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
            rightWindows.OnRightWindowOpened();
        }

        selectedSimpleFollower = simpleFollower;
        currentFollowerType = selectedSimpleFollower.followerType;

        NameText.text = LocalizationUtility.GetTextValue(selectedSimpleFollower.GetNameKey);
        // The localized prefix is joined straight to the city name with no space added.
        CityNameText.text = LocalizationUtility.GetTextValue(cityNameOfKey) + selectedSimpleFollower.GetCity().CityName;

        // Default action text; it stays for models the switch does not cover and for the priest
        // case, which only logs an error.
        ActionText.text = LocalizationUtility.GetTextValue(selectedSimpleFollower.GetActionKey);

        // War-leader status wins over the model: such a follower always gets the war sentence with
        // the Warrior action key.
        if (selectedSimpleFollower.IsWarLeader)
        {
            ActionText.text = $"{LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_WARLEADER")} " +
            					$"{selectedSimpleFollower.OtherCity.CityName} " +
            				  	$"{LocalizationUtility.GetTextValue(selectedSimpleFollower.GetActionKeyByModel(SimpleFollower.Model.Warrior))}.";
        }
        else
        {
            switch (currentFollowerType)
            {
                case SimpleFollower.Model.Trader:
                case SimpleFollower.Model.TradeBoat:
                    TradeDeal simpleFollowerTradeDeal = selectedSimpleFollower.TradeDeal;

                    Resource tradedResource;
                    string tradePartner;

                    // A buyer names the resource bought and city B; a seller shows Wealth and city
                    // A. The resource shows as its lowercase enum name, not a localized one.
                    if (selectedSimpleFollower.IsBuying)
                    {
                        tradedResource = simpleFollowerTradeDeal.resourceBought;
                        tradePartner = simpleFollowerTradeDeal.tradeCityB.CityName;
                    }
                    else
                    {
                        tradedResource = Resource.Wealth;
                        tradePartner = simpleFollowerTradeDeal.tradeCityA.CityName;
                    }

                    ActionText.text = LocalizationUtility.GetTextValue(selectedSimpleFollower.GetActionKey)   //Trading
                                        + ' ' + tradedResource.ToString().ToLower()
                                        + ' ' + LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_TRADER_WITH")      //with
                                        + ' ' + tradePartner + '.';                                             //city
                    break;
                case SimpleFollower.Model.Warrior:
                    ActionText.text = LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_WAR") + ' '      //At war with
                                        + selectedSimpleFollower.OtherCity.CityName + ' '                       //city
                                        + LocalizationUtility.GetTextValue(selectedSimpleFollower.GetActionKey) + '.';
                    break;
                case SimpleFollower.Model.Priest:
                    Debug.LogError("SimpleFollowerPopup for Priest not implemented!");
                    break;
                case SimpleFollower.Model.Diplomat:
                    // Diplomats get one of four sentences: alliance or relations, and starter or
                    // listener.
                    if (selectedSimpleFollower.WantAlliance)
                    {
                        ActionText.text = selectedSimpleFollower.IsDiplomatStarter ?
                                LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_DIPLOMAT_STARTER") + ' ' + selectedSimpleFollower.OtherCity.CityName + '.' :
                                LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_DIPLOMAT_LISTENER") + ' ' + selectedSimpleFollower.OtherCity.CityName + '.';
                    }
                    else
                    {
                        if (selectedSimpleFollower.IsDiplomatStarter)
                        {
                            // This string is joined to the city name with no separator, while the
                            // next one places the name through a format placeholder.
                            ActionText.text = LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_DIPLOMAT_INCREASE_RELATIONS") + selectedSimpleFollower.OtherCity.CityName;
                        }
                        else
                        {
                            ActionText.text = string.Format(LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_DIPLOMAT_DISCUSSING_RELATIONS"), selectedSimpleFollower.OtherCity.CityName);
                        }

                    }
                    break;
                case SimpleFollower.Model.Heckler:
                    ActionText.text = $"{LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_HECKLER_1")} " +
                                      $"{selectedSimpleFollower.OtherCity.CityName} " +
                                      $"{LocalizationUtility.GetTextValue("SIMPLEFOLLOWER_ACTION_HECKLER_2")}.";
                    break;
            }
        }

        CityIcon.Initialize(selectedSimpleFollower.GetCity());

        PlayAudio();
    }

    public void ClosePopup()
    {
        // Guards the case where no follower has been opened yet; otherwise the highlights set for
        // the selection are switched off.
        if (selectedSimpleFollower)
        {
            selectedSimpleFollower.HighlightFollower(Follower.HighlightedBy.FollowerSelection, false);
            selectedSimpleFollower.GetCity().HighlightCity(City.HighlightedBy.OneShotPopup, false);
            selectedSimpleFollower.isActiveSimpleFollower = false;
        }

        // Unity's object check fails once the GameObject is destroyed, so the call to SetActive is
        // skipped then.
        if (gameObject)
        {
            gameObject.SetActive(false);
        }

        _infoButton.onClick.RemoveListener(OnInfoButtonClicked);
    }

    public void SnapTo()
    {
        if (selectedSimpleFollower != null)
        {
            selectedSimpleFollower.SnapTo();
        }
    }

    public void OnInfoButtonClicked()
    {
        string deploymentKey = string.Empty;

        // Each model maps to an information page key; models with no case, such as Child, keep the
        // empty key.
        switch (currentFollowerType)
        {
            case SimpleFollower.Model.Trader:
            case SimpleFollower.Model.Cow:
            case SimpleFollower.Model.TradeBoat:
                deploymentKey = "Trade";
                break;
            case SimpleFollower.Model.Warrior:
            case SimpleFollower.Model.General:
            
                deploymentKey = "ParticipantsInWar";
                break;
            case SimpleFollower.Model.Heckler:
                deploymentKey = "HecklerDiplomat";
                break;
            case SimpleFollower.Model.Socialiser:
                deploymentKey = "Socialiser";
                break;
            case SimpleFollower.Model.Midwife:
                deploymentKey = "Midwife";
                break;
            case SimpleFollower.Model.Diplomat:

                // Diplomats and priests leading a war open the war page instead of their own.
                if (selectedSimpleFollower.IsWarLeader)
                {
                    deploymentKey = "ParticipantsInWar";
                } else
                {
                    deploymentKey = "HecklerDiplomat";
                }

                break;
            
            case SimpleFollower.Model.Priest:

                // A priest that is neither a war leader nor a festival priest gets no key and ends
                // at the warning below.
                if (selectedSimpleFollower.IsWarLeader)
                {
                    deploymentKey = "ParticipantsInWar";
                } else if (selectedSimpleFollower.IsFestivalPriest)
                {
                    deploymentKey = "FestivalAndPriest";
                }

                break;
        }

        if (string.IsNullOrEmpty(deploymentKey))
        {
            Debug.LogWarningFormat("No information page defined for {0}.", currentFollowerType);
            return;
        }

        InformationPanel.instance.OpenPage(deploymentKey);


    }

    private void PlayAudio()
    {
        AudioClip clip = null;
        SFXStoreUI storeUI = GlobalSFXStore.StoreUI;
        switch (currentFollowerType)
        {
            case SimpleFollower.Model.Warrior:
            case SimpleFollower.Model.Trader:
            case SimpleFollower.Model.Priest:
            case SimpleFollower.Model.Diplomat:
            case SimpleFollower.Model.Socialiser:
            case SimpleFollower.Model.Distributor:
            case SimpleFollower.Model.General:
            case SimpleFollower.Model.Heckler:
                // The integer Range excludes its upper bound, so any clip in selectFollower can be
                // chosen.
                clip = storeUI.selectFollower[UnityEngine.Random.Range(0, storeUI.selectFollower.Length)];
                break;
            case SimpleFollower.Model.Midwife:
                // Midwives choose only between the first two clips, indices 0 and 1.
                clip = storeUI.selectFollower[UnityEngine.Random.Range(0, 2)];
                break;
            case SimpleFollower.Model.TradeBoat:
            case SimpleFollower.Model.FishBoat:
                clip = GlobalSFXStore.Store.boatBreaking;
                break;            
            case SimpleFollower.Model.Child:
                clip = GlobalSFXStore.StoreUI.tutorialPageTurn;
                break;
        }
        // Models not listed in the switch leave the clip null when it is passed on.
        SFXPlayer.Instance.PlaySelectObjectOneShot(clip);
    }
}
