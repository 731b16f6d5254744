/*
 * Shows the end-of-level screen with a localized title chosen for the score, an animated star
 * count and a close button whose label depends on whether the level was won or lost. OnInit must
 * run first, because it binds the scene children that every other method uses. Pressing the button
 * is passed on as OnClosePressed, and enabling or disabling the view reports the window state
 * through the view model's EndScreenWindowSwitched.
 */
using Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Unity.Components.Events;
using Unity.Components.UI;
using Unity.Components;
using App.Controllers;

namespace App.Views.Meta
{
    public class EndGameView : BasicView
    {
        [SceneBind("Button", true)]
        TargetedUI _button;
        [SceneBind("TitleText")]
        Text _titleText;
        [SceneBind("Button/ButtonText")]
        Text _buttonText;

        [SceneBind("HelmetUI/Stars", true, recursive: true)]
        StarsView _stars;

        public WeakEvent OnClosePressed = new WeakEvent();

        protected override void OnInit()
        {
            // Binding runs before _stars.Init and the listener, since both use fields this call
            // fills.
            SceneBindContainer.BindObjects(this, transform);
            _stars.Init();
            _button.OnActivated.AddListener(OnButtonActivated);
        }

        private void OnButtonActivated(TargetedUI sender)
        {
            OnClosePressed.Invoke();
        }

        protected override void OnACEnabled()
        {
            _stars.Enable();
            ActiveComponent._viewModel.EndScreenWindowSwitched.Invoke(true);
        }

        protected override void OnACDisabled()
        {
            _stars.Disable();
            ActiveComponent._viewModel.EndScreenWindowSwitched.Invoke(false);
        }

        public void UpdateData(int score, bool win)
        {
            // The static data returns a resource key rather than display text, so the next line
            // turns it into the localized string.
            var titleText = ActiveComponent._staticData.GetRandomStarText(score);
            titleText = TextResources.GetString(titleText);
            _titleText.text = titleText;
            _stars.ShowStarsWithAnimation(score);
            if (win)
            {
                _buttonText.text = TextResources.GetString("EndScreenButtonText_Win");
            }
            else
            {
                _buttonText.text = TextResources.GetString("EndScreenButtonText_Fail");
            }
        }
    }
}
