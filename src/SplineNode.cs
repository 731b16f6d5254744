/*
 * Marks a spline node in the Scene view with the SplineNode.png gizmo icon.
 */
using UnityEngine;

public class SplineNode : MonoBehaviour
{

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "SplineNode.png");
	}
}
