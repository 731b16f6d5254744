/*
 * Runs the difficulty menu. Each of the four levels has a label, a button and a star display.
 * Redraw fills the labels from localized text and enables a button only where Logic reports the
 * level available. It shows each level's stars from the persistent star history. Pressing an
 * enabled button raises Selected with that level. Enabling and disabling report the menu's
 * visibility through StartMenuWindowSwitched.
 */
using System.Collections.Generic;
using App.Controllers;
using App.Data;
using App.Models;
using Localization;
using Unity.Components;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Utils;
using UnityEngine;
using UnityEngine.UI;
using Log = Unity.Components.Logs.Log;

namespace App.Views.StartMenu
{
    public class StartMenuView : BasicView
    {
        /// <summary>
        /// Subscribers receive the level the player picked.
        /// </summary>
        public WeakEvent<Complexity> Selected = new WeakEvent<Complexity>();

        [SceneBind("EasyText")] private Text _easyText;
        [SceneBind("NormalText")] private Text _normalText;
        [SceneBind("HardText")] private Text _hardText;
        [SceneBind("ExpertText")] private Text _expertText;
        [SceneBind("EasyButton", true)] private TargetedUI EasyRadioOn;
        [SceneBind("EasyStars", true)] private StarsView EasyStars;
        [SceneBind("NormalButton", true)] private TargetedUI MediumRadioOn;
        [SceneBind("NormalStars", true)] private StarsView MediumStars;
        [SceneBind("HardButton", true)] private TargetedUI HardRadioOn;
        [SceneBind("HardStars", true)] private StarsView HardStars;
        [SceneBind("ExpertButton", true)] private TargetedUI ExtremeRadioOn;
        [SceneBind("ExpertStars", true)] private StarsView ExpertStars;

        /// <summary>
        /// Maps each level to its star display so Init and Redraw can loop over them.
        /// </summary>
        private Dictionary<Complexity, StarsView> _m2v = new Dictionary<Complexity, StarsView>();

        public void Init()
        {
            SceneBindContainer.BindObjects(this, transform);
            base.Init();
            // Dictionary.Add throws on a repeated key, so a second Init call throws
            // ArgumentException.
            _m2v.Add(Complexity.Easy, EasyStars);
            _m2v.Add(Complexity.Medium, MediumStars);
            _m2v.Add(Complexity.Hard, HardStars);
            _m2v.Add(Complexity.Extreme, ExpertStars);
            foreach (var v in _m2v)
            {
                v.Value.Init();
            }
            Redraw();
        }

        protected override void OnACEnabled()
        {
            _viewModel.StartMenuWindowSwitched.Invoke(true);
            base.OnACEnabled();
        }

        protected override void OnACDisabled()
        {
            _viewModel.StartMenuWindowSwitched.Invoke(false);
            base.OnACDisabled();
        }

        private string GetComplexityName(Complexity c)
        {
            // The key joins the enum name with a suffix: Complexity.Hard looks up
            // "Hard_complexity".
            return TextResources.GetString(c + "_complexity");
        }

        public void Redraw()
        {
            _easyText.text = GetComplexityName(Complexity.Easy);
            _normalText.text = GetComplexityName(Complexity.Medium);
            _hardText.text = GetComplexityName(Complexity.Hard);
            _expertText.text = GetComplexityName(Complexity.Extreme);
            if (Logic.IsComplexityAvailable(_model, Complexity.Extreme, _staticData))
            {
                ExtremeRadioOn.EnableUI();
                // Removing before adding keeps repeated Redraw calls from stacking handlers on the
                // button.
                ExtremeRadioOn.OnActivated.RemoveListener(OnExtremePress);
                ExtremeRadioOn.OnActivated.AddListener(OnExtremePress);
            }
            else
            {
                // Disabling the button leaves any handler added by an earlier Redraw attached.
                ExtremeRadioOn.DisableUI();
            }
            if (Logic.IsComplexityAvailable(_model, Complexity.Hard, _staticData))
            {
                HardRadioOn.EnableUI();
                HardRadioOn.OnActivated.RemoveListener(OnHardPress);
                HardRadioOn.OnActivated.AddListener(OnHardPress);
            }
            else
            {
                HardRadioOn.DisableUI();
            }
            if (Logic.IsComplexityAvailable(_model, Complexity.Medium, _staticData))
            {
                MediumRadioOn.EnableUI();
                MediumRadioOn.OnActivated.RemoveListener(OnMediumPress);
                MediumRadioOn.OnActivated.AddListener(OnMediumPress);
            }
            else
            {
                MediumRadioOn.DisableUI();
            }
            if (Logic.IsComplexityAvailable(_model, Complexity.Easy, _staticData))
            {
                EasyRadioOn.EnableUI();
                EasyRadioOn.OnActivated.RemoveListener(OnEasyPress);
                EasyRadioOn.OnActivated.AddListener(OnEasyPress);
            }
            else
            {
                EasyRadioOn.DisableUI();
            }

            // Each level's stars are read from StarsHistory by the same key used in _m2v.
            foreach (var v in _m2v)
            {
                v.Value.ShowStars(_model.PersistentModel.StarsHistory[v.Key]);
            }
        }

        public void OnExtremePress(TargetedUI s)
        {
            Log.Debug("start menu: tutor mode press");
            Selected.Invoke(Complexity.Extreme);
        }

        public void OnEasyPress(TargetedUI s)
        {
            Log.Debug("start menu: easy mode press");
            Selected.Invoke(Complexity.Easy);
        }

        public void OnMediumPress(TargetedUI s)
        {
            Log.Debug("start menu: medium mode press");
            Selected.Invoke(Complexity.Medium);
        }

        public void OnHardPress(TargetedUI s)
        {
            Log.Debug("start menu: hard mode press");
            Selected.Invoke(Complexity.Hard);
        }
    }
}
