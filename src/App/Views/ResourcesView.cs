/*
 * Shows two resource counters, time on the left and points on the right, and refreshes them when
 * the model's resources change or the view model asks for a redraw. Each counter shows either its
 * formatted value or the localized HiddenResource text, depending on a view model flag. Updates
 * are skipped while the view is disabled, so Enable refreshes the counters right after showing
 * them.
 */
using System;
using UnityEngine.UI;
using Unity.Components.Events;
using App;
using App.Controllers;
using App.Models;
using UnityEngine;

namespace App.Views
{
   public class ResourcesView : ActiveComponent
   {
      [SceneBind("LeftCounter")]
      private Transform _leftCounter;
      
      [SceneBind("RightCounter")]
      private Transform _rightCounter;
      
      [SceneBind("LeftCounter/Counter")]
      private Text _leftText;
      
      [SceneBind("RightCounter/Counter")]
      private Text _rightText;
      
      protected override void OnInit()
      {
         SceneBindContainer.BindObjects(this);

         _model.Resources.Changed.AddListener(OnMainResourcesChanged);
         _viewModel.ResourcesRedrawRequest.AddListener(OnMainResourcesChanged);
      }

      private void OnDestroy()
      {
      }

      public override void Enable()
      {
         SetActive(_leftCounter.gameObject, null, true);
         SetActive(_rightCounter.gameObject, null, true);
         
         base.Enable();
         
         OnMainResourcesChanged();
      }

      public override void Disable()
      {
         SetActive(_leftCounter.gameObject, null, false);
         SetActive(_rightCounter.gameObject, null, false);
         
         base.Disable();
      }

      private void OnMainResourcesChanged()
      {
         if (IsEnabled)
         {
            if (_viewModel.ShowTimeResource)
            {
               // Time is truncated to one decimal and printed with one decimal, so 3.79 shows as
               // 3.7 and is never rounded up to 3.8.
               _leftText.text = GetFormattedTime(_model.Resources.Time).ToString("0.0");
            }
            else
            {
               _leftText.text = Localization.TextResources.GetString("HiddenResource");
            }

            if (_viewModel.ShowProteinResource)
            {
               _rightText.text = GetFormattedPoints(_model.Resources.Points).ToString();
            }
            else
            {
               _rightText.text = Localization.TextResources.GetString("HiddenResource");
            }
         }
      }

      public static float GetFormattedTime(float value)
      {
         return Truncate(value, 1);
      }

      public static float GetFormattedPoints(float value)
      {
         // Rounds up to a whole number, so 4.2 points show as 5.
         return Mathf.CeilToInt(value);
      }

      public static float Truncate(float value, int digits)
      {
         double mult = Mathf.Pow(10.0f, digits);
         // Truncation goes toward zero: with digits 1, 3.79 becomes 37.9, then 37, then 3.7, and
         // -3.79 becomes -3.7.
         return (float) (Math.Truncate(mult * value) / mult);
      }
   }
}
