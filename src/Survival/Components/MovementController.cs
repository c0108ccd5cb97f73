/*
 * MonoBehaviour for the raft; its position is read from its transform.
 */
using UnityEngine;

namespace Survival.Components
{
    /// <summary>
    /// The raft.
    /// </summary>
    public class MovementController : MonoBehaviour
    {
        public Vector3 GetPosition()
        {
            return transform.position;
        }
    }
}
