/*
 * Steps through a list of slide names, loading each as a sprite from the Carousel resources folder
 * and animating it in through a second image, with an optional page counter. Init supplies the UI
 * pieces, the view model and a callback, and must come before Play; Play resets the index and
 * starts Show. Show reports each drawn slide to the view model and waits until the view model
 * allows a transition. It then holds for a short delay, or a long one on the last slide of a
 * cycled list, before advancing. At the end of each pass the callback fires, and a non-cycled list
 * stops there.
 */
using System.Collections;
using App.Controllers;
using App.Models;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views
{
    public class CarouselPlayer : MonoBehaviour
    {
        private const float ITEM_OFFSET_TIME = 0.2f;
        /// <summary>
        /// Seconds held after the last slide of a cycled list before wrapping; every other slide
        /// waits ITEM_OFFSET_TIME.
        /// </summary>
        private const float CYCLE_OFFSET_TIME = 30f;
        private float _lastTime;
        private int _index;
        private string[] _items;

        private Image _activeImage;
        private Image _fakeImage;
        private Text _text;
        private Image _textBack;
        private Animator _anim;
        private ViewModel _viewModel;
        private System.Action _cycleDoneCallback;
        private bool _isCycled;

        public void Init(Image activeImage, Image fakeImage, Text text, Image textBack, ViewModel viewModel, Animator anim, System.Action cycleDoneCallback)
        {
            _activeImage = activeImage;
            _fakeImage = fakeImage;
            _text = text;
            _textBack = textBack;
            _viewModel = viewModel;
            _anim = anim;
            _cycleDoneCallback = cycleDoneCallback;
        }
        
        public void Play(string[] items, bool showPageNumbers, bool isCycled)
        {
            _isCycled = isCycled;
            _items = items;
            _text.text = string.Empty;
            _index = 0;
            SwitchText(showPageNumbers);
            // An active image with no sprite stays hidden until OnImageHovered copies a slide onto
            // it.
            if (_activeImage.sprite == null)
            {
                _activeImage.enabled = false;
            }
            _fakeImage.enabled = false;
            // A list still cycling is stopped first, so only one Show loop runs on the shared index.
            StopAllCoroutines();
            StartCoroutine(Show());
        }
        
        private void SwitchText(bool enabled)
        {
            _textBack.enabled = enabled;
            _text.enabled = enabled;
        }

        private Sprite GetSprite(string item)
        {
            if (item == null) {
                return null;
            }
            // Names are lower-cased before loading, so "Intro1" loads Carousel/intro1; a missing
            // resource gives a null sprite.
            return UnityEngine.Resources.Load<Sprite>("Carousel/" + item.ToLowerInvariant());
        }

        private string GetCurrentText()
        {
            // One-based page label, e.g. index 2 of 5 slides gives 3/5.
            return string.Format("{0}/{1}", _index + 1, _items.Length);
        }
        
        /// <summary>
        /// Copies the sprite last placed on the fake image by ChangeItem onto the active image and
        /// shows it.
        /// </summary>
        public void OnImageHovered()
        {
            _activeImage.sprite = _fakeImage.sprite;
            _activeImage.enabled = true;
        }
        
        private IEnumerator ChangeItem(Sprite sprite)
        {
            _fakeImage.sprite = sprite;
            _text.text = GetCurrentText();
            _fakeImage.enabled = true; 
            yield return StartCoroutine(_anim.WaitForAnimation("Carousel"));
        }
        
        public IEnumerator Show()
        {
            // Runs until this component is disabled, a non-cycled list ends or Play starts another
            // list; an empty list fails on the first read.
            while (enabled) {
                var item = _items[_index];
                yield return StartCoroutine(ChangeItem(GetSprite(item))); 
                Unity.Components.Logs.Log.Debug("carousel player #{0}: {1}", GetInstanceID(), item);
                _viewModel.CarouselItemDrawed.Invoke(item);
                // The drawn slide is held here as long as the view model forbids a transition; the
                // timed delay only starts afterwards.
                while (!_viewModel.IsTransitionAllowed)
                {
                    yield return new WaitForEndOfFrame();
                }
                _lastTime = Time.time;
                // E.g. a cycled 4-slide list waits 0.2 s after slides 1 to 3 and 30 s after slide
                // 4 before wrapping back to slide 1.
                var last = _index == _items.Length - 1;
                var offset = ITEM_OFFSET_TIME;
                if (last && _isCycled)
                {
                    offset = CYCLE_OFFSET_TIME;
                }
                while(Time.time < _lastTime + offset)
                {
                    yield return new WaitForEndOfFrame();
                }
                if (last)
                {
                    // In a cycled list the callback runs at the end of every pass, not only the
                    // first.
                    Unity.Components.Events.EventHelper.Invoke(_cycleDoneCallback);
                    if (!_isCycled)
                    {
                        break;
                    }
                }
                // The modulo wraps the last index back to 0, which only a cycled list reaches.
                _index = (_index + 1) % _items.Length;
            }
        }
    }
}
