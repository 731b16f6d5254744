/*
 * One sampled spline point with its position, normal, tangent, parameter T and the angle it turned
 * from the previous point.
 */
using UnityEngine;
using System;


[Serializable]
public class SplinePoint
{
	public float T;
	public Vector3 position;
	public Vector3 normal;
	public Vector3 tangent;

	public float Angle;


	/// <summary>
	/// Blends every field linearly, so t=0 gives p1's values and t=1 gives p2's; the tangent and
	/// normal are not renormalized.
	/// </summary>
	public static SplinePoint Lerp(SplinePoint p1, SplinePoint p2, float t)
	{
		return new SplinePoint
		{
			position = Vector3.Lerp(p1.position, p2.position, t),
			normal =  Vector3.Lerp(p1.normal, p2.normal, t),
			tangent = Vector3.Lerp(p1.tangent, p2.tangent, t),
			T = Mathf.Lerp(p1.T, p2.T, t),
			Angle = Mathf.Lerp(p1.Angle, p2.Angle, t),
		};
	}
}
