/*
 * Samples a spline into a list of points spaced about SegmentLength apart along its length, and
 * lets callers read interpolated points back by a normalized parameter. Each point stores a
 * position, a tangent, a normal carried forward from the previous point, and the angle it turned
 * from that point. CreateCache fills the list by walking the spline in tiny parameter steps.
 * CalculatePoint keeps the last position, tangent and normal in fields, so calls must come in
 * rising t starting at 0. GetPointFromCache blends neighbouring points and smooths the position
 * with a Hermite curve through four of them.
 */
using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;
using Utils.Splines;

public class CachedSpline : MonoBehaviour
{
	/// <summary>
	/// Parameter increment used when measuring arc length between samples; a smaller value spaces
	/// points more exactly but costs more GetPositionAt calls.
	/// </summary>
	private const float SPLINE_STEP = 0.00001f;
	/// <summary>
	/// Sentinel for _lastT meaning CalculatePoint has not yet stored any t.
	/// </summary>
	private const float NOT_STARTED = -1f;

	private Spline _spline;
		

	public SplineWidget SplineWidget;

	public float SegmentLength = 2f;
	public float AngleThreshold = 1f;
	private float _lastT = NOT_STARTED;

	Dictionary<float, SplinePoint> _cache = new Dictionary<float, SplinePoint>();
	
	/// <summary>
	/// Stored with the component but hidden in the Inspector, so the cached points survive saving
	/// the scene.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	List<SplinePoint> _points = new List<SplinePoint>();

	[HideInInspector]
	[SerializeField]
	public float Length;

	public float DebugRayLength = 20;


	private Vector3 _splineCachedPos;
	private Vector3 _splineCachedTangent;
	private Vector3 _splineCachedNormal;

	public bool DebugDistance = false;
	public bool DebugTangents = false;
	public bool DebugAngle = false;
	/// <summary>
	/// Equals 1 divided by the point count, which is the T spacing that CreateCache assigns; with
	/// an empty list it divides by zero, so check IsCreated first.
	/// </summary>
	public float Step { get { return 1f / _points.Count; } }
	public List<SplinePoint> Points { get { return _points; } }
	public bool IsCreated { get { return _points != null && _points.Count > 0; } }

	void OnDrawGizmos()
	{
		if (DebugDistance || DebugAngle || DebugTangents)
		{
			if (_points != null)
			{
				SplinePoint prevPoint = null;
				for (int i = 0; i < _points.Count; i++)
				{
					var point = _points[i];

					if (DebugTangents)
					{
						Gizmos.color = Color.blue;
						Gizmos.DrawRay(point.position, point.tangent);
						Gizmos.color = Color.green;
						Gizmos.DrawRay(point.position, point.normal);

						Gizmos.color = Color.red;
						if (prevPoint != null)
						{
							Gizmos.DrawLine(point.position, prevPoint.position);
						}
					}

					if (DebugDistance)
					{
						float dist = 0;
						if (prevPoint != null)
						{
							dist = Vector3.Distance(prevPoint.position, point.position);
						}
						Gizmos.color = Color.gray;

						float proportion = 1f; 

						// The gray ray's length grows with the distance from the previous point;
						// the first point gets a zero-length ray.
						Gizmos.DrawLine(point.position, point.position + ( (dist / proportion) * (DebugRayLength / 2f) * point.normal));
					}

					if (DebugAngle)
					{

						if (!IsFlatPart(point.Angle))
							Gizmos.color = Color.red;
						else Gizmos.color = Color.green;
						// Ray length is the turn angle in degrees times DebugRayLength; red marks
						// points at or above AngleThreshold.
						Gizmos.DrawLine(point.position, point.position + ( point.Angle) * DebugRayLength * point.normal);
					}

					prevPoint = point;
				}
			}
		}
	}

	/// <summary>
	/// Cubic Hermite segment from p0 to p1, with the tangents taken as half the differences to the
	/// outer neighbours m0 and m1. At t=0 it returns p0. At t=1, a+b+c+d reduces to p1, so
	/// neighbouring segments join.
	/// </summary>
	private Vector3 CalculateHermitePosition(float t, Vector3 m0, Vector3 p0, Vector3 p1, Vector3 m1)
	{
		var at = 0.5f * (p1 - m0);
		var bt = 0.5f * (m1 - p0);
		var a = 2 * (p0 - p1) + at + bt;
		var b = -3 * (p0 - p1) - 2 * (at + 0.5f * bt);
		var c = at;
		var d = p0;
		return ((a * t + b) * t + c) * t + d;
	}

	public SplinePoint GetPointFromCache(float t)
	{
		// Example with 10 points and t=0.25: pos=2.5, left=2, right=3, left2=1, right2=4, and
		// tt=(0.25-0.2)/0.1=0.5.
		float pos = t / this.Step;
		
		int left = Mathf.FloorToInt(pos);
		int right = Mathf.CeilToInt(pos);
		left = Mathf.Clamp(left, 0, _points.Count - 1);
		right = Mathf.Clamp(right, 0, _points.Count - 1);
		int left2 = Mathf.Clamp(left -1, 0, _points.Count - 1);
		int right2 = Mathf.Clamp(right + 1, 0, _points.Count - 1);

		SplinePoint point = null;

		// Happens when t lands exactly on a sample, or when clamping pins both ends, e.g. t=1
		// gives the last point.
		if (left == right)
		{
			point = _points[left];
		}
		else
		{
			var p0 = _points[left2];
			var p3 = _points[right2];
			var p1 = _points[left];
			var p2 = _points[right];


			float dt = 1f / _points.Count;
			float tt = (t - left * dt) / dt;

			
			point = SplinePoint.Lerp(p1, p2, tt);
			// The other fields stay linearly blended; only the position is replaced by the
			// smoother curve.
			point.position = CalculateHermitePosition(tt, p0.position, p1.position, p2.position, p3.position);

		}
		return point;
	}

	public SplinePoint GetPointFromSpline(float t)
	{
		return GetPointFromSpline(t, _spline);
	}

	/// <summary>
	/// Reads the spline directly with world up as the normal reference; Angle is left at 0.
	/// </summary>
	public SplinePoint GetPointFromSpline(float t, Spline spline)
	{
		var position = spline.GetPositionAt(t);  
		var tangent = spline.GetTangentAt(t);  
		var normal = spline.GetNormalAt(t, Vector3.up);   
	
		return new SplinePoint
		{
			tangent = tangent,
			normal = normal,
			T = t,
			position = position,
		};


	}

	public void CreateCache(SplineWidget splineWidget)
	{
		CreateCache(splineWidget.Spline);
	}

	void CreateCache(Spline spline)
	{
		_spline = spline;		
		
		float startTime = Time.realtimeSinceStartup;

		float t = 0;
		_lastT = NOT_STARTED;
		_points.Clear();
		Length = _spline.Length;
		float segment = this.SegmentLength;
		
		// A zero segment would never let the inner loop advance t, so the outer loop would not
		// end.
		if (segment == 0)
		{
			Log.Error("SegmentLength is zero");
			return;
		}

		var point = this.CalculatePoint(t, _spline);
		_points.Add(point);

		// The inner loop stops at the first step past the segment length or past t=1, so the last
		// point lies just beyond the spline's end.
		while (t <= 1)
		{
			float length = 0;

			var prevPosition = _spline.GetPositionAt(t);
			while (length < segment && t <= 1)
			{
				t += SPLINE_STEP;
				var position = _spline.GetPositionAt(t);
				length += Vector3.Distance(prevPosition, position);
				prevPosition = position;
			}

			var p = this.CalculatePoint(t, _spline);
			p.Angle = GetAngle(point, p);

			point = p;

			_points.Add(point);
		}
		
		// T is reassigned evenly as i/count rather than kept as the sampled spline t. With 5
		// points this gives 0, 0.2, 0.4, 0.6 and 0.8, which is what GetPointFromCache expects.
		float step = 1f / _points.Count;

		for (int i = 0; i < _points.Count; i++)
		{
			_points[i].T = step * i;
		}

		float time = (Time.realtimeSinceStartup - startTime) * 1000f;
		Log.Debug("{0} points generated in {1} ms", _points.Count, time); 
	}


	public bool IsFlatPart(float angle)
	{
		return angle < AngleThreshold;
	}

	public float GetAngle(SplinePoint a, SplinePoint b)
	{
		if (a == null || b == null)
			return 0;

		return Vector3.Angle(a.tangent, b.tangent);
	}

	/// <summary>
	/// Seeds the carried frame, placing the previous position slightly behind the start along the
	/// tangent so the first chord points along it.
	/// </summary>
	public void FillFromZeroPoint(Spline spline)
	{
	
		_splineCachedPos = spline.GetPositionAt(0);  
		_splineCachedTangent = spline.GetTangentAt(0);  
		_splineCachedPos = _splineCachedPos + (-_splineCachedTangent * 0.001f);
		_splineCachedNormal = spline.GetNormalAt(0, Vector3.up);

	}


	/// <summary>
	/// Turns the previous normal by the angle between the previous tangent and the new chord
	/// direction, then makes it perpendicular to that direction with a double cross product. The
	/// returned tangent is the raw chord, about one segment long.
	/// </summary>
	public SplinePoint CalculatePoint(float t, Spline spline)
	{  
		if (t == 0)
			FillFromZeroPoint(spline);
					
		var splinePos = spline.GetPositionAt(t);

		var a = splinePos - _splineCachedPos;
		Vector3 p = a.normalized; 

		var axis1 = Vector3.Cross( _splineCachedTangent, p);                                                                                                                  
		var angle1 =  Mathf.Acos( Mathf.Clamp( Vector3.Dot(_splineCachedTangent, p) , -1, 1));                                                                

		var matrix = UnityUtils.MatrixFromAxisAngle( axis1, angle1);                                                                
		
		var normal1 = matrix.MultiplyVector(_splineCachedNormal).normalized;                                                                                               
		var normal = Vector3.Cross(Vector3.Cross(p, normal1), p); 


		// A repeated call with the same t leaves the carried frame unchanged.
		if (t != _lastT)
		{
			_splineCachedTangent = p; 
			_splineCachedNormal = normal;
			_splineCachedPos = splinePos;
			_lastT = t;
		}


			return new SplinePoint
			{
				tangent = a,
				normal = normal,
				T = t,
				position = splinePos
			};
	}
}
