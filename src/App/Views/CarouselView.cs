/*
 * Plays one configured carousel at a time through a CarouselPlayer it creates on its own
 * GameObject. Play looks up the item for a carousel type, locks this view and tells the view model
 * the carousel is on and whether it is interactible. PlayInner then replaces any earlier player
 * after one frame and starts the slides. OnCycleDone relays the player's end-of-pass callback, and
 * OnInterrupted fires when the start button is activated. Disabling the view destroys the player,
 * clears and hides the images and text, hides the button and releases the lock if this view holds
 * it.
 */
using System;
using System.Collections;
using App.Controllers;
using App.Data;
using Localization;
using UnityEngine;
using UnityEngine.UI;
using Unity.Components.Events;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;

namespace App.Views
{
    public class CarouselView : SingleView
    {
        public WeakEvent OnCycleDone = new WeakEvent();
        public WeakEvent OnInterrupted = new WeakEvent();

        [SceneBind("Image0")]
        private Image _activeImage;
        [SceneBind("Image1")]
        private Image _fakeImage;
        [SceneBind("TextBack")]
        private Image _textBack;
        [SceneBind("Text")]
        private Text _text;
        [SceneBind("StartButton", true)] 
        private TargetedUI _startButton;
        [SceneBind("StartButton/StartText")]
        private Text _buttonText;
        
        [SceneBind]
        private Animator _anim;
        
        private CarouselItem _item;
        private CarouselPlayer _player;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this, transform);
            base.OnInit();
            _startButton.OnActivated.AddListener(OnActivated);
            SetActive(_startButton.gameObject, false);
            _textBack.enabled = false;
            _text.enabled = false;
        }
        
        private void OnActivated(TargetedUI sender)
        {
            Sound.PlayUI(SoundConfig.Click);
            OnInterrupted.Invoke();
        }
        
        protected override void OnACDisabled()
        {
            // Only the holder clears the lock, so a lock taken by another view is left in place.
            if (Locked == this)
            {
                Locked = null;
            }
            // If no item has been played yet, interactibility is reported as false.
            _viewModel.CarouselSwitched.Invoke(false, _item != null ? Logic.IsCarouselItemInteractible(_item) : false);
            DestroyPlayerIfExist();
            _activeImage.enabled = false;
            _fakeImage.enabled = false;
            _textBack.enabled = false;
            _text.enabled = false;
            SetActive(_startButton.gameObject, false);
            _fakeImage.sprite = null;
            _activeImage.sprite = null;
            base.OnACDisabled();
        }

        public void Play(CarouselType type)
        {
            Locked = this;
            _item = _staticData.GetCarouselItem(type);
            _viewModel.CarouselSwitched.Invoke(true, Logic.IsCarouselItemInteractible(_item));
            Play(_item);
        }

        private void DestroyPlayerIfExist()
        {
            if (_player != null)
            {
                Destroy(_player);
                _player = null;
            }
        }

        private void Play(CarouselItem item)
        {
            StartCoroutine(PlayInner(item));
        }
        
        private IEnumerator PlayInner(CarouselItem item)
        {
            DestroyPlayerIfExist();
            // Destroy takes effect at the end of the frame, so waiting one frame lets the old
            // player go before the new one is attached to the same object.
            yield return new WaitForEndOfFrame();
            _player = Scene.Create<CarouselPlayer>(gameObject);
            _player.Init(
                _activeImage,
                _fakeImage,
                _text,
                _textBack,
                _viewModel,
                _anim,
                () => { OnCycleDone.Invoke(); }
            );
            // Slides are a comma-separated list with empty entries dropped, so "a,,b," yields two
            // slides.
            var slides = item.Slides.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            _buttonText.text = TextResources.GetString(item.ButtonText);
            // The start button is shown only for interactible items; activating it raises
            // OnInterrupted.
            SetActive(_startButton.gameObject, Logic.IsCarouselItemInteractible(item));
            _player.Play(slides, item.ShowPageNumber, item.IsCycled);
        }

        public void OnImageHovered()
        {
            if (_player != null)
            {
                _player.OnImageHovered();
            }
        }
    }
}
