using UnityEngine;

namespace DefaultNamespace.Survival.Islands.View
{
    /// <summary>
    /// The boat that carries the player to an island.
    /// </summary>
    public class Boat : MonoBehaviour
    {
        public float Speed = 10;
    }
}
