/*
 * Adds a loader component to an object tagged "System", or to a new object if none is found, and
 * loads scenes by name through coroutines, either replacing the open scenes or adding to them.
 */
using System.Collections;
using Unity.Components.Logs;
using UnityEngine;

public class ScenesLoader : MonoBehaviour
{
	public static ScenesLoader Create(GameObject baseObject = null)
	{
		var goSystem = baseObject;

		if (goSystem == null)
		{
			// FindGameObjectWithTag throws when the tag is not defined; the empty catch turns that
			// into the fallback path.
			try
			{
				goSystem = GameObject.FindGameObjectWithTag("System");
			}
			catch {}
		}

		if (goSystem == null) goSystem = new GameObject("__ScenesLoader__");

		var slCreated = goSystem.AddComponent<ScenesLoader>();
		slCreated.Init();

		return slCreated;
	}
	protected void Init()
	{
		
	}

	public void LoadSceneAdditive(string sceneName)
	{		
		StartCoroutine(LoadAdditive(sceneName));
	}
	IEnumerator LoadAdditive(string sceneName)
	{
		yield return Application.LoadLevelAdditiveAsync(sceneName);
	}

	public void LoadScene(string sceneName)
	{
		StartCoroutine(Load(sceneName));
	}
	IEnumerator Load(string sceneName)
	{
		yield return Application.LoadLevelAsync(sceneName);
	}
}
