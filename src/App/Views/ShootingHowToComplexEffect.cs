/*
 * Pauses racing while the shooting how-to carousel plays. After its first full pass it hides the
 * carousel, resumes racing and reports completion with true.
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
    public class ShootingHowToComplexEffect : ComplexEffect
    {
        public override void Play(System.Action<bool> callback)
        {
            base.Play(callback);
            _carousel.Enable();
            _carousel.Play(CarouselType.ShootingHowTo);
            _viewModel.RacingPauseRequest.Invoke(true);
        }

        protected override void OnCarouselCycleDone()
        {
            _carousel.Disable();
            _viewModel.RacingPauseRequest.Invoke(false);
            EventHelper.Invoke(_callback, true);
        }
    }
}
