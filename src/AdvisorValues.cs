/*
 * Empty ScriptableObject type, created through the Values/Advisor Values asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AdvisorValues", menuName = "Values/Advisor Values", order = 13)]
public class AdvisorValues : ScriptableObject
{
}
