/*
 * Holds the doctrine scoring helpers. A scene singleton looks up a commandment's needs focus in
 * the commandment library and converts between three-level need importance and -1/0/1 scores. The
 * nested DoctrineNeedsFocus stores one weight from -1 to 1 per need, plus always-liked and
 * always-disliked flags, and is saved with protobuf. DoctrineCommandmentEval decides whether a
 * commandment foundation matches its condition, action and target lists, and the NeedImportance
 * enum is declared alongside.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using System.Linq;
using System;

[ProtoContract]
public class DoctrineManager : MonoBehaviour
{
  #region fields
  [SerializeField]
  private DoctrineCommandmentLibrary commandmentLibrary;
  #endregion

  #region properties
  /// <summary>
  /// Set in Awake and cleared in OnDestroy, so it is null while no manager is loaded; a later
  /// manager's Awake replaces an earlier one.
  /// </summary>
  public static DoctrineManager instance { get; private set; }
  #endregion

  #region methods
  private void Awake()
  {
    instance = this;

  }

  private void OnDestroy()
  {
    instance = null;
  }

  #region Score manager

  /// <summary>
  /// Subtracts the enum ordinals (Low 0, Medium 1, High 2) and scales the result by the weight:
  /// High against Low with weight 0.5 gives (2 - 0) * 0.5 = 1, and the reverse gives -1.
  /// </summary>
  public static float NeedImportanceDifference(NeedImportance p_imp1, NeedImportance p_imp2, float p_weight = 1f)
  {
    return ((int)p_imp1 - (int)p_imp2) * p_weight;
  }

  /// <summary>
  /// Set what need should be depending on this command.
  /// </summary>
  public void SetNeedsFocusOfCommandmentFoundation(CommandmentFoundation foundation)
  {
      // See if there is a fixed value.
    DoctrineNeedsFocus needsFocus = this.commandmentLibrary.GetVerbWordFocus(foundation.action, foundation.target);

      // Assigns the library result unconditionally, replacing whatever focus the foundation held
      // before.
      foundation.needsFocus = needsFocus;
  }

  /// <summary>
  /// Maps Low to -1, High to 1 and anything else to 0; GetImportanceFromScore maps back by sign
  /// only, so a summed score of 2 still returns High.
  /// </summary>
  private int GetScoreByImportance(NeedImportance p_importance)
  {
      if (p_importance == NeedImportance.Low)
      {
          return -1;
      }
      else if (p_importance == NeedImportance.High)
      {
          return 1;
      }
      else
      {
          return 0;
      }
  }

  private NeedImportance GetImportanceFromScore(int p_score)
  {
      if (p_score < 0)
      {
          return NeedImportance.Low;
      }
      else if (p_score > 0)
      {
          return NeedImportance.High;
      }
      else
      {
          return NeedImportance.Medium;
      }
  }

  #endregion

  #endregion

  /// <summary>
  /// Per-need weights, where -1 means bad and 1 means good. The ProtoMember numbers are the saved
  /// format, so renumbering them stops existing saves from reading correctly.
  /// </summary>
  [System.Serializable]
  [ProtoContract]
  public class DoctrineNeedsFocus
  {
    #region fields
    [ProtoMember(2)]
    [SerializeField][Range(-1, 1)][Tooltip("-1 = bad. 1 = good.")]
    private float sustinanceFocus;
    [ProtoMember(4)]
    [SerializeField][Range(-1, 1)][Tooltip("-1 = bad. 1 = good.")]
    private float offspringFocus;
    [ProtoMember(6)]
    [SerializeField][Range(-1, 1)][Tooltip("-1 = bad. 1 = good.")]
    private float fellowshipFocus;
    [ProtoMember(8)]
    [SerializeField][Range(-1, 1)][Tooltip("-1 = bad. 1 = good.")]
    private float abundanceFocus;
    [ProtoMember(10)]
    [SerializeField][Range(-1, 1)][Tooltip("-1 = bad. 1 = good.")]
    private float esteemFocus;
    [ProtoMember(12)]
    [SerializeField][Range(-1, 1)][Tooltip("-1 = bad. 1 = good.")]
    private float safetyFocus;

    [ProtoMember(13)]
    public bool alwaysLiked;
    [ProtoMember(14)]
    [Tooltip("Always liked overrides this.")]
    public bool alwaysDisliked;
    #endregion

    #region properties
    /// <summary>
    /// True when any weight is non-zero or either flag is set. The paired &lt; and &gt; tests act
    /// as a non-zero check, so a NaN weight counts as unset.
    /// </summary>
    public bool IsSet
    {
      get
      {
        if (this.sustinanceFocus < 0f || this.sustinanceFocus > 0f)
          return true;
        else if (this.offspringFocus < 0f || this.offspringFocus > 0f)
          return true;
        else if (this.fellowshipFocus < 0f || this.fellowshipFocus > 0f)
          return true;
        else if (this.abundanceFocus < 0f || this.abundanceFocus > 0f)
          return true;
        else if (this.esteemFocus < 0f || this.esteemFocus > 0f)
          return true;
        else if (this.safetyFocus < 0f || this.safetyFocus > 0f)
          return true;
        else if (this.alwaysLiked)
          return true;
        else if (this.alwaysDisliked)
          return true;
        else return false;
      }
    }
    #endregion

    #region methods

    #region value sets
    public void SetValueByNeed(Need need, float value)
    {
      // Clamping here enforces the -1 to 1 range for values set from code too: 1.7 is stored as 1.
      value = Mathf.Clamp(value, -1f, 1f);

      switch (need)
      {
        case Need.Sustenance:
          this.sustinanceFocus = value; break;
        case Need.Offspring:
          this.offspringFocus = value; break;
        case Need.Fellowship:
          this.fellowshipFocus = value; break;
        // The Surplus need is stored in the abundance field.
        case Need.Surplus:
          this.abundanceFocus = value; break;
        case Need.Esteem:
          this.esteemFocus = value; break;
        case Need.Safety:
          this.safetyFocus = value; break;
        default:
          // A need with no field is logged and dropped; nothing is stored.
          Debug.LogWarningFormat("Could not set need {0}. Not supported.", need);
          break;
      }
    }

    public float GetValueByNeed(Need need)
    {
      switch (need)
      {
        case Need.Sustenance:
          return this.sustinanceFocus;
        case Need.Offspring:
          return this.offspringFocus;
        case Need.Fellowship:
          return this.fellowshipFocus;
        case Need.Surplus:
          return this.abundanceFocus;
        case Need.Esteem:
          return this.esteemFocus;
        case Need.Safety:
          return this.safetyFocus;
        default:
          Debug.LogWarningFormat("Could not get need {0}. Not supported.", need);
          break;
      }

      // An unsupported need reads as 0, which looks the same as a neutral weight.
      return 0;
    }

    /// <summary>
    /// Gets another need focus withALL values invereted.
    /// </summary>
    public DoctrineNeedsFocus GetNewOpposite()
    {
      // Returns a new object and leaves this one unchanged. Each weight is negated (0.5 becomes
      // -0.5, 0 stays 0) and the two flags are swapped, so an always-liked focus becomes
      // always-disliked.
      return new DoctrineNeedsFocus()
      {
        sustinanceFocus = GetOppositeFloat(this.sustinanceFocus),
        offspringFocus = GetOppositeFloat(this.offspringFocus),
        fellowshipFocus = GetOppositeFloat(this.fellowshipFocus),
        abundanceFocus = GetOppositeFloat(this.abundanceFocus),
        esteemFocus = GetOppositeFloat(this.esteemFocus),
        safetyFocus = GetOppositeFloat(this.safetyFocus),
        alwaysLiked = this.alwaysDisliked,
        alwaysDisliked = this.alwaysLiked,
      };
    }

    private float GetOppositeFloat(float value)
    {
      return value * -1;
    }
    #endregion

    #endregion
  }

  /// <summary>
  /// A rule edited in the inspector that says which commandments it covers and how they change the
  /// needs.
  /// </summary>
  [System.Serializable]
  public class DoctrineCommandmentEval
  {
    #region fields
    [Tooltip("For setting element name in commandment library list.")]
    public string name;

    [Header("Description")]
    public List<Word> conditions = new List<Word>();
    public List<Verb> actions = new List<Verb>();
    public List<Word> targets = new List<Word>();

    [Header("Effect on needs")]
    public DoctrineNeedsFocus needsEffect = Memory.New<DoctrineNeedsFocus>();
    #endregion

    #region methods

    /// <summary>
    /// Each non-empty list must contain the matching part of the foundation, and an empty list
    /// accepts anything. With conditions empty, actions [X] and targets [Y], a foundation with
    /// action X and target Y fits whatever its condition.
    /// </summary>
    public bool CommandmentFitsDescription(CommandmentFoundation p_foundation)
    {
      if (this.conditions.Count > 0 && !this.conditions.Contains(p_foundation.condition))
      {
        return false;
      }

      if (this.actions.Count > 0 && !this.actions.Contains(p_foundation.action))
      {
        return false;
      }

      if (this.targets.Count > 0 && !this.targets.Contains(p_foundation.target))
      {
        return false;
      }

      return true;
    }
    #endregion
  }

  /// <summary>
  /// Declaration order matters: NeedImportanceDifference relies on the ordinals 0, 1 and 2.
  /// </summary>
  public enum NeedImportance
  {
    Low,
    Medium,
    High
  }
}
