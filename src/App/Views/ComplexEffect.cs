/*
 * Base for multi-step presentations that drive the shared carousel and cut scene. Init wires the
 * carousel's interruption and end-of-pass events to the two overridable hooks and must run before
 * Play, which here only stores the completion callback. OnDestroy unhooks both, so a destroyed
 * effect stops receiving carousel events.
 */
using Unity.Components.Events;
using UnityEngine;

namespace App.Views
{
    public class ComplexEffect : ActiveComponent
    {
        protected CarouselView _carousel;
        protected CutSceneView _cutScene;
        protected System.Action<bool> _callback;

        public void Init(CarouselView carousel, CutSceneView cutScene)
        {
            base.Init();
            _carousel = carousel;
            _cutScene = cutScene;
            _carousel.OnInterrupted.AddListener(OnCarouselDone);
            _carousel.OnCycleDone.AddListener(OnCarouselCycleDone);
        }

        public virtual void Play(System.Action<bool> callback)
        {
            // Subclasses call this first, so _callback is set before anything they start can
            // finish and invoke it.
            _callback = callback;
        }

        protected virtual void OnCarouselCycleDone()
        {
        }

        protected virtual void OnCarouselDone()
        {
        }

        protected virtual void OnDestroy()
        {
            _carousel.OnInterrupted.RemoveListener(OnCarouselDone);
            _carousel.OnCycleDone.RemoveListener(OnCarouselCycleDone);
        }
    }
}
