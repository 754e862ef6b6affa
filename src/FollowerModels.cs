/*
 * Creates one model for each follower type under a shared parent and shows only the chosen one.
 * Awake sets up the parent first. Init then creates every prefab, starts each model's
 * FollowerAnimation against the parent, and forces a Switch to the saved model. The active model
 * is serialized with protobuf. Switch refreshes the animation and sound accessors whenever the
 * shown model changes.
 */
using System.ComponentModel;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class FollowerModels : MonoBehaviour
{
    [TooltipAttribute("Uses self if empty")]
    [SerializeField]
    private Transform parent;

    [SerializeField]
    private GameObject farmerPrefab;
    [SerializeField]
    private GameObject minerPrefab;
    [SerializeField]
    private GameObject lovemakerPrefab;
    [SerializeField]
    private GameObject cannibalPrefab;
    [SerializeField]
    private GameObject settlerPrefab;
    [SerializeField]
    private GameObject hunterPrefab;
    [SerializeField]
    private GameObject warriorPrefab;
    [SerializeField]
    private GameObject socialiserPrefab;
    [SerializeField]
    private GameObject spearFisherPrefab;
    [SerializeField]
    private GameObject fishFeederPrefab;
    [SerializeField]
    private GameObject terraformerPrefab;
    [SerializeField]
    private GameObject builderPrefab;
    [SerializeField]
    private GameObject priestPrefab;

    /// <summary>
    /// Serialized as field 1. Its enum value is used directly as an index into models, so the
    /// enum's order has to match the prefab order in InitModels.
    /// </summary>
    [ProtoBuf.ProtoMember(1)]
    [DefaultValue(FollowerModel.None)]
    private FollowerModel active = FollowerModel.None;
    private GameObject[] models;

    public FollowerModel current
    {
        get
        {
            return active;
        }
    }

    public FollowerAnimation animation { get; private set; }

    public WorkerSound sound { get; private set; }

    void Awake()
    {
        if (!parent)
        {
            parent = transform;
        }
    }

    public void Init()
    {
        InitModels();
        Switch(active, true);
    }

    private void InitModels()
    {
        // The array order sets which enum value shows which model. Each prefab must be assigned
        // and must carry a FollowerAnimation, because InitWorker uses it without a check.
        models = Memory.NewArray<GameObject>(new[] {
            InitWorker(farmerPrefab), InitWorker(minerPrefab), InitWorker(lovemakerPrefab),
            InitWorker(cannibalPrefab), InitWorker(settlerPrefab), InitWorker(hunterPrefab),
            InitWorker(warriorPrefab), InitWorker(socialiserPrefab), InitWorker(spearFisherPrefab),
            InitWorker(fishFeederPrefab), InitWorker(terraformerPrefab), InitWorker(builderPrefab),
            InitWorker(priestPrefab)
        });
    }

    private GameObject InitWorker(GameObject prefab)
    {
        // Passing false keeps the prefab's local position and rotation relative to the parent.
        GameObject worker = Instantiate<GameObject>(prefab, parent, false);
        FollowerAnimation wFollowerAnimation = worker.GetComponent<FollowerAnimation>();
        wFollowerAnimation.Init(parent);
        return worker;
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, force always runs the body. For example,
    /// Switch(Keep, true) hides every model and shows the current one again, while None hides them
    /// all and clears animation and sound. Before Init, only active is updated.
    /// </summary>
    public void Switch(FollowerModel model, bool force = false)
    {
        if (model != FollowerModel.Keep && model != active || force)
        {
            if (models != null)
            {
                for (int i = 0, amount = models.Length; i < amount; i++)
                {
                    models[i].SetActive(false);
                }
            }

            if (model != FollowerModel.Keep)
            {
                active = model;
            }

            if (models != null && active != FollowerModel.None)
            {
                GameObject worker = models[(int)active];
                worker.SetActive(true);
                animation = worker.GetComponent<FollowerAnimation>();
                sound = worker.GetComponent<WorkerSound>();
            }
            else
            {
                animation = null;
                sound = null;
            }
        }
    }
}
