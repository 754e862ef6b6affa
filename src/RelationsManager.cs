/*
 * Controls a relations panel. isActive reads and toggles the panel object, which starts hidden.
 * ClearMe hides it and clears shouldShow, and ScalePanel sizes it to 80% of the given scale and
 * moves this object to a screen point.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RelationsManager : MonoBehaviour {
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Image knob;
    [SerializeField]
    private Image lnob;
    [SerializeField]
    private Image hnob;
    [SerializeField]
    private Image inob;
    [SerializeField]
    private Image tnob;

    private City activeCity;
    private City otherCity;

    public bool isActive
    {
        get
        {
            // Uses activeInHierarchy, so this reads false while any parent is inactive, even right
            // after the setter turns the panel on.
            return this.panel.activeInHierarchy;
        }

        set
        {
            this.panel.SetActive(value);
        }
    }

    public bool shouldShow = false;
    [NonSerialized]
    public bool hasBeenActivated = false;

    // Use this for initialization
    void Awake()
    {
        this.panel.SetActive(false);
    }

    void Start() {
        this.panel.SetActive(false);
        this.shouldShow = false;
        this.hasBeenActivated = false;
    }

    public void ClearMe()
    {
        this.panel.SetActive(false);
        this.shouldShow = false;
    }
    
    public void ScalePanel(float scale, Vector3 screenPoint)
    {
        this.panel.transform.localScale = new Vector3(scale * 0.8f, scale * 0.8f, 1f); // shows panel smaller when zoomed out and vice-versa.
        transform.position = screenPoint;
    }
}
