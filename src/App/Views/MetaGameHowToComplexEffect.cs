/*
 * Shows the meta-game how-to carousel and, at the end of its first full pass, hides it and reports
 * completion with true.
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
    public class MetaGameHowToComplexEffect : ComplexEffect
    {
        public override void Play(System.Action<bool> callback)
        {
            base.Play(callback);
            _carousel.Enable();
            _carousel.Play(CarouselType.MetaGameHowTo);
        }

        protected override void OnCarouselCycleDone()
        {
            _carousel.Disable();
            EventHelper.Invoke(_callback, true);
        }
    }
}
