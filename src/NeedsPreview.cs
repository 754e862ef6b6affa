/*
 * Lists the needs a doctrine focus leans on. Every Need value except Unassigned and Count with a
 * non-zero focus value fills the next row, positive ones in positiveColor with a like icon and
 * negative ones in NegativeColor with a dislike icon. Rows past the filled ones are hidden, a
 * no-needs placeholder shows when none are filled, and the panel moves to a preset point for the
 * row count.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedsPreview : MonoBehaviour
{
    [SerializeField] private GameObject noNeedsParent;
    [SerializeField] private NeedPreview[] allPreviews;
    [SerializeField] private RectTransform[] points;
    [SerializeField] private Color positiveColor;
    [SerializeField] private Color NegativeColor;

    public void Show(bool show = true) {
        gameObject.SetActive(show);
    }

    public void Hide() {
        Show(false);

        TutorialFlags.Clear(TutorialFlags.Flag.TwoNeedsPreviewShown);
    }

    public void Set(DoctrineManager.DoctrineNeedsFocus focus)
    {
        int numAlignedNeeds = 0;

        var values = System.Enum.GetValues(typeof(Need));

        foreach (var value in values)
        {
            Need need = (Need)value;

            if (need == Need.Count) { continue; }
            if (need == Need.Unassigned) { continue; }

            var val = focus.GetValueByNeed(need);

            var positive = val > 0;
            var negative = val < 0;

            if (positive || negative)
            {
                allPreviews[numAlignedNeeds].Set(need, positive ? TraitAlignment.Positive : TraitAlignment.Negative, positive ? positiveColor : NegativeColor);
                // Moving each filled row to the front means the last need found ends up first, so
                // rows appear in reverse enum order.
                allPreviews[numAlignedNeeds].transform.SetAsFirstSibling();
                numAlignedNeeds++;
            }
        }

        for (int i = 0; i < allPreviews.Length; i++)
        {
            allPreviews[i].gameObject.SetActive(i < numAlignedNeeds);
        }

        noNeedsParent.SetActive(numAlignedNeeds == 0);

        if (numAlignedNeeds == 0)
        {
            noNeedsParent.transform.SetAsFirstSibling();
        }
        else if (numAlignedNeeds == 2)
        {
            TutorialFlags.Set(TutorialFlags.Flag.TwoNeedsPreviewShown);
        }

        // Zero or one filled row both use points[0]; three rows use points[2].
        GetComponent<RectTransform>().anchoredPosition = points[Mathf.Max(0, (numAlignedNeeds - 1))].anchoredPosition;

        Show();
    }
}
