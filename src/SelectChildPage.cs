/*
 * Shows a child's progress toward the age at which its parent's home city lets children move out,
 * and why it has not moved out yet. OpenPage and UpdatePage compute the same values; UpdatePage
 * also closes the popup once the child has left its parent's children list or the parent has died.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectChildPage : SelectPage
{
    public override SelectPopup.Mode GetMode
    {
        get
        {
            return SelectPopup.Mode.Child;
        }
    }

    public override void OpenPage()
    {
        this.child = (this.popup.CurrentObject as SpecificObject).child.childData;
        int moveOutAge = this.child.myParent.homeCity.GetChildMoveOutAge;
        bool tooYoung = !this.child.CanMoveOut;
        // InverseLerp clamps to 0..1: age 3 with move-out age 6 gives 0.5, and a move-out age of 0
        // gives 0.
        this.fill.fillAmount = Mathf.InverseLerp(0f, moveOutAge, this.child.myAge);
        // A child that can move out but is still shown is reported as waiting on a full city.
        this.reasonsValueText.text = ((!tooYoung) ? LocalizationUtility.GetTextValue("CHILD_INFO_REASON_CITY_FULL") : LocalizationUtility.GetTextValue("CHILD_INFO_REASON_TOO_YOUNG"));
        this.popup.SetHeader(this.headerSprite, KeyString.FromParams(new KeyString[] { KeyString.Key("POPUP_SELECTABLE_CHILD_TITLE_CHILD") }));
    }

    public override void UpdatePage()
    {
        if (this.child != null)
        {
            if (!this.child.GetParent().children.Contains(this.child) || !this.child.GetParent().IsAlive)
            {
                this.popup.Close();
                return;
            }
            int moveOutAge = this.child.myParent.homeCity.GetChildMoveOutAge;
            bool tooYoung = !this.child.CanMoveOut;
            this.fill.fillAmount = Mathf.InverseLerp(0f, moveOutAge, this.child.myAge);
            this.reasonsValueText.text = ((!tooYoung) ? LocalizationUtility.GetTextValue("CHILD_INFO_REASON_CITY_FULL") : LocalizationUtility.GetTextValue("CHILD_INFO_REASON_TOO_YOUNG"));
        }
    }

    public override void ClosePage()
    {
    }

    [SerializeField]
    private Sprite headerSprite;

    [SerializeField]
    private Image fill;

    [SerializeField]
    private Text reasonsValueText;

    private ChildData child;
}
