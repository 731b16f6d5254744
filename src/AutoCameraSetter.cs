using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class AutoCameraSetter : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		// Camera.main is the enabled camera tagged MainCamera, so with none the canvas gets null.
		GetComponent<Canvas>().worldCamera = Camera.main;
	}
}
