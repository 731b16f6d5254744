/*
 * Skips the carousel and hands the completion callback straight to the defeat cut scene, so the
 * end of that cut scene reports back to whoever started the effect.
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
    public class DefeatCutSceneComplexEffect : ComplexEffect
    {
        public override void Play(System.Action<bool> callback)
        {
            base.Play(callback);
            _cutScene.Play(CutScene.Defeat, _callback);
        }
    }
}
