using UnityEngine;

/// <summary>
/// Selectable object whose popup mode is chosen in the inspector, with the matching component
/// looked up once in Awake.
/// </summary>
public class SpecificObject : SelectableObject
{
    public SelectPopup.Mode objectType;
    /// <summary>
    /// The Animal this object references.
    /// </summary>
    public Animal animal { get; private set; }
    /// <summary>
    /// The Ore this object references.
    /// </summary>
    public Ore ore { get; private set; }
    /// <summary>
    /// The farm this object references.
    /// </summary>
    public Farm farm { get; set; }
    /// <summary>
    /// The child this object references.
    /// </summary>
    public Child child { get; private set; }
    /// <summary>
    /// The BerryBush this object references.
    /// </summary>
    public BerryBush bush { get; private set; }
    /// <summary>
    /// The FishSchool this object references.
    /// </summary>
    public FishSchool school { get; private set; }
    /// <summary>
    /// The TradeCow this object references.
    /// </summary>
    public SimpleFollower tradeCow { get; private set; }

    [HideInInspector]
    public int hutConstructionID;

    [HideInInspector]
    public City city;

    private void Awake()
    {
        // Only the reference matching objectType is set, so every other reference stays null.
        switch(objectType)
        {
            case SelectPopup.Mode.Animal:
            {
                animal = GetComponent<Animal>();
                break;
            }
            case SelectPopup.Mode.Ore:
            {
                ore = GetComponent<Ore>();
                break;
            }
            // Farm is not looked up here; the farm property has a public setter and is assigned
            // from outside.
            case SelectPopup.Mode.Farm:
            {
                break;
            }
            case SelectPopup.Mode.Child:
            {
                child = GetComponent<Child>();
                break;
            }
            case SelectPopup.Mode.Berries:
            {
                bush = GetComponent<BerryBush>();
                break;
            }
            case SelectPopup.Mode.FishSchools:
            {
                school = GetComponent<FishSchool>();
                break;
            }
            case SelectPopup.Mode.TradeCow:
            {
                // Searched from the parent hierarchy, not this object, so the collider can sit on
                // a child of the follower.
                tradeCow = GetComponentInParent<SimpleFollower>();
                break;
            }
        }
    }

    public override void Select()
    {
        base.Select();
        SelectPopup.instance.Open(this, objectType);
    }
}
