using UnityEngine;

namespace Construct.Model
{
    public class WoodChop : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _chops;
        [SerializeField] private ParticleSystem _chops2;

        private bool _play;
        private GameObject _building;

        public void Show(Vector3 pos)
        {
            transform.position = pos;

            _chops.gameObject.SetActive(true);
            _chops2.gameObject.SetActive(true);
            // Only the first system is started here; the second is only activated.
            _chops.Play(true); 
            _play = true;
        }

        /// <summary>
        /// Only the first object tagged BuildFoundation is toggled; with none, nothing happens.
        /// The object is kept once found, since a hidden object is no longer found by its tag.
        /// </summary>
        public void ShowConstructions(bool show)
        {
            if (_building == null)
                _building = GameObject.FindGameObjectWithTag("BuildFoundation");

            if (_building != null)
            {
                _building.SetActive(show);
            }
        }

        private void Update()
        {
           
        }
    }
}
