using DefaultNamespace.Survival.Islands.Data;
using UnityEngine;
using Zenject;

namespace DefaultNamespace.Survival.Islands
{
    /// <summary>
    /// One island: its model and its object in the scene, with the marker that points at it.
    /// </summary>
    public class IslandManager
    {
        [Inject] private IslandSwimSaver _swimSaver;

        private IslandModel _model;
        private GameObject _island;
        private GameObject _marker;

        /// <summary>
        /// The island's collider keeps new islands at a distance (see IslandsFabric).
        /// </summary>
        public void CreateIsland(IslandModel model, Transform parent)
        {
            _model = model;
            _island = new GameObject(model.id);
            _island.transform.parent = parent;
            _island.transform.position = model.Position;
            _island.AddComponent<Collider>();
            _marker = new GameObject("Marker");
            _marker.transform.parent = _island.transform;
            _marker.transform.localPosition = Vector3.zero;
        }

        public IslandModel GetModel() => _model;

        public void SetAvailable(bool available)
        {
            _model.Available = available;
        }

        public void DestroyIsland()
        {
            Object.Destroy(_island);
        }

        public void ShowMarker(bool show)
        {
            _marker.SetActive(show);
        }

        /// <summary>
        /// Adds a marker on the island that leads back to the raft.
        /// </summary>
        public void CreateBoatMarker()
        {
            new GameObject("BoatMarker").transform.parent = _island.transform;
        }

        public void StartMovingToIsland()
        {
            _swimSaver.Save(_model.id, _model.Distance);
        }

        /// <summary>
        /// Lands on the island: the voyage is over.
        /// </summary>
        public void StartScene()
        {
            _swimSaver.Delete();
        }
    }
}
