/*
 * Draws a slider that also shows a second, lower value. Redraw clamps both values, places a second
 * handle and fill through their anchors, and sets the Unity Slider to the first value. Enabling
 * the view redraws it with both values at zero.
 */
using System;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.SoundsManager;
using UnityEngine;
using UnityEngine.UI;
using App.Controllers;

namespace App.Views
{
   public class MultiSlider : BasicView
   {
      public Image Handle2;
      public Image Fill2;
      public Slider Slider;
      
      [Range(0f,1f)]
      public float Value1;
      [Range(0f,1f)]
      public float Value2;
      
      #region ACOverrides

      protected override void OnACEnabled()
      {
         Redraw(0, 0);
         base.OnACEnabled();
      }
      
      #endregion
      
      #region MultiSlierMethods

      public void Redraw(float v1, float v2)
      {
         Value1 = v1;
         Value2 = v2;
         
         Value1 = Mathf.Clamp01(Value1);
         // The second value is capped at the first: Redraw(0.6, 0.8) keeps 0.6 for both, and
         // Redraw(1.5, 0.3) gives 1 and 0.3.
         Value2 = Mathf.Clamp01(Mathf.Min(Value2, Value1));

         // A second value of zero, including any negative input clamped to zero, hides the second
         // handle and fill so they are not drawn at zero width.
         if (Value2 == 0)
         {
            if (Handle2 != null)
            {
               Handle2.enabled = false;
            }

            if (Fill2 != null)
            {
               Fill2.enabled = false;
            }
         }
         else
         {         
            if (Handle2 != null)
            {
               Handle2.enabled = true;
               // Anchors are in normalized parent space: the handle is pinned at Value2 over the
               // full height, and the fill stretches from the left edge to Value2.
               Handle2.rectTransform.anchorMin = new Vector2(Value2, 0);
               Handle2.rectTransform.anchorMax = new Vector2(Value2, 1f);
            }

            if (Fill2 != null)
            {
               Fill2.enabled = true;
               Fill2.rectTransform.anchorMin = new Vector2(0, 0);
               Fill2.rectTransform.anchorMax = new Vector2(Value2, 1f);
            }
         }
         Slider.value = Value1;
      }
      
      #endregion
   }
}
