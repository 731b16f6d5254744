/*
 * Loads a level by build index asynchronously, skipping the load when that index is already the
 * current level, then invokes the callback in both cases.
 */
namespace App.Controllers
{
	using System;
	using System.Collections;
	using Unity.Components.Logs;
	using Unity.Components.Events;
	using UnityEngine;

	public class LevelLoader : ActiveComponent
	{
		protected override void OnInit()
		{
		}

		IEnumerator LoadLevel(int id, Action callback)
		{
			if (id != Application.loadedLevel)
			{
				Log.Debug("loading level {0}", id);
			
				yield return Application.LoadLevelAsync(id);

				Log.Debug("loading level done");
			}
			
			EventHelper.Invoke(callback);
		}
	}
}
