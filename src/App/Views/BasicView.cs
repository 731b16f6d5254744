/*
 * Base view that ties enabling and disabling to both the GameObject and its Canvas, caching the
 * Canvas in Init before the base initialisation runs. Switch toggles between Enable and Disable
 * according to IsEnabled.
 */
using UnityEngine;
using App.Controllers;

namespace App.Views
{
    public class BasicView : ActiveComponent
    {
        protected Canvas _canvas;

        public override void Init()
        {
            _canvas = gameObject.GetComponent<Canvas>();
            base.Init();
        }

        public override void Enable()
        {
            SetActive(gameObject, _canvas, true);
            base.Enable();
        }

        public override void Disable()
        {
            SetActive(gameObject, _canvas, false);
            base.Disable();
        }
        
        /// <summary>
        /// The static overloads look up the Canvas on the given root at every call, so they work
        /// for objects that are not a BasicView.
        /// </summary>
        public static void SetActive(Transform root, bool enabled)
        {
            SetActive(root.gameObject, enabled);
        }
        
        public static void SetActive(GameObject root, bool enabled)
        {
            SetActive(root, root.GetComponent<Canvas>(), enabled);
        }

        public virtual void Switch()
        {
            if (IsEnabled)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
    }
}
