/*
 * Shows the normal outro carousel until its start button is used, then hides it and reports
 * completion with true; end-of-pass events are ignored.
 */
using App.Data;
using App.Models;
using UnityEngine;

using Unity.Components.Scene;
using Unity.Components.Events;
using Unity.Components.SoundsManager;
using App.Controllers;


namespace App.Views
{
    public class OutroComplexEffect : ComplexEffect
    {
        public override void Play(System.Action<bool> callback)
        {
            base.Play(callback);
            _carousel.Enable();
            _carousel.Play(CarouselType.OutroNormal);
        }

        protected override void OnCarouselDone()
        {
            _carousel.Disable();
            EventHelper.Invoke(_callback, true);
        }
    }
}
