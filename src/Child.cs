using UnityEngine;

/// <summary>
/// On the child model of a simple follower: links the selectable model to its ChildData and shows
/// the baby (tier 0) or the child (tier 1).
/// </summary>
public class Child : MonoBehaviour
{
    [Tooltip("Baby model first, then child model.")]
    [SerializeField]
    private GameObject[] tierObjects;

    public ChildData childData;

    public void SetTier(int tier)
    {
        for (int i = 0; i < tierObjects.Length; i++)
        {
            tierObjects[i].SetActive(i == tier);
        }
    }
}
