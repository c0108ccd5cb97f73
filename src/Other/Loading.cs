using UnityEngine;

namespace Other
{
    /// <summary>
    /// Loading indicator shown while a video ad is on its way.
    /// </summary>
    public class Loading : MonoBehaviour
    {
        public void Run()
        {
            gameObject.SetActive(true);
        }

        public void Stop()
        {
            gameObject.SetActive(false);
        }
    }
}
