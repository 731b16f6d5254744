/*
 * Runs the pause menu. On init it binds its buttons and sends their activation to handlers; every
 * handler except the view control toggle ends by raising CloseMenu. Enabling and disabling report
 * the menu state through PauseMenuSwitched and refresh the toggle, whose image and label follow
 * the VR mode that OVRSwitcher reports.
 */
using App.Controllers;
using Unity.Components.Events;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views
{
   public class PauseMenuView : BasicView
   {
      /// <summary>
      /// Raised when the menu should close; the resume, close and both exit buttons all raise it.
      /// </summary>
      public WeakEvent CloseMenu = new WeakEvent();

      [SceneBind("CloseButton", true)]
      private TargetedUI _closeButton;
      
      [SceneBind("ResumeButton", true)]
      private TargetedUI _resumeButton;
      
      [SceneBind("ExitGameButton", true)]
      private TargetedUI _exitGameButton;

      [SceneBind("ExitAppButton", true)]
      private TargetedUI _exitAppButton;

      [SceneBind("ViewControlToggle", true)]
      private TargetedUI _viewControlButton;

      [SceneBind("ViewControlToggle")]
      private Image _viewControlToggle;

      [SceneBind("ViewControlToggle/ToggleOn")]
      private Image _viewControlToggleOn;

      [SceneBind("ViewControlToggle/ButtonText")]
      private Text _viewControlToggleText;

      /// <summary>
      /// The label text read once on init, without a suffix, so On or Off is appended to it and not
      /// to an earlier result.
      /// </summary>
      private string _viewControlBaseText = string.Empty;

      #region AbstractACOverrides

      protected override void OnInit()
      {
         base.OnInit();
         SceneBindContainer.BindObjects(this, transform);
         
         _viewControlButton.OnActivated.AddListener(OnViewControl);
         _exitAppButton.OnActivated.AddListener(OnExitAppButton);
         _exitGameButton.OnActivated.AddListener(OnExitGameButton);
         _resumeButton.OnActivated.AddListener(OnResumeButton);
         // Close and Resume share one handler.
         _closeButton.OnActivated.AddListener(OnResumeButton);

         // This must be read before the first RedrawViewControl, which overwrites the label.
         _viewControlBaseText = _viewControlToggleText.text;

         RedrawViewControl();
      }

      protected override void OnACDisabled()
      {
         RedrawViewControl();
         _viewModel.PauseMenuSwitched.Invoke(false);
         base.OnACDisabled();
      }
      
      protected override void OnACEnabled()
      {
         RedrawViewControl();
         _viewModel.PauseMenuSwitched.Invoke(true);
         base.OnACEnabled();
      }
      
      #endregion
      
      private void OnResumeButton(TargetedUI sender)
      {
         CloseMenu.Invoke();
      }

      private void OnExitGameButton(TargetedUI sender)
      {
         // The controller is called before CloseMenu is raised, here and in OnExitAppButton.
         _controller.RestartApp(false);
         CloseMenu.Invoke();
      }

      private void OnExitAppButton(TargetedUI sender)
      {
         _controller.ExitApp();
         CloseMenu.Invoke();
      }

      private void OnViewControl(TargetedUI sender)
      {
         Unity.Components.Logs.Log.Debug("OnViewControl switch");

         // Switches between VR and camera mode, then redraws from the mode OVRSwitcher reports
         // afterwards instead of assuming the result.
         if(OVRSwitcher.IsVRModeEnabled())
         {
            OVRSwitcher.ToCamera();
         }
         else
         {
            OVRSwitcher.ToOVR();
         }
         RedrawViewControl();
      }

      private void RedrawViewControl()
      {
         bool vrEnabled = OVRSwitcher.IsVRModeEnabled();
         _viewControlToggleOn.enabled = vrEnabled;
         _viewControlToggleText.text = _viewControlBaseText + (vrEnabled ? " On" : " Off");
      }
   }
}
