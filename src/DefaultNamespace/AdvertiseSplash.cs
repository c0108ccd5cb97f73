/*
 * A full-screen splash that covers the UI while an interstitial plays. Show attaches it to the HUD
 * or a canvas, and Hide parks it under the Zenject project context. Because the object survives
 * scene loads, the same splash can be reused in every scene.
 */
using Acme.Gui;
using UnityEngine;
using Zenject;

namespace DefaultNamespace
{
    public class AdvertiseSplash : MonoBehaviour
    {
        private bool _show;

        private void Start()
        {
            DontDestroyOnLoad(this);
        }

        public void Show()
        {
            SetParent();
            gameObject.SetActive(true);
            _show = true;
            Debug.Log("************* SHOW SPLASH ***************");
        }

        /// <summary>
        /// Prefers the HUD controller, falls back to any Canvas, and keeps the current parent if
        /// neither exists. Making it the last sibling draws it above its siblings, and the reset
        /// scale and position undo any offset from the previous parent.
        /// </summary>
        private void SetParent()
        {
            var root = transform.parent;
            var ui = FindObjectOfType<UIHudController>();

            if (ui == null)
            {
                var canvas= FindObjectOfType<Canvas>();
                if (canvas != null)
                    root = canvas.transform;
            }
            else
            {
                root = ui.transform;
            }
            
            transform.parent = root;
            transform.SetAsLastSibling();
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Moving it under ProjectContext, which persists across scenes, keeps the splash alive
        /// when the current scene's canvas is unloaded.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            _show = false;

            var context = FindObjectOfType<ProjectContext>();

            if (context != null)
                transform.parent = context.transform;

            Debug.Log("************* HIDE SPLASH ***************");
        }

        /// <summary>
        /// Returning to the app while the splash is shown hides it without waiting for the ad's
        /// result callback.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus && _show)
                Hide();
        }
    }
}
