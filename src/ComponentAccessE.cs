/*
 * On Start, caches Camera.main through a private property backed by field c.
 */
using UnityEngine;

public class ComponentAccessE : MonoBehaviour
{
	Camera c;
	Camera cam
	{
		set
		{
			c = value;
			return;
		}
		get
		{
			return c;
		}
	}
	void Start()
	{
		cam = Camera.main;
	}
};
