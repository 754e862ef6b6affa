using System;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// What the world's cities grow into: a building for each expertise (ExpertiseValues, which
    /// every city reads) and the monument library, with a monument of each type.
    /// </summary>
    public static class WorldCities
    {
        public static void Build()
        {
            Assets.Get<ExpertiseValues>().buildingPrefabs = Enum.GetValues(typeof(ExpertiseType)).Cast<ExpertiseType>()
                .Where(type => type != ExpertiseType.None).Select(Prefabs.ExpertiseBuilding).ToArray();
            MonumentLibrary library = Kit.Add<MonumentLibrary>("MonumentLibrary");
            Kit.Wire(library, "monumentPrefabs", Enum.GetValues(typeof(MonumentType)).Cast<MonumentType>().Select(Prefabs.Monument).ToArray());
        }
    }
}
