using System.Collections;
using App.Models;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Controllers
{
	/// <summary>
	/// Restarts the game inside the running process: tears down every persistent object but
	/// Program's (the services on SceneData.SystemGObject, the player rig, the map root), reloads the
	/// boot level and launches again with the same InstanceModel, so the launch count and the results
	/// carry over.
	/// </summary>
	public static class Relauncher
	{
		/// <summary>
		/// The objects go at the end of this frame, before the level swap, while the shared model
		/// and view model are still set for their OnDestroy; those are reset only once the boot level
		/// is loaded, right before Program launches again and finds no old Controller.
		/// </summary>
		public static void Relaunch()
		{
			var program = Program.Instance;
			var instanceModel = ActiveComponent.Model.InstanceModel;
			Log.Debug("relaunch after launch #{0}", instanceModel.LaunchNumber);

			// The services' host may be inactive (a disabled view on it), so it is not left to the
			// search below, which sees active objects only.
			var system = Utils.SceneData.SystemGObject;
			Object.Destroy(system);
			foreach (var go in Object.FindObjectsOfType<GameObject>())
			{
				if (go.transform.parent == null && go != system && go != program.gameObject)
					Object.Destroy(go);
			}

			program.StartCoroutine(ReloadAndLaunch(program, instanceModel));
		}

		private static IEnumerator ReloadAndLaunch(Program program, InstanceModel instanceModel)
		{
			// Level 0 is the boot level; its own Program destroys itself on Start.
			yield return Application.LoadLevelAsync(0);

			ActiveComponent.ResetGeneralComponents();
			program.ReLaunch(instanceModel);
		}
	}
}
