/*
 * Groups string keys by cause of death, with one array per cause so that each cause can hold
 * several keys.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DeathReasonKeyValues", menuName = "Values/DeathReasonKeys")]
public class DeathReasonKeyValues : ScriptableObject
{
    public string[] oldAgeKeys;
    public string[] cannabilizedKeys;
    public string[] killedByLionKeys;
    public string[] killedByHyenaKeys;
    public string[] killedByHippoKeys;
    public string[] killedByFollowerKeys;
    public string[] killedByWarKeys;
    public string[] killedByStarvationKeys;
}
