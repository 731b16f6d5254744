/*
 * Shows up to three stars, either at once or one after another with an animation, particles and a
 * sound for each star. An animated request made while the view is disabled is stored and replayed
 * when the view is enabled, and disabling drops it. The coroutine and the delayed PlayParticles
 * call share _currentStarIndex, which tells the particles which star to follow.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using UnityEngine;
using Random = UnityEngine.Random;

namespace App.Views
{
   public class StarsView : BasicView
   {
      [SceneBind("StarLight1")]
      private Transform _stars1;
      
      [SceneBind("StarLight2")]
      private Transform _stars2;
      
      [SceneBind("StarLight3")]
      private Transform _stars3;

      [SceneBind("Particles")]
      private ParticleSystem _particles;
      
      private Transform[] _stars = new Transform[3];

      private int _currentStarIndex = 0;
      /// <summary>
      /// -1 means nothing is scheduled; any other value is a star count waiting for OnACEnabled.
      /// </summary>
      private int _scheduledStars = -1;
	 
      private IAudioSourceController _sound;
      
      protected override void OnInit()
      {
         SceneBindContainer.BindObjects(this, transform);
         _stars[0] = _stars1;
         _stars[1] = _stars2;
         _stars[2] = _stars3;
      }

      protected override void OnACEnabled()
      {
         base.OnACEnabled();
         if (_scheduledStars != -1)
         {
            ShowStarsWithAnimation(_scheduledStars);
         }
      }
      
      protected override void OnACDisabled()
      {
         base.OnACDisabled();
         _scheduledStars = -1;
      }

      public void ShowStars(int starsCount)
      {
         // Counts outside 0 to 3 are clamped, so 5 shows all three stars and -1 shows none.
         int fixedStarsCount = Mathf.Clamp(starsCount, 0, 3);
         for (int i =0; i < _stars.Length; ++i)
         {
            SetActive(_stars[i], i < fixedStarsCount);
         }
      }

      public void ShowStarsWithAnimation(int starsCount)
      {
         if (IsEnabled)
         {
            StartCoroutine(ShowStarsWithAnimationInner(starsCount));
         }
         else
         {
            _scheduledStars = starsCount;
         }
      }

      public IEnumerator ShowStarsWithAnimationInner(int starsCount)
      {
         int fixedStarsCount = Mathf.Clamp(starsCount, 0, 3);
		
         // Animation names 0 to 4; each pick is removed, so no two stars in one run play the same
         // animation.
         List<int> anims = new List<int>(5);
         for (int i =0; i< 5; ++i)
         {
            anims.Add(i);
         }

         // Скрыть все звезды
         for (int i = 0; i < _stars.Length; ++i)
         {
            SetActive(_stars[i].gameObject, false);
         }

         // Показать схлопывающиеся 
         for (int i = 0; i < fixedStarsCount; ++i)
         {
            _currentStarIndex = i;

            Transform star = _stars[i];
            SetActive(star, true);

            int anim = anims.GetRandomItem();
            anims.Remove(anim);
				
            // Fires 0.35 seconds later by method name and reads _currentStarIndex at that moment;
            // each star with an Animator waits for its animation to finish before the next star
            // begins.
            Invoke("PlayParticles",  0.35f);
            Animator animator = star.GetComponent<Animator>();
            if (animator != null)
            {
               yield return StartCoroutine(animator.WaitForAnimation(anim.ToString()));
            }
         }
      }

      public void PlayParticles()
      {
         if (_sound != null)
         {
            // Any earlier star sound is stopped first, so only one plays.
            _sound.Stop();
         }
         
         _sound = Sound.PlayUIRandom(SoundConfig.Stars);
         
         _particles.Stop();
         _particles.Clear();
         _particles.transform.position = _stars[_currentStarIndex].transform.position;
         _particles.transform.rotation = _stars[_currentStarIndex].transform.rotation;
         _particles.Play();
      }

   }
}
