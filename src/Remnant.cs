/*
 * Plays out the life of a leftover object: it steps through its models at a fixed interval, waits,
 * then sinks along a curve and destroys itself. The update delegate works as a state machine
 * moving from Degrade to Wait to Sink. One of the two Initialize methods must set it before the
 * first frame. The saved timer, model index and phase flag let the second Initialize restore
 * either phase.
 */
using ProtoBuf;
using System;
using UnityEngine;

[ProtoContract]
public class Remnant : MonoBehaviour
{
    [SerializeField]
    private RemnantValues values;
    [SerializeField]
    private GameObject[] models;

    [ProtoMember(1)]
    public float timer;
    [ProtoMember(2)]
    public int activeModelIndex;
    [ProtoMember(3)]
    public float waitTime;
    [ProtoMember(4)]
    public Vector3 origin;
    [ProtoMember(5)]
    public RemnantType remnantType;
    [ProtoMember(6)]
    public int tier;
    [ProtoMember(7)]
    public int monumentIndex;
    [ProtoMember(8)]
    public bool setUpdate;

    private Action update;

    public Tile tile { get; set; }
    public Island island { get; set; }

    public Remnant()
    {
    }

    public void Initialize()
    {
        for (int i = 0; i < models.Length; i++)
        {
            models[i].SetActive(i == 0);
        }
        // The wait fills the lifetime left after stepping through every model and sinking. With
        // the defaults and three models, that is 200 - 60 * 3 - 2 = 18 seconds; with four models
        // the result is negative and is clamped to 0.
        waitTime = Mathf.Clamp(values.TotalLifetime - values.ModelChangeInterval * models.Length - values.SinkTime, 0f, float.MaxValue);
        // With fewer than two models there is nothing to step through, so the remnant starts in Wait.
        setUpdate = models.Length >= 2;
        update = setUpdate ? (Action)Degrade : Wait;
        origin = transform.position;
    }

    public void Initialize(float timer, int activeModelIndex, float waitTime, Vector3 origin, RemnantType type, int tier, int monumentIndex, bool setUpdate)
    {
        this.timer = timer;
        this.activeModelIndex = activeModelIndex;
        this.waitTime = waitTime;
        this.origin = origin;
        this.remnantType = type;
        this.tier = tier;
        this.monumentIndex = monumentIndex;
        this.setUpdate = setUpdate;
        for (int i = 0; i < models.Length; i++)
        {
            models[i].SetActive(i == this.activeModelIndex);
        }
        if (models.Length < 2)
        {
            this.setUpdate = false;
        }
        transform.position = this.origin;
        if (this.setUpdate)
        {
            update = Degrade;
        }
        else
        {
            update = Wait;
        }
    }

    public static Remnant Create(SerializationContext context)
    {
        // Creates a bare GameObject carrying the component for deserialization; this call does not
        // assign values or models.
        var go = new GameObject("Remnant", typeof(Remnant));
        return go.GetComponent<Remnant>();
    }

    private void Update()
    {
        update();
    }

    private void Degrade()
    {
        timer += Time.deltaTime;
        if (timer >= values.ModelChangeInterval)
        {
            if (activeModelIndex != models.Length - 1)
            {
                timer = 0f;
                models[activeModelIndex].SetActive(false);
                if (activeModelIndex < models.Length - 1)
                {
                    activeModelIndex += 1;
                }
                models[activeModelIndex].SetActive(true);
                // Reaching the last model ends degrading. Clearing setUpdate means a saved remnant
                // is restored straight into Wait.
                if (activeModelIndex == models.Length - 1)
                {
                    timer = 0f;
                    update = Wait;
                    setUpdate = false;
                }
            }
        }
    }

    private void Wait()
    {
        timer += Time.deltaTime;
        if (timer >= waitTime)
        {
            timer = 0f;
            update = Sink;
        }
    }

    private void Sink()
    {
        timer += Time.deltaTime;
        // timer / SinkTime runs from 0 to 1 across the sink, and the curve value scales how far
        // below origin the object sits. With the default ease curve and a magnitude of 1, the
        // object ends one unit lower.
        transform.position = origin + (Vector3.down * values.SinkCurve.Evaluate(timer / values.SinkTime) * values.SinkMagnitude);
        if (timer >= values.SinkTime)
        {
            // Remnants whose type is not the enum's zero value are removed from RemnantManager's
            // saved list before the object is destroyed.
            if (remnantType != 0)
                RemnantManager.Instance.RemoveSavedRemnant(this);
            Destroy(gameObject);
        }
    }
}
