/*
 * Drives the advisor screen's buttons. Initialize pulls the two button images from the
 * AdvisorManager, finds the advisor Button and wires the overworld and underworld buttons to the
 * ancestor screen. UpdateAdvisorScreenButton depends on that setup and refreshes which image
 * shows, the image tint, the buttons' interactability and a notification sound from the manager's
 * state.
 */
using System;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;
using Smooth.Collections;

[ProtoContract]
public class AdvisorScreen : MonoBehaviour
{
    private Image advisorScreenButtonNoAdviceImage;
    private Image advisorScreenButtonAdviceImage;
    [NonSerialized] public bool isAdvisorScreenActive;
    public Sprite likeSprite;
    public Sprite dislikeSprite;
    [SerializeField] private Color dislikeColor;
    [SerializeField] private Color likeColor;
    [SerializeField] private Color fadedButtonColor;
    private AdvisorManager advisorManager;
    public Button OverworldButton;
    public Button ChangeUnderworldButton;
    [NonSerialized] public Button AdvisorButton;
    private bool _showingAdvice;

    public bool showingAdvice
    {
        get
        {
            return _showingAdvice;
        }
        // Every assignment also sets or clears the ShowingAdvice tutorial flag, so the flag and
        // this value stay in step.
        private set
        {
            _showingAdvice = value;

            if (_showingAdvice)
                TutorialFlags.Set(TutorialFlags.Flag.ShowingAdvice);
            else
                TutorialFlags.Clear(TutorialFlags.Flag.ShowingAdvice);
        }
    }

    public MinMaxFloat extraAnimationTime;

    private bool HasAdvice
    {
        get
        {
            return false;
        }
    }

    public void Initialize(AdvisorManager AdvisorManager)
    {
        advisorManager = AdvisorManager;
        advisorScreenButtonAdviceImage = advisorManager.advisorScreenButtonAdviceImage;
        // AdvisorButton is the nearest Button on the advice image's object or its parents, so the
        // manager's image fields must be assigned before this call.
        AdvisorButton = advisorScreenButtonAdviceImage.transform.GetComponentInParent<Button>();
        advisorScreenButtonNoAdviceImage = advisorManager.advisorScreenButtonNoAdviceImage;
        // AddListener adds another listener on each call, so running Initialize twice makes every
        // click call its handler twice.
        OverworldButton.onClick.AddListener(advisorManager.ancestorScreen.GoToOverworldScreen);
        ChangeUnderworldButton.onClick.AddListener(advisorManager.ancestorScreen.SwitchUnderworldScreen);

        // Seeds the manager's timer with its first random delay, and AdvisorManager.Update
        // re-rolls the delay after that.
        advisorManager.randomExtraAnimationTimer.delay = extraAnimationTime.RandomValue();
        advisorManager.randomExtraAnimationTimer.Reset();
    }

    public void Show()
    {
        isAdvisorScreenActive = true;
    }

    public void UpdateAdvisorScreenButton()
    {
        // Exactly one of the two images is active: the advice image when HasAdvice is true, and
        // the no-advice image otherwise.
        advisorScreenButtonAdviceImage.gameObject.SetActive(HasAdvice);
        advisorScreenButtonNoAdviceImage.gameObject.SetActive(!HasAdvice);

        if (advisorManager.HasAnyAdvisor)
        {
            advisorScreenButtonNoAdviceImage.color = Color.white;
            // The sound plays on every call while an advisor exists, and is skipped when the store
            // has no clip.
            var ancestorAvailableClip = GlobalSFXStore.StoreUI.ancestorAvailable;
            if (ancestorAvailableClip != null)
            {
                SFXPlayer.Instance.PlayOneShot(ancestorAvailableClip, 0.7f);
            }
        }
        else
        {
            advisorScreenButtonNoAdviceImage.color = fadedButtonColor;
        }

        AdvisorButton.interactable = advisorManager.HasAnyAdvisor;
        ChangeUnderworldButton.interactable = advisorManager.HasAnyAdvisor;
    }
}
