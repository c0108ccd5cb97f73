using Acme.Resources;
using ResourceFolder = Acme.Resources.ResourceFolder;
using UnityEngine;

namespace Construct.Model
{
    public class WoodChop : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _chops;
        [SerializeField] private ParticleSystem _chops2;

        private bool _play;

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
        /// </summary>
        public void ShowConstructions(bool show)
        {
            GameObject building = GameObject.FindGameObjectWithTag("BuildFoundation");

            if (building != null)
            {
                building.SetActive(show);
            }
        }

        private void Update()
        {
           
        }
    }
}
