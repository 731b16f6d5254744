using App.Views;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;

namespace App.Controllers
{
	/// <summary>
	/// Opens and closes the scene's PauseMenuView: PauseMenuInput (Escape, the pause button) toggles
	/// it and the menu's CloseMenu closes it. Time stands still while the menu is open (the menu's
	/// gaze buttons run on unscaled time) and the previous time scale comes back on close.
	/// Without a PauseMenuView in the scene the input does nothing.
	/// </summary>
	public class PauseMenuController : ActiveComponent
	{
		private PauseMenuView _menu;
		private float _timeScale = 1f;

		protected override void OnInit()
		{
			base.OnInit();

			FindMenu();
			_viewModel.PauseMenuInput.AddListener(OnPauseMenuInput);
		}

		/// <summary>
		/// The menu is looked for, never created; a menu destroyed with its level is looked for again
		/// on the next input.
		/// </summary>
		private void FindMenu()
		{
			_menu = Scene.Find<PauseMenuView>();
			if (_menu == null)
			{
				Log.Debug("pause menu: no PauseMenuView in the scene");
				return;
			}

			_menu.Init();
			_menu.Disable();
			_menu.CloseMenu.AddListener(OnCloseMenu);
		}

		private void OnPauseMenuInput()
		{
			if (_menu == null)
				FindMenu();
			if (_menu == null)
				return;

			if (_menu.IsEnabled)
				Close();
			else
				Open();
		}

		private void OnCloseMenu()
		{
			if (_menu != null && _menu.IsEnabled)
				Close();
		}

		private void Open()
		{
			Log.Debug("pause menu: open");
			_timeScale = Time.timeScale;
			Time.timeScale = 0f;
			_menu.Enable();
		}

		private void Close()
		{
			Log.Debug("pause menu: close");
			_menu.Disable();
			Time.timeScale = _timeScale;
		}
	}
}
