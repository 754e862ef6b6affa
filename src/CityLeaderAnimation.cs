/*
 * Drives a city leader's Animator in three ways: outcome triggers (victory, defeat, command),
 * random idle variations layered on top while the controller's Idle bool is set, and a doctrine
 * trigger that repeats once a doctrine is chosen. Awake caches the Animator and hashes every
 * parameter name, including the per-doctrine trigger names set in the Inspector, so all later
 * calls use integer IDs. Update runs two separate timers each frame, one for idle variations and
 * one for doctrine triggers. Outcome triggers zero every idle variation layer weight, so a
 * variation does not keep blending over them. Two secondary Animators, a coin and a butterfly, are
 * hidden at Start and shown on demand.
 */
using UnityEngine;
using System.Collections.Generic;

[SelectionBase]
[RequireComponent( typeof(Animator) )]
public class CityLeaderAnimation : MonoBehaviour
{
    #region Ids

    /// <summary>
    /// Hashes of the built-in Animator parameters, filled in Awake; until then each is the int
    /// default of 0.
    /// </summary>
    int victoryID;
    int commandID;
    int defeatedID;
    int idleID;

    /// <summary>
    /// Hashes of the serialized doctrine trigger names below; a name only has an effect if it
    /// matches a trigger parameter in the controller.
    /// </summary>
    int flexibleTriggerID;
    int hegemonyTriggerID;
    int maintainersTriggerID;
    int preserversTriggerID;
    int profiteersTriggerID;
    int unitedTriggerID;

    #endregion
    #region Serialized Variables

    [SerializeField]
    private string flexibleTrigger;
    [SerializeField]
    private string hegemonyTrigger;
    [SerializeField]
    private string maintainersTrigger;
    [SerializeField]
    private string preserversTrigger;
    [SerializeField]
    private string profiteersTrigger;
    [SerializeField]
    private string unitedTrigger;

    /// <summary>
    /// Each entry pairs an Animator layer with a trigger; Awake resolves both to IDs and marks any
    /// entry whose layer is missing as invalid.
    /// </summary>
    [SerializeField]
    List<AnimationVariationInfo> idleVariationIDs = Memory.New< List<AnimationVariationInfo> >();
    /// <summary>
    /// Bounds in seconds for the random wait between idle variations; with the defaults, a fresh
    /// value in [2, 25] is drawn after each variation.
    /// </summary>
    [SerializeField]
    float idleVarTimeMin = 2.0f;
    [SerializeField]
    float idleVarTimeMax = 25.0f;

    [Header( "Specific Animators" )]
    [SerializeField]
    private Animator coin;
    [SerializeField]
    private SkinnedMeshRenderer coinMeshRenderer;

    [SerializeField]
    private Animator butterfly;
    [SerializeField]
    private SkinnedMeshRenderer butterflyMeshRenderer;

    /// <summary>
    /// Range of seconds between repeats of the current doctrine's trigger; one value is drawn each
    /// time the timer is reset.
    /// </summary>
    [Header( "Doctrine Triggers" )]
    [SerializeField]
    MinMaxFloat doctrineTriggerCooldown = new MinMaxFloat( 1.0f, 2.0f );

    #endregion
    #region Private Variables

    Animator animator = null;
    /// <summary>
    /// Starts at 2 s, but Awake replaces the delay with a random one before the first Update.
    /// </summary>
    Timer idleVarTimer = new Timer( 2.0f );
    Timer doctrineTriggerTimer = new Timer();

    /// <summary>
    /// Undefined switches the doctrine timer off; any other value makes Update fire that doctrine's
    /// trigger again and again.
    /// </summary>
    DoctrineType currentDoctrine = DoctrineType.Undefined;

    #endregion
    #region Methods

    private void Awake()
    {
        animator = GetComponent< Animator >();

        victoryID = Animator.StringToHash( "Victorious" );
        commandID = Animator.StringToHash( "Command" );
        defeatedID = Animator.StringToHash( "Defeated" );
        idleID = Animator.StringToHash( "Idle" );
        flexibleTriggerID = Animator.StringToHash( flexibleTrigger );
        hegemonyTriggerID = Animator.StringToHash( hegemonyTrigger );
        maintainersTriggerID = Animator.StringToHash( maintainersTrigger );
        preserversTriggerID = Animator.StringToHash( preserversTrigger );
        profiteersTriggerID = Animator.StringToHash( profiteersTrigger );
        unitedTriggerID = Animator.StringToHash( unitedTrigger );

        // Variation IDs need the Animator for layer lookup, so they are resolved only after it is
        // fetched above.
        foreach( var variationInfo in idleVariationIDs )
        {
            variationInfo.Init( animator );
        }

        RandomizeIdleVariationDelay();
    }

    private void Start()
    {
        DeactivateCityLeaderButterfly();
        DeactivateCityLeaderCoin();
    }

    /// <summary>
    /// The outcome methods share one pattern: skip when no Animator is cached, fire the trigger,
    /// then drop every variation layer to weight 0 so the outcome animation is not mixed with an
    /// idle variation.
    /// </summary>
    public void Success()
    {
        if ( !animator )
        {
            return;
        }

        animator.SetTrigger( victoryID );
        StopAllIdleVariations();
    }

    public void Defeat()
    {
        if ( !animator )
        {
            return;
        }

        animator.SetTrigger( defeatedID );
        StopAllIdleVariations();
    }

    public void Command()
    {
        if ( !animator )
        {
            return;
        }

        animator.SetTrigger( commandID );
        StopAllIdleVariations();
    }

    /// <summary>
    /// Adds GameTime.deltaTime only while the controller's Idle bool is true, so time spent outside
    /// idle does not count toward the next variation. When the timer reports that the wait has
    /// elapsed, a variation starts and a new random wait is drawn.
    /// </summary>
    public void UpdateIdle()
    {
        if ( animator.GetBool( idleID ) )
        {
            if ( idleVarTimer.AddTime( GameTime.deltaTime ) )
            {
                StartRandomIdleVariation();
                RandomizeIdleVariationDelay();
            }
        }
    }

    /// <summary>
    /// Int Random.Range excludes its upper bound, so with 3 entries the index is 0, 1 or 2. An
    /// invalid entry does nothing this round, but the caller still draws a new delay. The chosen
    /// layer is set to full weight and stays there until an outcome method zeroes it.
    /// </summary>
    void StartRandomIdleVariation()
    {
        if ( idleVariationIDs.Count == 0 )
        {
            Debug.LogWarning( "No idle variations." );
            return;
        }

        int rndindex = UnityEngine.Random.Range( 0, idleVariationIDs.Count );
        if ( idleVariationIDs[rndindex].valid )
        {
            animator.SetTrigger( idleVariationIDs[rndindex].triggerID );
            animator.SetLayerWeight( idleVariationIDs[rndindex].layerID, 1.0f );
        }
    }

    /// <summary>
    /// Zeroes the weight of every listed layer, whichever variation is playing.
    /// </summary>
    void StopAllIdleVariations()
    {
        for( int i = 0; i < idleVariationIDs.Count; ++i)
        {
            animator.SetLayerWeight( idleVariationIDs[i].layerID, 0.0f );
        }
    }

    void RandomizeIdleVariationDelay()
    {
        idleVarTimer.delay = UnityEngine.Random.Range( idleVarTimeMin, idleVarTimeMax );
    }

    private void Update()
    {
        UpdateIdle();
        UpdateDoctrineTrigger();
    }

    /// <summary>
    /// Advances with Time.deltaTime, while UpdateIdle uses GameTime.deltaTime.
    /// </summary>
    private void UpdateDoctrineTrigger()
    {
        if ( currentDoctrine != DoctrineType.Undefined )
        {
            if ( doctrineTriggerTimer.AddTime( Time.deltaTime ) )
            {
                ActivateDoctrineTrigger();
                ResetDoctrineTriggerTimer();
            }
        }
    }
    
    /// <summary>
    /// The timer is reset before the doctrine is stored, so any call, even with the same doctrine,
    /// restarts the wait with a new random delay; passing Undefined stops the repeats.
    /// </summary>
    public void SetCurrentDoctrine( DoctrineType doctrine )
    {
        ResetDoctrineTriggerTimer();

        this.currentDoctrine = doctrine;
    }
    
    /// <summary>
    /// Draws the next delay from doctrineTriggerCooldown, then calls Reset on the timer.
    /// </summary>
    void ResetDoctrineTriggerTimer()
    {
        doctrineTriggerTimer.delay = doctrineTriggerCooldown.RandomValue();
        doctrineTriggerTimer.Reset();
    }

    void ActivateDoctrineTrigger()
    {
        // Undefined, and any value without a case, fires no trigger.
        switch( currentDoctrine )
        {
            case DoctrineType.Flexible:
            {
                animator.SetTrigger( flexibleTriggerID );
                break;
            }
            case DoctrineType.Hegemony:
            {
                animator.SetTrigger( hegemonyTriggerID );
                break;
            }
            case DoctrineType.Maintainers:
            {
                animator.SetTrigger( maintainersTriggerID );
                break;
            }
            case DoctrineType.Preservers:
            {
                animator.SetTrigger( preserversTriggerID );
                break;
            }
            case DoctrineType.Profiteers:
            {
                animator.SetTrigger( profiteersTriggerID );
                break;
            }
            case DoctrineType.United:
            {
                animator.SetTrigger( unitedTriggerID );
                break;
            }
        }
    }

    /// <summary>
    /// The coin and butterfly have their own Animators: activating fires their Play trigger and
    /// shows the renderer, while deactivating only hides the renderer and leaves the Animator as it
    /// is.
    /// </summary>
    public void ActivateCityLeaderCoin()
    {
        coin.SetTrigger( "Play" );
        coinMeshRenderer.enabled = true;
    }

    public void DeactivateCityLeaderCoin()
    {
        coinMeshRenderer.enabled = false;
    }

    public void ActivateCityLeaderButterfly()
    {
        butterfly.SetTrigger( "Play" );
        butterflyMeshRenderer.enabled = true;
    }

    public void DeactivateCityLeaderButterfly()
    {
        butterflyMeshRenderer.enabled = false;
    }

    #endregion
}

/// <summary>
/// Serialized settings for one idle variation; the IDs and the valid flag are NonSerialized and are
/// rebuilt by Init on every Awake.
/// </summary>
[System.Serializable]
public class AnimationVariationInfo
{
    public string layerName;
    public string triggerName;

    [System.NonSerialized]
    public int layerID;
    [System.NonSerialized]
    public int triggerID;

    [System.NonSerialized]
    public bool valid;

    /// <summary>
    /// GetLayerIndex returns -1 for an unknown layer name; the trigger hash is still stored, but
    /// valid stays false so StartRandomIdleVariation skips the entry.
    /// </summary>
    public void Init( Animator p_animator )
    {
        layerID = p_animator.GetLayerIndex( layerName );
        triggerID = Animator.StringToHash( triggerName );
        if ( layerID == -1 )
        {
            Debug.LogWarningFormat( "Invalid. animation layer {0} does not exist.", layerName );
            valid = false;
            return;
        }

        valid = true;
    }
}
