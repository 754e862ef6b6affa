/*
 * Holds one bulletin-board entry: a category, localization key arrays for the title and
 * description, an optional icon and its scale, a click action, a sound and an importance type.
 * Either constructor stores the same fields. Clicks go through OnClick. Sound goes through
 * AttemptPlaySound, which starts a two-second cooldown that only clears while the owner calls
 * Update each frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BulletinMessage
{
    public BulletinMessage(MessageCategory category, KeyString[] titleKeys, KeyString[] descriptionKeys, Sprite iconSprite, float spriteSize, Action buttonAction, AudioClip audioClip, MsgType msgType = MsgType.NotImportant)
    {
        // Count is the number of categories, not a real category. If it is passed in, the error is
        // logged and the message is still built.
        if (category == MessageCategory.Count)
        {
            Debug.LogError("BulletinMessage: creating message with Count as category. it shouldn't be used like this.");
        }

        this.category = category;
        this.titleKeys = titleKeys;
        this.descriptionKeys = descriptionKeys;
        this.iconSprite = iconSprite;
        this.spriteSize = spriteSize;
        this.buttonAction = buttonAction;
        this.audioClip = audioClip;
        this.msgType = msgType;
    }

    public BulletinMessage(MessageCategory category, string titleKey, string descriptionKey, Sprite iconSprite, float spriteSize, Action buttonAction, AudioClip audioClip, MsgType msgType = MsgType.NotImportant)
    {
        if (category == MessageCategory.Count)
        {
            Debug.LogError("BulletinMessage: creating message with Count as category. it shouldn't be used like this.");
        }

        this.category = category;
        // Each single key is passed through KeyString.FromParams, so this message stores key
        // arrays just as the other constructor does.
        titleKeys = KeyString.FromParams(KeyString.Key(titleKey));
        descriptionKeys = KeyString.FromParams(KeyString.Key(descriptionKey));
        this.iconSprite = iconSprite;
        this.spriteSize = spriteSize;
        this.buttonAction = buttonAction;
        this.audioClip = audioClip;
        this.msgType = msgType;
    }

    public enum MessageCategory
    {
        Nature,
        Follower,
        City,
        Commandment,
        Project,
        Count
    }

    public enum MsgType
    {
        NotImportant,
        ImportantWar,
        ImportantWindsOfCultivation,
        ImportantFriendlyNeighbours,
        ImportantBreathOfLife,
        ImportantHiddenDeposits,
        ImportantBlessedRainFall,
        ImportantWitheringBerries,
        ImportantRavenousAnimals,
        ImportantDesperateTimes,
        ImportantRabidAnimals,
        ImportantWorkStrike,
        ImportantAlgalBloom,
        ImportantDryRivers,
        ImportantInsatiableHunger,
        NOT_USED_1,
        ImportantPoorHarvest,
        ImportantAllianceCreated,
        ImportantCityBuilt,
        ImportantCityBuiltOnNewIsland,
        ImportantCityRazed,
        ImportantTerraformCompleted,
        ImportantFewFollowersLeft,
        ImportantAnimalsDyingOut,
    }

    public MessageCategory category;
    public KeyString[] titleKeys;
    public KeyString[] descriptionKeys;
    public Sprite iconSprite;

    /// <summary>
    /// UI image will be scaled to occupy this much of the container
    /// </summary>
    public float spriteSize = 1;
    public Action buttonAction;
    public AudioClip audioClip;
    /// <summary>
    /// The flag is what blocks replays. The timer only counts toward clearing it.
    /// </summary>
    private Timer soundCooldownTimer = new Timer();
    private bool soundOnCooldown;

    public MsgType msgType;

    /// <summary>
    /// Runs the button action if one is set. An exception from the action is logged by its message
    /// only and not rethrown, so the calling UI click handler keeps running.
    /// </summary>
    public void OnClick()
    {
        try
        {
            if (buttonAction != null)
                buttonAction();
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Error in BulletinMessage OnClick: {0}", e.Message);
        }
    }

    /// <summary>
    /// Plays the clip once and then blocks further plays for 2 seconds. A call during the cooldown,
    /// or with no clip, does nothing and is not queued.
    /// </summary>
    public void AttemptPlaySound()
    {
        if (!soundOnCooldown && audioClip != null)
        {
            SFXPlayer.Instance.PlayOneShot(audioClip);

            soundOnCooldown = true;
            soundCooldownTimer.delay = 2f;
            soundCooldownTimer.Reset();
        }
    }

    /// <summary>
    /// The cooldown ends only if this is called every frame. It adds unscaled time, so the 2
    /// seconds still pass when the game's time scale is zero.
    /// </summary>
    public void Update()
    {
        if (soundOnCooldown && soundCooldownTimer.AddTime(Time.unscaledDeltaTime))
        {
            soundOnCooldown = false;
        }
    }
}
