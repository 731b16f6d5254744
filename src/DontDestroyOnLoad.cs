/*
 * On Start, marks this component's GameObject to persist across scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}
}
