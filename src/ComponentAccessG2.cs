using UnityEngine;

public class ComponentAccessG2 : MonoBehaviour
{
	public void Start()
	{
		// Requires a ComponentAccessG1 in the scene when Start runs.
		FindObjectOfType<ComponentAccessG1>().act += Callback;
	}
	public void Callback()
	{
		;
	}
}
