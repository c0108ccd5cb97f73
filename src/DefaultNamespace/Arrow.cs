/*
 * Places a UI arrow on one edge of a target RectTransform, chosen by the orientation field. The
 * check box in the inspector repositions it once on demand.
 */
using UnityEngine;

namespace DefaultNamespace
{
    public class Arrow : MonoBehaviour
    {
        [SerializeField] private RectTransform _parent;
        [SerializeField] private Orientation _orientation;
        [SerializeField] private bool _refresh;

        private void Update()
        {
            // The flag works like a one-shot inspector button: it is cleared before calling Show,
            // so the arrow is repositioned once per toggle.
            if (_refresh)
            {
                _refresh = false;
                Show();
            }
        }

        public void Show()
        {
            if (_parent != null)
            {
                // The factor points from the edge back toward the center. Right gives x = -1, so
                // the arrow moves +half width. For a parent at (100,50) with size (40,20), Right
                // yields (120,50), Up yields (100,60), and any other orientation stays at the
                // center.
                Vector3 factor = new Vector3(_orientation == Orientation.Right ? -1 :
                        _orientation == Orientation.Left ? 1 : 0,
                    _orientation == Orientation.Up ? -1 :
                        _orientation == Orientation.Down ? 1 : 0, 0);

                var rectSelf = GetComponent<RectTransform>();
                var size = _parent.sizeDelta;
                rectSelf.position = _parent.position - new Vector3(size.x * 0.5f * factor.x, size.y * 0.5f * factor.y, 0);
            }
        }
    }
}
