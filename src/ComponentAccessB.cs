/*
 * Holds an inspector-assigned array of ComponentAccessC components, which can point back here.
 */
using UnityEngine;

public class ComponentAccessB : MonoBehaviour
{
	public ComponentAccessC[] accesses;
}
