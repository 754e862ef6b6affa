using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The prefabs that the code instantiates, each built once with the components and references
    /// the code uses; their art is a blank placeholder.
    /// </summary>
    public static class Prefabs
    {
        private static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

        /// <summary>The layers of what a click in the world picks, as FeedbackControls' masks read them.</summary>
        public const int CityLayer = 8, MainBuildingLayer = 9, HutLayer = 10, FollowerLayer = 11, SelectionLayer = 12;

        // A click in the world picks it: it is on its layer, with a collider.
        private static void Pickable(GameObject go, int layer)
        {
            go.layer = layer;
            if (go.GetComponent<Collider>() == null)
            {
                go.AddComponent<BoxCollider>();
            }
        }

        // Selectable as its kind of thing: the select popup opens its page.
        private static void Selectable(GameObject go, SelectPopup.Mode mode)
        {
            go.GetComponent<SpecificObject>().objectType = mode;
            Pickable(go, SelectionLayer);
        }

        /// <summary>A prefab: an object with these components (the first one's parts wired), made once.</summary>
        private static GameObject Make(string name, Action<GameObject> build, params Type[] components)
        {
            GameObject prefab;
            if (!made.TryGetValue(name, out prefab))
            {
                prefab = EngineHost.BuildAsset(() =>
                {
                    GameObject go = Kit.Obj(name);
                    // Known at once, so that a prefab whose parts refer back to it gets this one.
                    made[name] = go;
                    foreach (Type component in components)
                    {
                        // One of each: a component that another one requires is there already.
                        if (go.GetComponent(component) == null)
                        {
                            go.AddComponent(component);
                        }
                    }
                    if (build != null)
                    {
                        build(go);
                    }
                    // People cross the sea in a boat of their own, which moves them between its waypoints.
                    foreach (FollowerAnimation person in go.GetComponentsInChildren<FollowerAnimation>(true))
                    {
                        Kit.Wire(person, "boat", Kit.Obj("Boat", person.transform).AddComponent<BoatAnimation>().gameObject);
                    }
                    Kit.AutoWire(go);
                    foreach (AnimationBase animation in go.GetComponentsInChildren<AnimationBase>(true))
                    {
                        Walking(animation.GetComponent<Animator>());
                    }
                    return go;
                });
            }
            return prefab;
        }

        /// <summary>
        /// What the walking and running clips of the people's and animals' controllers do: they
        /// move the body forward, in world units a second, as fast as the clip is played.
        /// </summary>
        private static void Walking(Animator animator)
        {
            EngineHost.AddRootMotion(animator, "Walking", 2f, "Speed");
            EngineHost.AddRootMotion(animator, "Run", 4f, "Speed");
        }

        private static T Make<T>(string name, params Type[] components) where T : Component
        {
            return Make(name, null, components).GetComponent<T>();
        }

        public static GameObject Island
        {
            get
            {
                return Make("Island", go =>
                {
                    go.GetComponent<IslandGenerator>().parent = go.transform;
                    Kit.Wire(go.GetComponent<global::Island>(), "colors", go.GetComponent<Colors>());
                }, typeof(IslandGenerator), typeof(VolcanoGenerator), typeof(NewWater), typeof(WaterGenerator),
                    typeof(IslandFishManager), typeof(CoastGrid), typeof(Colors), typeof(MountainClouds), typeof(global::Island));
            }
        }

        public static City City
        {
            get
            {
                return Make("City", go =>
                {
                    Kit.Wire(go.GetComponent<global::City>(), "cityEvolutionPrefab", CityEvolution);
                    // The city's leader, who cheers a won war and mourns a lost one.
                    go.GetComponent<global::City>().cityLeaderAnimator = Kit.Add<CityLeaderAnimation>("CityLeader", go.transform);
                    // The small huts that fill the city's free land (art: a blank placeholder).
                    Kit.Wire(go.GetComponent<FillerHuts>(), "fillerHutVariants", new List<GameObject> { Plain("FillerHut") });
                    // Its land, and its main building in the middle, where a click selects the city.
                    Pickable(go, CityLayer);
                    Pickable(Kit.Obj("MainBuilding", go.transform), MainBuildingLayer);
                }, typeof(AudioSource), typeof(MeshFilter), typeof(CityProperties), typeof(CityStorage),
                    typeof(CityDiplomacy), typeof(CityTrade), typeof(CityFaith), typeof(CityPredictions), typeof(CityMonument),
                    typeof(CityExpertise), typeof(CityTraits), typeof(ThoughtCollection), typeof(CitySound), typeof(CityTiers),
                    typeof(CityReactions), typeof(Sylatro.Influence), typeof(CityRelations), typeof(FillerHuts), typeof(global::City)).GetComponent<City>();
            }
        }

        /// <summary>
        /// A city's buildings as its districts grow: seven districts (the last is the city's full
        /// size), each with its variants, of which one is kept; a variant holds the district's
        /// buildings, here none, as the art is a placeholder.
        /// </summary>
        private static GameObject CityEvolution
        {
            get
            {
                return Make("CityEvolution", go =>
                {
                    for (int i = 0; i < 7; i++)
                    {
                        Kit.Obj("Buildings", Kit.Obj("District " + i, go.transform).transform);
                    }
                });
            }
        }

        public static Follower Follower
        {
            get
            {
                return Make("Follower", go =>
                {
                    // A model for each of the follower's jobs, each with its animation.
                    FollowerModels models = go.GetComponent<FollowerModels>();
                    foreach (string job in new[] { "farmer", "miner", "lovemaker", "cannibal", "settler", "hunter", "warrior", "socialiser",
                        "spearFisher", "fishFeeder", "terraformer", "builder", "priest" })
                    {
                        Kit.Wire(models, job + "Prefab", Plain("Worker " + job, typeof(FollowerAnimation), typeof(WorkerSound)));
                    }
                    // The frustration balloon is hidden until a need frustrates the follower.
                    GameObject frustration = Kit.Obj("frustrationUI", go.transform);
                    frustration.SetActive(false);
                    Kit.Wire(go.GetComponent<global::Follower>(), "frustrationUI", frustration.AddComponent<FollowerFrustrationUI>());
                    Pickable(go, FollowerLayer);
                }, typeof(BoxCollider), typeof(Sylatro.FollowerAgent), typeof(FollowerNeeds),
                    typeof(FollowerModels), typeof(FollowerAnimation), typeof(ThoughtCollection), typeof(global::Follower)).GetComponent<Follower>();
            }
        }

        public static Hut Hut
        {
            get { return Make("Hut", go => Pickable(go, HutLayer), typeof(global::Hut)).GetComponent<Hut>(); }
        }

        public static SimpleFollower SimpleFollower
        {
            get
            {
                return Make("SimpleFollower", go =>
                {
                    GameObject[] models = new GameObject[Enum.GetValues(typeof(SimpleFollower.Model)).Length];
                    foreach (SimpleFollower.Model model in Enum.GetValues(typeof(SimpleFollower.Model)))
                    {
                        models[(int)model] = SimpleFollowerModel(model);
                    }
                    Kit.Wire(go.GetComponent<global::SimpleFollower>(), "modelPrefabs", models);
                    Pickable(go, FollowerLayer);
                }, typeof(Sylatro.SimpleFollowerAgent), typeof(global::SimpleFollower)).GetComponent<SimpleFollower>();
            }
        }

        private static GameObject SimpleFollowerModel(SimpleFollower.Model model)
        {
            switch (model)
            {
                case global::SimpleFollower.Model.Cow:
                    // The trade cow: it moos as it sets out, and can be selected to show what it hauls.
                    return Make("Model " + model, go => Selectable(go, SelectPopup.Mode.TradeCow),
                        typeof(FollowerAnimation), typeof(AudioSource), typeof(AnimalSound), typeof(SpecificObject), typeof(CowDetails));
                case global::SimpleFollower.Model.Child:
                    return Make("Model " + model, go => Selectable(go, SelectPopup.Mode.Child),
                        typeof(FollowerAnimation), typeof(SpecificObject), typeof(Child));
                default:
                    return Make("Model " + model, null, typeof(FollowerAnimation));
            }
        }

        public static ConstructionSite ConstructionSite
        {
            get
            {
                // What stands on the site while it is built: selectable, as the hut site's is.
                return Make("ConstructionSite", go =>
                {
                    global::ConstructionSite site = go.GetComponent<global::ConstructionSite>();
                    foreach (string data in new[] { "farmData", "mineData", "cityData", "monumentData", "hutData", "migrateBoatData" })
                    {
                        object value = EngineHost.Read(site, data);
                        // The hut site tells what the city's locked huts wait for.
                        EngineHost.Wire(value, "prefab", data == "hutData" ? Make("HutSite", go => Selectable(go, SelectPopup.Mode.HutConstruction), typeof(SpecificObject))
                            : Plain("Site", typeof(SpecificObject)));
                        EngineHost.Wire(value, "decorationPrefabs", new List<GameObject> { Plain("Decoration") });
                        EngineHost.Wire(site, data, value);
                    }
                }, typeof(SpecificObject), typeof(global::ConstructionSite)).GetComponent<ConstructionSite>();
            }
        }

        public static QuickConstruction QuickConstruction
        {
            get { return Make<QuickConstruction>("QuickConstruction", typeof(global::QuickConstruction)); }
        }

        public static DeathHut DeathHut
        {
            get
            {
                // The icon over the place of death: an image with the death's tooltip.
                GameObject icon = Make("FollowerDeathIcon", go =>
                {
                    UnityEngine.UI.Image image = Kit.Image("Image", go.transform);
                    image.gameObject.AddComponent<Tooltip>();
                    Kit.Wire(go.GetComponent<DeathIconRemnant>(), "image", image);
                }, typeof(DeathIconRemnant));
                return Make("DeathHut", go => Kit.Wire(go.GetComponent<global::DeathHut>(), "followerDeathIconPrefab", icon),
                    typeof(global::DeathHut)).GetComponent<DeathHut>();
            }
        }

        public static Ore Ore
        {
            get { return Make("Ore", go => Selectable(go, SelectPopup.Mode.Ore), typeof(SpecificObject), typeof(global::Ore)).GetComponent<Ore>(); }
        }

        public static OreMesh OreMesh(string kind)
        {
            return Make<OreMesh>(kind + "OreMesh", typeof(global::OreMesh));
        }

        public static BerryBush BerryBush
        {
            get
            {
                // Its models: growing, grown with berries, grown without, withered.
                return Make("BerryBush", go =>
                {
                    Kit.Wire(go.GetComponent<global::BerryBush>(), "models",
                        new[] { Kit.Obj("Growing", go.transform), Kit.Obj("Berries", go.transform), Kit.Obj("Picked", go.transform), Kit.Obj("Withered", go.transform) });
                    Selectable(go, SelectPopup.Mode.Berries);
                }, typeof(SpecificObject), typeof(global::BerryBush)).GetComponent<BerryBush>();
            }
        }

        public static FishSchool FishSchool
        {
            get { return Make("FishSchool", go => Selectable(go, SelectPopup.Mode.FishSchools), typeof(SpecificObject), typeof(global::FishSchool)).GetComponent<FishSchool>(); }
        }

        /// <summary>
        /// An animal, and its young (the prefab it gives birth to), which gives birth to grown ones
        /// in turn: each refers to the other, as a prefab that referred to itself would point at
        /// its own copy once instantiated.
        /// </summary>
        public static T Animal<T>() where T : Animal
        {
            return Animal<T>(typeof(T).Name, typeof(T).Name + " young");
        }

        private static T Animal<T>(string name, string young) where T : Animal
        {
            return Make(name, go =>
            {
                T animal = go.GetComponent<T>();
                animal.aValues = Assets.Animal(typeof(T).Name);
                Kit.Wire(animal, "babyAnimalPrefab", Animal<T>(young, name).gameObject);
                Selectable(go, SelectPopup.Mode.Animal);
            }, typeof(Animator), typeof(Sylatro.AnimalAgent), typeof(SpecificObject), typeof(AnimalAnimation), typeof(T)).GetComponent<T>();
        }

        /// <summary>What a click on a farm picks; the farm sets itself on it.</summary>
        public static GameObject FarmSelectable
        {
            get { return Make("FarmSelectable", go => Selectable(go, SelectPopup.Mode.Farm), typeof(SpecificObject)); }
        }

        public static GameObject HarbourBuilding
        {
            get { return Make("HarbourBuilding", null, typeof(global::HarbourBuilding)); }
        }

        /// <summary>
        /// The building of an expertise: a model for each of its three tiers, shown as each is
        /// finished, and the notice that rises over it. Its tiers' metal costs are in values.txt.
        /// </summary>
        public static ExpertiseBuilding ExpertiseBuilding(ExpertiseType type)
        {
            return Make("ExpertiseBuilding " + type, go =>
            {
                global::ExpertiseBuilding building = go.GetComponent<global::ExpertiseBuilding>();
                building.expertiseType = type;
                Kit.Wire(building, "modelTiers", Tiers(go));
                Kit.Wire(building, "tweenNotification", Plain("TweenedNotification prefab", typeof(TweenedNotification)).GetComponent<TweenedNotification>());
                Pickable(go, SelectionLayer);
            }, typeof(AudioSource), typeof(global::ExpertiseBuilding)).GetComponent<ExpertiseBuilding>();
        }

        /// <summary>
        /// A monument of its type: an object for each of its three tiers, its monument sounds, and
        /// the resources that its second and third tiers ask (values.txt).
        /// </summary>
        public static GameObject Monument(MonumentType type)
        {
            return Make("Monument " + type, go =>
            {
                MonumentObject monument = go.GetComponent<MonumentObject>();
                monument.monumentTypeIndex = (int)type;
                Kit.Wire(monument, "tierObjects", Tiers(go));
                Type building = typeof(BuildingAudio).GetNestedType("Building", System.Reflection.BindingFlags.NonPublic);
                Kit.Wire(go.GetComponent<BuildingAudio>(), "buildingType", Enum.Parse(building, "Monument"));
                Pickable(go, SelectionLayer);
            }, typeof(AudioSource), typeof(BuildingAudio), typeof(MonumentObject));
        }

        // A building's models of its three tiers, none shown until a tier is built.
        private static GameObject[] Tiers(GameObject building)
        {
            GameObject[] tiers = new GameObject[3];
            for (int i = 0; i < tiers.Length; i++)
            {
                tiers[i] = Kit.Obj("Tier " + (i + 1), building.transform);
                tiers[i].SetActive(false);
            }
            return tiers;
        }

        private static readonly Dictionary<string, GameObject> madeUi = new Dictionary<string, GameObject>();

        /// <summary>A prefab of the UI, made once: a UI object that build fills; what it leaves unset is wired as the scene's are.</summary>
        public static GameObject Ui(string name, Action<GameObject> build)
        {
            GameObject prefab;
            if (!madeUi.TryGetValue(name, out prefab))
            {
                prefab = EngineHost.BuildAsset(() =>
                {
                    GameObject go = Kit.UiObj(name, null);
                    build(go);
                    Kit.AutoWire(go);
                    return go;
                });
                madeUi[name] = prefab;
            }
            return prefab;
        }

        public static GameObject Plain(string name, params Type[] components)
        {
            return Make(name, null, components);
        }
    }
}
