/*
 * Shows a race countdown with images for 3, 2, 1 and Go, each paired with an effect image. All of
 * them are hidden on enable and on disable. Play runs the "CountDownFull" animation on the
 * attached Animator and finishes when that animation does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views.Racing
{
    public class RacingCountdownView : BasicView
    {
        [SceneBind("ImageFX1")] private Image _fx1;
        [SceneBind("ImageFX2")] private Image _fx2;
        [SceneBind("Image1")] private Image _i1;
        [SceneBind("Image2")] private Image _i2;
        [SceneBind("Image3")] private Image _i3;
        [SceneBind("ImageGo")] private Image _igo;

        /// <summary>
        /// Each entry pairs a number image with its effect image; the three numbers share _fx1,
        /// while Go uses _fx2.
        /// </summary>
        private List<Image[]> _items = new List<Image[]>();
        private Animator _anim;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this, transform);
            _anim = GetComponent<Animator>();
            _items.Add(new[] {_i1, _fx1});
            _items.Add(new[] {_i2, _fx1});
            _items.Add(new[] {_i3, _fx1});
            _items.Add(new[] {_igo, _fx2});
            
        }

        protected override void OnACEnabled()
        {
            SwitchImages(false);
        }

        protected override void OnACDisabled()
        {
            SwitchImages(false);
        }

        private void SwitchImages(bool enabled)
        {
            foreach (var item in _items)
            {
                foreach (var i in item)
                {
                    i.gameObject.SetActive(enabled);
                }
            }
        }

        public IEnumerator Play()
        {
            // Play needs OnInit to have run, since _anim is set there.
            yield return StartCoroutine(_anim.WaitForAnimation("CountDownFull"));
        }
    }
}
