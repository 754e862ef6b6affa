/*
 * Selectable wrapper for an Ore on the same GameObject; selecting it opens the select popup in Ore
 * mode.
 */
using UnityEngine;

public class OreObject : SelectableObject
{
    /// <summary>
    /// The Ore this object references.
    /// </summary>
    public Ore ore { get; private set; }

    private void Awake()
    {
        ore = GetComponent<Ore>();
    }

    public override void Select()
    {
        base.Select();
        SelectPopup.instance.Open(this, SelectPopup.Mode.Ore);
    }
}
