using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The items a ComboBox shows, one text each, in order.
    /// </summary>
    public class ListProvider : MonoBehaviour
    {
        [SerializeField]
        private List<string> items = new List<string>();

        public int GetCount()
        {
            return items.Count;
        }

        public string GetItem(int index)
        {
            return items[index];
        }
    }
}
