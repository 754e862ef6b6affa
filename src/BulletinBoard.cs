/*
 * Shows game event messages on a bulletin. Each new message briefly appears in a banner and is
 * stored newest first in a list, capped at maxMessageCount, that the player can open. Important
 * messages skip the category filter and use a separate banner, timed by the minimap's clip length,
 * that pre-empts the normal one. While the list is open, its rows are rebuilt from messages on
 * every change, and an unread counter tracks messages added while it was closed. The single
 * instance is exposed through the static instance property set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class BulletinBoard : MonoBehaviour
{
    public const float SoundEffectCooldown = 2f;

    [Header("New Message")]
    [SerializeField]
    private float newMessageTime = 5f;

    /// <summary>
    /// Overwritten with the minimap's clip length each time an important message arrives.
    /// </summary>
    private float newMessageTimeImportant = 5f;

    [SerializeField]
    private GameObject messageUIPrefab;

    [SerializeField]
    private GameObject newMessageUIPrefab;

    [SerializeField]
    private Text messageCountText;

    [SerializeField]
    private RectTransform newMessageParent;

    [SerializeField]
    private float newMessageBonusWidth;

    [SerializeField]
    private CanvasGroupController newMessageCanvasControl;

    [Header("New important Message")]
    [SerializeField]
    private RectTransform newMessageParentImportant;

    [SerializeField]
    private CanvasGroupController newMessageCanvasControlImportant;

    [Header("Message List")]
    [SerializeField]
    private Transform messageListParent;

    [SerializeField]
    private Animator listPanelAnimator;

    [Space(5f)]
    public Sprite followerSprite;

    [Space(5f)]
    public Sprite associationSprite;

    public Sprite cmdLikeSprite;

    public Sprite cmdDislikeSprite;

    public Sprite cmdNeutralSprite;

    [Space(5f)]
    public Sprite rainSeasonSprite;

    public Sprite drySeasonSprite;

    public Sprite temperateSeasonSprite;

    [Space(5f)]
    public Sprite influenceSprite;

    [Space]
    public int maxMessageCount = 10;

    [Header("Sprites (sizes are percentages. 0.1 = 10%)")]
    public float wordSpriteSize = 1f;

    public float citySymbolSpriteSize = 1f;

    public float followerSpriteSize = 1f;

    public float cmdJudgementSpriteSize = 1f;

    public float seasonsSpriteSize = 1f;

    public float influenceSpriteSize = 1f;

    [Header("References")]
    [SerializeField]
    private EscapeMenuItem escapeMenu;

    [SerializeField]
    private BulletinMessageUI newMessageUI;

    [SerializeField]
    private BulletinMessageUI newImportantMessageUI;

    [SerializeField]
    private MiniMap miniMap;

    private List<BulletinMessage> messages = Memory.New<List<BulletinMessage>>();

    /// <summary>
    /// Kept parallel to the children of messageListParent: index i in both is the same row.
    /// </summary>
    private List<BulletinMessageUI> messageUIs = Memory.New<List<BulletinMessageUI>>();

    private Timer newMessageTimer = default(Timer);

    private Timer newMessageTimerImportant = default(Timer);

    /// <summary>
    /// False until the first LateUpdate; non-important messages added before then are dropped.
    /// </summary>
    private bool activated;

    private bool showingNewMessage;

    /// <summary>
    /// These two flags delay the banner width update by one LateUpdate after a new message.
    /// </summary>
    private bool adjustFrameWasSkipped;

    private bool adjustNewMessageHeight;

    private bool showingList;

    /// <summary>
    /// Rebuilt from Options by UpdateCategoryFiltersToOptions; only non-important messages are
    /// checked against it on arrival.
    /// </summary>
    private List<BulletinMessage.MessageCategory> enabledCategories = Memory.New<List<BulletinMessage.MessageCategory>>();

    private int unreadMessageCount;

    private bool showingNewMessageImportant;

    public static BulletinBoard instance { get; private set; }

    public bool IsMessageListOpen
    {
        get
        {
            return showingList;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        newMessageCanvasControl.Hide(0f);
        newMessageCanvasControlImportant.Hide(0f);
        UpdateCategoryFiltersToOptions();
    }

    /// <summary>
    /// Keeps the list panel hidden on enable unless the list was open.
    /// </summary>
    private void OnEnable()
    {
        if (!showingList)
        {
            listPanelAnimator.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void LateUpdate()
    {
        if (!activated)
        {
            activated = true;
        }
        // The first LateUpdate after a banner message only sets the skip flag. The next one sizes
        // the banner to half the description width plus newMessageBonusWidth, after the new text
        // has had a frame to be laid out. Example: width 400 and bonus 40 give 240.
        if (showingNewMessage && adjustNewMessageHeight)
        {
            if (!adjustFrameWasSkipped)
            {
                adjustFrameWasSkipped = true;
                return;
            }
            newMessageParent.sizeDelta = new Vector2(newMessageUI.GetDescriptionTextWidth() / 2f + newMessageBonusWidth, newMessageParent.sizeDelta.y);
            adjustNewMessageHeight = false;
        }
    }

    /// <summary>
    /// Call after changing the bulletin options; stored messages in categories that are now
    /// disabled are removed too.
    /// </summary>
    public void UpdateCategoryFiltersToOptions()
    {
        enabledCategories.Clear();
        if (Options.EnableCityBulletin)
        {
            enabledCategories.Add(BulletinMessage.MessageCategory.City);
        }
        if (Options.EnableFollowerBulletin)
        {
            enabledCategories.Add(BulletinMessage.MessageCategory.Follower);
        }
        if (Options.EnableCommandmentBulletin)
        {
            enabledCategories.Add(BulletinMessage.MessageCategory.Commandment);
        }
        if (Options.EnableNatureBulletin)
        {
            enabledCategories.Add(BulletinMessage.MessageCategory.Nature);
        }
        if (Options.EnableProjectBulletin)
        {
            enabledCategories.Add(BulletinMessage.MessageCategory.Project);
        }
        UpdateMessageListToFilters();
    }

    private void UpdateMessageListToFilters()
    {
        // RemoveAt(i--) steps the index back so the element shifted into slot i is checked next.
        for (int i = 0; i < messages.Count; i++)
        {
            BulletinMessage bulletinMessage = messages[i];
            if (!enabledCategories.Contains(bulletinMessage.category))
            {
                messages.RemoveAt(i--);
            }
        }
        if (showingList)
        {
            UpdateMessageListToUI();
        }
    }

    public void AddMessage(BulletinMessage message)
    {
        // Important messages are handled fully by CheckImportance, which runs before, and so
        // bypasses, the activation and category checks below.
        if (CheckImportance(message))
        {
            return;
        }
        if (!activated)
        {
            return;
        }
        if (!enabledCategories.Contains(message.category))
        {
            return;
        }
        // Newest first; when the cap is exceeded, the last entry (the oldest) is removed. Example:
        // with a cap of 10, the eleventh message pushes out the first.
        messages.Insert(0, message);
        if (messages.Count > maxMessageCount)
        {
            RemoveMessage(messages.Last());
        }
        if (showingList)
        {
            UpdateMessageListToUI();
        }
        else
        {
            SetAndShowNewMessage(message);
            IncrementUnread();
        }
    }

    /// <summary>
    /// Returns true when it has taken over the message. The message is stored like a normal one and
    /// counted as unread if the list is closed. It is then shown in the important banner for the
    /// clip's duration while the matching minimap video plays.
    /// </summary>
    private bool CheckImportance(BulletinMessage message)
    {
        if (message.msgType == BulletinMessage.MsgType.NotImportant)
        {
            return false;
        }
        messages.Insert(0, message);
        if (messages.Count > maxMessageCount)
        {
            RemoveMessage(messages.Last());
        }
        if (showingList)
        {
            UpdateMessageListToUI();
        }
        else
        {
            IncrementUnread();
        }
        // The clip duration is read before SetAndShowNewMessage, which copies it into the timer
        // delay.
        newMessageTimeImportant = miniMap.GetClipDurationFromMessage(message.msgType);
        SetAndShowNewMessage(message, true);
        miniMap.PlayVideoMessage(message.msgType);
        return true;
    }

    private void Update()
    {
        foreach (BulletinMessage message in messages)
        {
            message.Update();
        }
        // Banner timers use unscaled time; the important banner's timer does not advance at full
        // pause, so it stays up until play resumes.
        if (showingNewMessage && newMessageTimer.AddTime(Time.unscaledDeltaTime))
        {
            HideNewMessage();
        }
        if (GameTimeSpeeds.Instance.CurrentSpeedIndex != GameTimeSpeeds.Index.FULLPAUSE && showingNewMessageImportant && newMessageTimerImportant.AddTime(Time.unscaledDeltaTime))
        {
            HideNewMessageImportant();
        }
    }

    public void SetAndShowNewMessage(BulletinMessage message, bool important = false)
    {
        // A normal message does not replace a visible important banner; it stays in the list, and
        // its sound is still attempted below.
        if(!important && !showingNewMessageImportant)
        { 
            newMessageUI.SetToMessage(message, false, false);
            adjustNewMessageHeight = true;
            adjustFrameWasSkipped = false;
            newMessageCanvasControl.Show();
            showingNewMessage = true;
            newMessageTimer.delay = newMessageTime;
            newMessageTimer.Reset();
        }
        else if(important)
        {
            // An important message hides the normal banner at once and takes its place.
            newMessageCanvasControl.Hide(0f);
            showingNewMessage = false;
            newImportantMessageUI.SetToMessage(message, false, false);
            newMessageCanvasControlImportant.Show();
            showingNewMessageImportant = true;
            newMessageTimerImportant.delay = newMessageTimeImportant;
            newMessageTimerImportant.Reset();
        }
        // The sound is attempted on every call, even when no banner changed.
        message.AttemptPlaySound();
    }

    public void HideNewMessage()
    {
        showingNewMessage = false;
        newMessageCanvasControl.Hide();
    }

    public void HideNewMessageImportant()
    {
        showingNewMessageImportant = false;
        newMessageCanvasControlImportant.Hide();
    }

    /// <summary>
    /// Rows are activated before the list opens and deactivated after it closes, so they are active
    /// only while the list is shown.
    /// </summary>
    public void ToggleMessageList()
    {
        if (!showingList)
        {
            foreach (BulletinMessageUI item in messageUIs)
            {
                item.gameObject.SetActive(true);
            }
        }
        ShowMessageList(!showingList);
        if (!showingList)
        {
            foreach (BulletinMessageUI item in messageUIs)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opening rebuilds the rows, clears the unread count, hides the normal banner and sets the
    /// tutorial flag; the animator's Closing bool drives both directions.
    /// </summary>
    public void ShowMessageList(bool open)
    {
        if (open)
        {
            listPanelAnimator.gameObject.SetActive(true);
            UpdateMessageListToUI();
            ResetUnread();
            escapeMenu.SetState(true);
            if (showingNewMessage)
            {
                HideNewMessage();
            }
            TutorialFlags.Set(TutorialFlags.Flag.BulletinBoardShown);
        }
        else
        {
            escapeMenu.SetState(false);
            TutorialFlags.Clear(TutorialFlags.Flag.BulletinBoardShown);
        }
        listPanelAnimator.SetBool("Closing", !open);
        showingList = open;
    }

    private void UpdateMessageListToUI()
    {
        // newMessageCount is the count of new entries since the last rebuild. For 3 messages and 1
        // child, newMessageCount is 2.
        int newMessageCount = messages.Count - messageListParent.childCount;
        bool hasNewMessages = newMessageCount > 0;
        // Rows are created or destroyed until the child count equals the message count.
        while (messageListParent.childCount < messages.Count)
        {
            messageUIs.Add(PrefabHelper.Spawn<BulletinMessageUI>(messageUIPrefab, messageListParent));
        }
        while (messageListParent.childCount > messages.Count)
        {
            // Surplus rows are taken from the front of both collections. Destroy is deferred to
            // the end of the frame, so each child is also detached, making childCount drop at once
            // and letting the loop end.
            messageUIs.RemoveAt(0);
            Transform child = messageListParent.GetChild(0);
            Object.Destroy(child.gameObject);
            child.SetParent(null);
        }
        for (int i = 0; i < messages.Count; i++)
        {
            // The first newMessageCount entries are flagged as new, because the newest messages are
            // at the front.
            messageUIs[i].SetToMessage(messages[i], true, hasNewMessages && i < newMessageCount);
        }
    }

    /// <summary>
    /// Empties the list and its rows; the unread counter is left unchanged.
    /// </summary>
    public void ClearAllMessages()
    {
        messages.Clear();
        UpdateMessageListToUI();
    }

    /// <summary>
    /// Removes only the first matching entry, and rebuilds the rows even when the list is closed.
    /// </summary>
    public void RemoveMessage(BulletinMessage removeMessage)
    {
        for (int i = 0; i < messages.Count; i++)
        {
            if (messages[i] == removeMessage)
            {
                messages.RemoveAt(i--);
                break;
            }
        }
        UpdateMessageListToUI();
    }

    /// <summary>
    /// The counter is reset only when the list is opened.
    /// </summary>
    private void IncrementUnread()
    {
        unreadMessageCount++;
        UpdateUnreadMessageCountText();
    }

    private void ResetUnread()
    {
        unreadMessageCount = 0;
        UpdateUnreadMessageCountText();
    }

    private void UpdateUnreadMessageCountText()
    {
        messageCountText.text = unreadMessageCount.ToString();
    }
}
