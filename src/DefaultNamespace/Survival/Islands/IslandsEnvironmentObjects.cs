/*
 * Holds the island config as it is deserialized from JSON: a shared trash list with probabilities,
 * a shared enemy list, and one IslandPlaces row per island type with its allowed containers and
 * place limits. The per-type getters look the row up through Places on every call. A type with no
 * row gives null there, so those getters then throw a NullReferenceException.
 */
using System;
using System.Collections.Generic;
using DefaultNamespace.Survival.Islands.Data;
using Survival.Controllers;

namespace DefaultNamespace.Survival.Islands
{
    /// <summary>
    /// What islands may hold: trash and enemies for all, and containers and places per island type.
    /// Read from Data/IslandsEnvironmentObjects.json.
    /// </summary>
    [Serializable]
    public class IslandsEnvironmentObjects
    {
        public List<Trashes> Trash = new List<Trashes>();
        public List<Enemy> Enemies = new List<Enemy>();
        public List<IslandPlaces> Islands = new List<IslandPlaces>();

        [Serializable]
        public class Trashes
        {
            public string Uid;
            public int Probability;
        }

        [Serializable]
        public class IslandPlaces
        {
            public IslandTypes Type;
            public List<DropContainerManager.Container> DropContainers;
            public int MaxDropPlaces;
            public int MaxEnemiesPlaces;
            public int MaxTrashPlaces;
        }

        /// <summary>
        /// Hands back the field itself, not a copy, so a caller's changes reach the config.
        /// </summary>
        public List<Trashes> GetAvailableTrash() => Trash;
        public List<Enemy> GetAvailableEnemies() => Enemies;
        public List<DropContainerManager.Container> GetAvailableDropContainers(IslandTypes type) => Places(type).DropContainers;
        public int GetMaxDropPlacesForIsland(IslandTypes type) => Places(type).MaxDropPlaces;
        public int GetMaxEnemiesPlacesForIsland(IslandTypes type) => Places(type).MaxEnemiesPlaces;
        public int GetMaxTrashPlacesForIsland(IslandTypes type) => Places(type).MaxTrashPlaces;

        /// <summary>
        /// Linear search that takes the first row whose Type matches; any later row with the same
        /// type is never read.
        /// </summary>
        private IslandPlaces Places(IslandTypes type) => Islands.Find(island => island.Type == type);
    }
}
