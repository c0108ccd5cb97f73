/*
 * Serializable save record of one island: its type, Index, distance, world position, the
 * containers, enemies and trash on it, and its availability and timer id. The constructor fills
 * only the first four; the three lists stay null until assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DefaultNamespace.Survival.Islands.Data
{
    /// <summary>
    /// What is saved of one island.
    /// </summary>
    [Serializable]
    public class IslandModel
    {
        public IslandTypes IslandType;
        public Index Index;
        public float Distance;
        public Vector3 Position;
        public List<DropContainersForIsland> Containers;
        public List<Enemy> Enemies;
        public List<TrashForIsland> Trash;
        public bool Available;
        public int TimerId;

        public IslandModel(IslandTypes islandType, Index index, float distance, Vector3 position)
        {
            IslandType = islandType;
            Index = index;
            Distance = distance;
            Position = position;
        }

        /// <summary>
        /// Built from Index each time, so Index(1, 2) gives "1.2".
        /// </summary>
        public string id => Index.GetUid();
    }
}
