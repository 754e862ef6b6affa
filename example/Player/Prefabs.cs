using UnityEngine;

namespace Player
{
    /// <summary>
    /// The prefabs that the code instantiates, each built once with the components and references
    /// the code uses; their art is a blank placeholder.
    /// </summary>
    public static class Prefabs
    {
        private static GameObject island;
        private static City city;
        private static Follower follower;
        private static Hut hut;

        public static void Reset()
        {
            island = null;
            city = null;
            follower = null;
            hut = null;
        }

        public static GameObject Island
        {
            get
            {
                return island ?? (island = EngineHost.BuildAsset(() =>
                {
                    GameObject go = Kit.Obj("Island");
                    IslandGenerator generator = go.AddComponent<IslandGenerator>();
                    generator.parent = go.transform;
                    go.AddComponent<VolcanoGenerator>();
                    go.AddComponent<NewWater>();
                    go.AddComponent<WaterGenerator>();
                    go.AddComponent<IslandFishManager>();
                    go.AddComponent<CoastGrid>();
                    global::Island island = go.AddComponent<global::Island>();
                    Kit.Wire(island, "colors", go.AddComponent<Colors>());
                    Kit.AutoWire(go);
                    return go;
                }));
            }
        }

        public static City City
        {
            get
            {
                return city ?? (city = EngineHost.BuildAsset(() =>
                {
                    GameObject go = Kit.Obj("City");
                    return go.AddComponent<global::City>();
                }));
            }
        }

        public static Follower Follower
        {
            get
            {
                return follower ?? (follower = EngineHost.BuildAsset(() =>
                {
                    GameObject go = Kit.Obj("Follower");
                    return go.AddComponent<global::Follower>();
                }));
            }
        }

        public static Hut Hut
        {
            get
            {
                return hut ?? (hut = EngineHost.BuildAsset(() =>
                {
                    GameObject go = Kit.Obj("Hut");
                    return go.AddComponent<global::Hut>();
                }));
            }
        }
    }
}
