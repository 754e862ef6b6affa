/*
 * Acts as a selector that keeps at most one object of a serialized array active. Start shows the
 * initial index, unless SetIndex already chose one. SetIndex hides the previous object, clamps the
 * new index into range and shows that object. Null slots are skipped throughout.
 */
using UnityEngine;

public class GameObjectArray : MonoBehaviour
{
    [SerializeField]
    private GameObject[] objects;
    [SerializeField]
    private int initialIndex;

    /// <summary>
    /// The value -1 means nothing has been chosen yet, which lets Start keep a choice made by an
    /// earlier SetIndex call.
    /// </summary>
    private int activeIndex = -1;

    public int count
    {
        get
        {
            return objects.Length;
        }
    }

    protected virtual void Start()
    {
        if (activeIndex < 0)
        {
            activeIndex = initialIndex;
        }

        int max = objects.Length;
        for (int n = 0; n < max; n++)
        {
            GameObject go = objects[n];
            if (go)
            {
                go.SetActive(n == activeIndex);
            }
        }
    }

    public virtual bool SetIndex(int index)
    {
        // The comparison uses the unclamped index. With 3 objects and index 2 active, SetIndex(9)
        // still returns true: it hides object 2, clamps 9 back to 2 and shows it again.
        if (index != activeIndex && objects.Length > 0)
        {
            if (activeIndex >= 0)
            {
                GameObject go = objects[activeIndex];
                if (go)
                {
                    go.SetActive(false);
                }
            }

            // With 3 objects, -5 clamps to 0 and 7 clamps to 2.
            activeIndex = Mathf.Clamp(index, 0, objects.Length - 1);
            GameObject nextGo = objects[activeIndex];
            if (nextGo)
            {
                nextGo.SetActive(true);
            }

            return true;
        }

        return false;
    }
}
