/*
 * Shows the localized text of the view model's current dialog whenever the dialog changes, and
 * clears and hides the text when there is no dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using App.Views;

namespace App.Views
{
   public class SubtitlesView : ActiveComponent
   {
      [SceneBind("CameraUI/Subtitles")]
      private Text _text;

      protected override void OnInit()
      {
         SceneBindContainer.BindObjects(this);

         _viewModel.DialogChanged.AddListener(OnDialogChanged);
      }

      private void OnDialogChanged()
      {
         var d = _viewModel.CurrentDialog;
         if (d != null)
         {
            // The message sound plays only when the subtitle was hidden, so swapping one line for
            // another stays silent.
            if (!_text.enabled)
            {
               Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.Message);
            }
            _text.text = Localization.TextResources.GetString(d.Id);
            _text.enabled = true;
            return;
         }
         
         _text.text = string.Empty;
         _text.enabled = false;
      }
   }
}
