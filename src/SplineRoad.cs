/*
 * Builds road edge positions from the spline's cache by offsetting each cached position along its
 * normal by i_roadWidth to either side, and redraws them as gizmos.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils.Splines;

public class SplineRoad : MonoBehaviour
{
	#region SplineWidget serializable vars
	[SerializeField] SplineWidget _splineWidget;
	#endregion

	#region Vars
	List<Vector3> _cache = new List<Vector3>();
	#endregion

	#region Properties
	public List<Vector3> Cache { get { return _cache; } }
	public SplineWidget SplineWidget { get { return _splineWidget; } set { _splineWidget = value; } }
	#endregion

	public int i_division = 8;
	public float i_tension = 0.5f;
	public float i_roadWidth = 10f;
	public void RebuildRoad()
	{
		// The cache holds pairs: even indices are the right edge and odd ones the left. Its count
		// is twice the spline cache count, and the road is 2 * i_roadWidth wide.
		_cache.Clear();
		for (int i = 0; i < this.SplineWidget.Spline.Cache.Count; i++)
		{
			Vector3 right = this.SplineWidget.Spline.Cache[i].position + (this.SplineWidget.Spline.Cache[i].normal * i_roadWidth);
			Vector3 left = this.SplineWidget.Spline.Cache[i].position - (this.SplineWidget.Spline.Cache[i].normal * i_roadWidth);
			
			_cache.Add(right);
			_cache.Add(left);
		}
	}

	void OnDrawGizmos()
	{
		// Division is clamped to 1..64 and applied to the spline, and the tension to the widget,
		// before rebuilding, so Inspector edits show in the next gizmo draw.
		i_division = Mathf.Clamp(i_division, 1, 64);
		this.SplineWidget.Spline.Division = i_division;
		this.SplineWidget.Tension = i_tension;

		RebuildRoad();
		RenderUtility.RenderSplineRoad(this, new Color(0f, 0f, 0f, 0.5f));        
    }

}
