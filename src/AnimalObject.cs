/*
 * Selectable wrapper for an Animal on the same GameObject; selecting it opens the shared select
 * popup in Animal mode.
 */
using UnityEngine;

public class AnimalObject : SelectableObject
{
    /// <summary>
    /// The animal this object references.
    /// </summary>
    public Animal animal { get; private set; }

    private void Awake()
    {
        animal = GetComponent<Animal>();
    }

    public override void Select()
    {
        base.Select();
        SelectPopup.instance.Open(this, SelectPopup.Mode.Animal);
    }
}
