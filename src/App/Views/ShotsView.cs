/*
 * Shows the shot counter: Hide and Show toggle its root object, and UpdateCounter sets a fill bar
 * and two-digit text from a value and its maximum.
 */
using System;
using UnityEngine.UI;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.SoundsManager;
using UnityEngine;

namespace App.Views
{
   public class ShotsView : ActiveComponent
   {
      [SceneBind("HelmetUI/ShotCounter")]
      private Transform _baseObject;
      
      [SceneBind("ShotCounter/NewShotBar")]
      private Image _counterProgress;

      [SceneBind("ShotCounter/NewShotCounter")] 
      private Text _counterText;

      protected override void OnInit()
      {
         SceneBindContainer.BindObjects(this);
      }

      public void Hide()
      {
         if (_baseObject.gameObject.activeInHierarchy)
         {
            _baseObject.gameObject.SetActive(false);
         }
      }

      public void Show()
      {
         if (!_baseObject.gameObject.activeInHierarchy)
         {
             _baseObject.gameObject.SetActive(true);
         }
      } 
      
      public void UpdateCounter(float val, float max)
      {
         // The value is kept between 0.1 and max; val 3.4 with max 10 gives a fill of 0.34 and the
         // text 03, and val 0 becomes 0.1, shown as 00.
         float fVal  = Mathf.Clamp(val, .1f, max);
         float ratio = fVal / max;
         
         _counterProgress.fillAmount = ratio;
         _counterText.text           = String.Format("{0:00}", fVal);
      }
   }
}
