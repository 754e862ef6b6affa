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
                    go.AddComponent<IslandGenerator>();
                    go.AddComponent<global::Island>();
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
