/*
 * In debug builds, lets a scene run by itself: it creates a view model when general init has not
 * happened, attaches scene anchors and enables an aim controller. Other builds destroy the object.
 */
namespace App.Controllers
{
	using UnityEngine;
	using Unity.Components.Logs;
	using StartMenu;
	using Data;
	using Unity.Components.Scene;

	public class DebugStarter : ActiveComponent
	{
		void Awake()
		{
			if (UnityEngine.Debug.isDebugBuild)
			{
				Log.Debug("debug starter is active on {0}", name);
				if (IsGeneralInited == false)
				{
					_viewModel = new Models.ViewModel();
				}
			
				SceneAnchor.AttachAnchors();
				
				AimController aimController = Unity.Components.Scene.Scene.GetOrCreate<AimController>(this.gameObject);
				aimController.Init();
				aimController.Enable();
			}
			else
			{
				Destroy(this.gameObject);
			}
		}
	}
}
