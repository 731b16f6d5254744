/*
 * Shows a radial fill that loops while loading: PlayLoading and StopLoading switch the image and a
 * flag, and Update advances the fill each frame only while the flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.Views
{
   public class LoadingBarView : ActiveComponent
   {
      /// <summary>
      /// Seconds per full turn; a value of 1 at 60 fps adds about 0.0167 per frame.
      /// </summary>
      public float FullBarTime = 1f;
      
      [SceneBind("CameraUI/RadialProgress")]
      private Image _radialProgress;

      private bool _isPlaying;

      private float _currentValue;
      
      protected override void OnInit()
      {
         SceneBindContainer.BindObjects(this);
      }

      #region Public methods

      public void PlayLoading()
      {
         _isPlaying = true;
         _radialProgress.enabled = _isPlaying;
      }

      public void StopLoading()
      {
         _isPlaying = false;
         // Only the visible fill is reset; _currentValue is kept, so the next PlayLoading resumes
         // from it.
         _radialProgress.fillAmount = 0;
         _radialProgress.enabled = _isPlaying;
      }

      #endregion

      #region Private methods

      private void Update()
      {
         if (_isPlaying)
         {
            _radialProgress.enabled = true;
            _currentValue += Time.deltaTime /FullBarTime;
            if (_currentValue >= 1)
            {
               _currentValue = 0;
            }
            _radialProgress.fillAmount = _currentValue;
         }
      }

      #endregion
   }
}
