/*
 * Detail panel for one follower. OpenPopup checks the follower, builds the need keys on first use
 * and fills the name and city fields. While the object is active, Update redraws hunger,
 * fertility, stamina, age, current action and thoughts every frame from selectedFollower, so the
 * panel must only be active with a follower set. ClosePopup unhighlights the follower, clears its
 * active flag and deactivates the panel. Rename events from the name field are subscribed in Start
 * and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FollowerPopup : MonoBehaviour
{
    [Header("Identity")]
    [SerializeField] FilteredInputField nameField;
    [SerializeField] Text CityNameText;
    [SerializeField] CityIcon CityIcon;

    [Header("WorkTime")]
    [SerializeField] Image workTimeFill;
    [SerializeField] Image workTimeArrows;
    [SerializeField] Sprite workTimeRestingArrowSprite;
    [SerializeField] Sprite workTimeWorkingArrowSprite;
    [SerializeField] Color fullWorktimeColor;
    [SerializeField] Color noWorktimeColor;
    [SerializeField] float percentForNoWorkTimeColor;

    [Header("Hunger")]
    [SerializeField] Image[] FoodStorageSymbols;
    [SerializeField] Image[] FoodEatenSymbols;
    [SerializeField] Image HungerBar;
    [SerializeField] Image[] HungerSymbols;

    [Header("Fertility")]
    [SerializeField] Image[] FertilitySymbols;

    [Header("Thoughts")]
    [SerializeField] Text thoughtText;

    [Header("Doing")]
    [SerializeField] Text ActionText;
    [SerializeField] Text ActionReasonText;
    [SerializeField] GameObject commandmentParent;
    [SerializeField] Image conditionImage;
    [SerializeField] Image actionImage;
    [SerializeField] Image targetImage;
    [SerializeField]string doingFirsPartKey;
    [SerializeField]string actionStringStartKey;
    [SerializeField]string reasonStringStartKey;
    [SerializeField]Transform standardPos;
    [SerializeField]Transform commandmentPos;
    [SerializeField]GameObject textImageParent;

    [Header("Age")]
    [SerializeField] Image ageFill;

    [Header("Other")]
    [SerializeField] Color NormalColor;
    [SerializeField] Color GrayedColor;

    /// <summary>
    /// Set only by OpenPopup; every per-frame drawing method assumes it is set.
    /// </summary>
    [System.NonSerialized]
    public Follower selectedFollower = null;

    [Header("Snap Button")]
    [SerializeField] string cityNameOfKey = "FOLLOWERPOPUP_TEXT_NAME_OF";
    [SerializeField] CameraTransform cameraRig;
    [SerializeField] float distanceFromSnapTarget;
    [SerializeField] float angleUpwardFromSnapTarget;

    [Header("References")]
    [SerializeField] RightWindows rightWindows;
    [SerializeField] FeedbackControls feedbackControll;
    [SerializeField]GameObject nextArrow;
    [SerializeField]GameObject previousArrow;

    string[] needKeys;
    bool initialized;

    void Init()
    {
        initialized = true;
        InitNeedKeys();
    }

    void Start()
    {
        nameField.OnTextSubmitted += SetFollowerName;
        nameField.OnSubmittingError += OnSetFollowerNameError;
        nameField.OnTypingStarted += SetFollowerNameStarted;

        foreach (Image image in FoodEatenSymbols)
        {
            image.enabled = false;
        }
    }

	void OnDestroy ()
	{
        nameField.OnTextSubmitted -= SetFollowerName;
        nameField.OnSubmittingError -= OnSetFollowerNameError;
        nameField.OnTypingStarted -= SetFollowerNameStarted;
    }

	void Update ()
	{
		UpdateGraphics ();
        if (selectedFollower)
        {
            // The arrows are hidden when the home city has only this follower, since cycling would
            // land on it again.
            if (selectedFollower.homeCity.followers.Count == 1)
            {
                previousArrow.SetActive(false);
                nextArrow.SetActive(false);
            }
            else
            {
                previousArrow.SetActive(true);
                nextArrow.SetActive(true);
            }
        }
    }

	public void UpdateGraphics ()
	{
		SetHungerImages ();
		SetFertilityImages ();
        SetWorkTime ();
        SetAge();
		UpdateActionTextAndImage ();
		UpdateThoughts ();
    }

    /// <summary>
    /// Both texts come from localization keys built as a prefix plus the upper-cased order or
    /// reason string, e.g. actionStringStartKey followed by GATHER for an order reported as Gather.
    /// A commandment-driven order shows its condition, verb and target sprites and moves the text
    /// to commandmentPos. Any other order hides them and moves the text back to standardPos.
    /// </summary>
    void UpdateActionTextAndImage()
    {
        string actionString = LocalizationUtility.GetTextValue(GetCurrentActionKey());
        string reasonString = LocalizationUtility.GetTextValue(GetCurrentActionReasonKey());

        ActionText.text = actionString + reasonString;

        CommandmentFoundation commandment = selectedFollower.agent.DoingActionFromCommandment();
        if (commandment == null)
        {
            commandmentParent.SetActive(false);
            textImageParent.transform.localPosition = standardPos.localPosition;
            return;

        }
        CommandmentValues cVals = Values.commandment;
        commandmentParent.SetActive(true);
        conditionImage.sprite = cVals.WordSprite(commandment.condition);
        actionImage.sprite = cVals.VerbSprite(commandment.action);
        targetImage.sprite = cVals.WordSprite(commandment.target);
        textImageParent.transform.localPosition = commandmentPos.localPosition;

    }

    void UpdateThoughts ()
	{
		thoughtText.text = KeyString.ToString (selectedFollower.currentThoughtStrings);
	}

	/// <summary>
	/// Six keys, one for each Need value from 0 to 5, each made of the prefix plus the upper-cased
	/// enum name.
	/// </summary>
	void InitNeedKeys ()
	{		
		needKeys = Memory.NewArray<string> (6);
		for (int i = 0; i < needKeys.Length; i++) {
			needKeys [i] = "POPUP_CITYNEEDS_TEXT_" + ((Need)i).ToString ().ToUpper();
		}
	}

	string GetNeedKeyByNeed (Need need)
	{
		// A Need value beyond the six keys yields an empty string instead of indexing past the
		// array.
		if (needKeys.Length == 0 || (int)need >= needKeys.Length) {
			return string.Empty;
		}
		return needKeys [(int)need];
	}

    /// <summary>
    /// Cycles through the home city's followers with wrap-around: with three followers, next from
    /// index 2 goes to 0, and previous from 0 goes to 2. The new selection goes through
    /// FeedbackControls. If the selected follower is not in the list, nothing happens.
    /// </summary>
    public void SelectNextFollower(bool next)
    {
        List<Follower> allFollowers = selectedFollower.homeCity.followers;
        for (int i = 0; i < allFollowers.Count; i++)
        {
            if (allFollowers[i] == selectedFollower)
            {
                if (next && i < allFollowers.Count - 1)
                {
                    feedbackControll.SelectFollower(allFollowers[i + 1], true);
                    return;
                }
                else if (next)
                {
                    feedbackControll.SelectFollower(allFollowers[0], true);
                    return;
                }

                if (!next && i > 0)
                {
                    feedbackControll.SelectFollower(allFollowers[i - 1], true);
                    return;
                }
                else if(!next)
                {
                    feedbackControll.SelectFollower(allFollowers[allFollowers.Count - 1], true);
                    return;
                }
            }
        }
    }

	public void OpenPopup (Follower follower)
	{

		// A missing, dead or inactive follower closes the panel instead of opening it.
		if (follower == null || follower.CheckDeath() || !follower.isActiveFollower)
        {
			ClosePopup ();
			return;
		}
        if (!initialized)
            Init();

        gameObject.SetActive(true);
		// The city text changes only with the follower, while the name fields and city icon below
		// are refreshed on every call.
		if (follower != this.selectedFollower) {
			this.selectedFollower = follower;
            CityNameText.text = LocalizationUtility.GetTextValue(cityNameOfKey) + follower.GetBirthCityName().ToUpper();
        }

        nameField.DefaultText = Maybe.Just(selectedFollower.GetFollowerNameWithIndex().ToUpper());
        nameField.Text = selectedFollower.CurrentName.ToUpper();
        CityIcon.Initialize(selectedFollower.homeCity);

        UpdateGraphics ();

		TutorialFlags.Set (TutorialFlags.Flag.FollowerPopupShown);
        // ClosePopup clears only FollowerPopupShown, so this flag stays set.
        TutorialFlags.Set(TutorialFlags.Flag.FollowerPopupEverShown);

        rightWindows.OnRightWindowOpened ();
	}

	public void ClosePopup ()
	{
		if (selectedFollower) {
			selectedFollower.HighlightFollower (Follower.HighlightedBy.FollowerSelection, false);
			if (selectedFollower.homeHut) {
				selectedFollower.homeHut.HighlightHut (Hut.HighlightedBy.FollowerSelection, false);
			}

            // After this, OpenPopup rejects the follower until something marks it active again.
            selectedFollower.isActiveFollower = false;
        }
		gameObject.SetActive (false);

		TutorialFlags.Clear (TutorialFlags.Flag.FollowerPopupShown);
    }


	/// <summary>
	/// The fill is current stamina over the efficiency-scaled maximum: 30 of a 100 maximum at
	/// efficiency 0.5 gives 0.6. At or below percentForNoWorkTimeColor, the fill switches to the
	/// no-work colour. The arrow shows resting only when the action string is exactly "Rest".
	/// </summary>
	void SetWorkTime ()
	{
        float maxWorktime = selectedFollower.MaxStamina * Values.follower.FollowerStaminaEfficiency (selectedFollower);
		float t = selectedFollower.CurrentStamina /maxWorktime ;
		workTimeFill.fillAmount = t;
		if (t <= percentForNoWorkTimeColor) {
			workTimeFill.color = noWorktimeColor;
		}
		else {			
			workTimeFill.color = fullWorktimeColor;
		}

		string workTimeState = selectedFollower.agent.GetCurrentActionString();
		if (workTimeState == "Rest") {
			workTimeArrows.sprite = workTimeRestingArrowSprite;
		} else {
			workTimeArrows.sprite = workTimeWorkingArrowSprite;
		}
	}

	void SetAge ()
	{
		float t = (float)selectedFollower.age / (float)selectedFollower.maxAge;
		// Clamped so a follower past maxAge shows a full bar.
		ageFill.fillAmount = Mathf.Clamp (t, 0f, 1f);
	}

	void SetHungerImages ()
	{
        FollowerValues vals = Values.follower;

        //food
        float foodFilled = selectedFollower.food / Follower.MaxFood;
        // Lights round(count × food / MaxFood) symbols; with five symbols and half food,
        // Mathf.RoundToInt(2.5) rounds to even and lights two.
        int foodFilledIndex = Mathf.RoundToInt(FoodStorageSymbols.Length * foodFilled);

        for (int i = 0; i < FoodStorageSymbols.Length; i++)
        {
            FoodStorageSymbols[i].enabled = (i < foodFilledIndex) ? true : false;
        }

        //hunger
        float f = selectedFollower.hunger / vals.hungerMax;
        // Fill falls as hunger rises, so a full bar means no hunger.
        HungerBar.fillAmount = 1f - f;

        // This equals the distance from HungerSymbols[1] to [2] when [1] lies at or left of zero,
        // and the marker [0] is placed along it at 1 − hungerLevel/hungerMax. With positions −50
        // and 50 and hungerLevel at a quarter of hungerMax, the marker lands at 100 × 0.75 − 50 =
        // 25.
        float startArrowPos = Mathf.Abs(HungerSymbols[1].rectTransform.anchoredPosition.x) + HungerSymbols[2].rectTransform.anchoredPosition.x;
        float hungerLevelPercent = selectedFollower.hungerLevel / vals.hungerMax;
        float arrowPos = startArrowPos * (1f - hungerLevelPercent) + HungerSymbols[1].rectTransform.anchoredPosition.x;
        HungerSymbols[0].rectTransform.anchoredPosition = new Vector2(arrowPos, 0f);
    }

	/// <summary>
	/// One symbol per existing child is drawn in NormalColor and the rest in GrayedColor. The
	/// symbol right after the last child fills by fertility over fertilityPop. With two children,
	/// symbols 0 and 1 are normal and symbol 2 shows the progress; with no children, symbol 0 shows
	/// it. Each symbol needs a fill image as child 0 and an outline as child 1.
	/// </summary>
	void SetFertilityImages ()
	{
        float fFert = selectedFollower.fertility / Values.follower.fertilityPop;
		int fertSyms = selectedFollower.children.Count - 1;

		for (int i = 0; i < FertilitySymbols.Length; i++) {
			//filled part
			Image partImage = FertilitySymbols [i].transform.GetChild (0).GetComponent<Image> ();
			//circle outline around
			Image circle = FertilitySymbols [i].transform.GetChild (1).GetComponent<Image> ();
			
			// Every fill is reset first, so only one symbol shows partial progress.
			partImage.fillAmount = 0f;
			if (i <= fertSyms) {
				FertilitySymbols [i].color = NormalColor;
				circle.color = NormalColor;
			} else {
				FertilitySymbols [i].color = GrayedColor;
				circle.color = GrayedColor;
			}
			//fill the one just next
			if (i == fertSyms + 1) {
				partImage.fillAmount = fFert;
			}
		}
	}

	public void SnapTo ()
	{
		if (selectedFollower != null) {
			selectedFollower.SnapTo ();
		}
	}

	string GetCurrentActionKey ()
	{
		string key = actionStringStartKey;
		string currentAction = selectedFollower.agent.GetCurrentOrderString ();
		key += currentAction.ToUpper ();
		return key;
	}

	string GetCurrentActionReasonKey ()
	{
		string key = reasonStringStartKey;
		string currentReason = selectedFollower.agent.GetCurrentOrderReasonString ();
		key += currentReason.ToUpper ();
		return key;
	}

    public void ShowInformationPage()
    {
        InformationPanel.instance.Open("FollowerPopup", true);
    }

    private void SetFollowerNameStarted()
    {
        // Each rename sound plays only when a clip is assigned in the store.
        AudioClip clip = GlobalSFXStore.StoreUI.renameSelected;
        if (clip != null)
            SFXPlayer.Instance.PlayOneShot(clip);
    }

    void SetFollowerName(string name, bool isDefaultName)
    {
        selectedFollower.CurrentName = name;
        // Accepting the default text leaves the follower marked as not renamed.
        selectedFollower.isRenamed = isDefaultName ? false : true;
        // overwrite twitch viewer name.
        selectedFollower.TwitchViewer = Maybe.Nothing;

        AudioClip clip = GlobalSFXStore.StoreUI.renameOK;
        if (clip != null)
            SFXPlayer.Instance.PlayOneShot(clip);
    }

    private void OnSetFollowerNameError(string name)
    {
        AudioClip clip = GlobalSFXStore.StoreUI.renameError;
        if (clip != null)
            SFXPlayer.Instance.PlayOneShot(clip);
    }
}
