/*
 * A scene component that holds one serialized Section and exposes its Uid and Element, so the
 * object can be looked up by that data.
 */
using UnityEngine;

namespace Construct.Model
{
    public class ConstructionInstance : MonoBehaviour
    {
        [SerializeField] private Section _section;

        public string Uid => _section.Uid;
        public string Element => _section.Element;
        public Section Section => _section;

        /// <summary>
        /// Returns this so a freshly created instance can be assigned and used in one expression.
        /// </summary>
        public ConstructionInstance Set(Section section)
        {
            _section = section;
            return this;
        }

        /// <summary>
        /// Destroys the whole GameObject, not only this component.
        /// </summary>
        public void Destory()
        {
            Destroy(gameObject);
        }
    }
}
