/*
 * Exposes a parameterless event, act, which ComponentAccessG2 subscribes to and later unsubscribes
 * from.
 */
using UnityEngine;

public class ComponentAccessG1 : MonoBehaviour
{
	public delegate void Test ();
	public event Test act;
}
