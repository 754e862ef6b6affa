/*
 * Activates the arrow object matching the given commandment part and hides the other two; any part
 * other than these three hides all of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class HistoryTabletArrow : MonoBehaviour
{
    #region UnityEditor fields
    [SerializeField]
    private GameObject conditionArrow;
    [SerializeField]
    private GameObject actionArrow;
    [SerializeField]
    private GameObject targetArrow;
    #endregion

    #region Methods
    /// <summary>
    /// Sets the pointed arrow of the given part to active
    /// </summary>
    /// <param name="part"></param>
    public void SetToPart(CommandmentFoundation.Part part)
    {
        conditionArrow.SetActive(part == CommandmentFoundation.Part.Condition);
        actionArrow.SetActive(part == CommandmentFoundation.Part.Action);
        targetArrow.SetActive(part == CommandmentFoundation.Part.Target);
    }
    #endregion
}
