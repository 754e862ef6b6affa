using System;
using UnityEngine;
using UnityEngine.UI;

namespace TechTree
{
    /// <summary>
    /// An entry in the list of active insights: the bonus's icon, name and description.
    /// </summary>
    public class ActiveInsightUI : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text descriptionText;

        public void Set(TechBonusID bonus, string bonusName, string description, float value, Action onDestroy)
        {
            icon.sprite = Values.TechTreeUI.GetSprite(bonus);
            nameText.text = bonusName;
            descriptionText.text = description;
        }
    }
}
