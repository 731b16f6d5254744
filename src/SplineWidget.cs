/*
 * Owns a Spline built from this object's transform and, in the editor, keeps it in step with the
 * Closed and Tension fields, records its length and draws it as gizmos. A marker at the normalized
 * position T shows the tangent in blue, world up in green and the normal in red.
 */
using UnityEngine;
using Utils.Splines;

/// <summary>
/// Виджет для сплайна
/// </summary>
public class SplineWidget : MonoBehaviour
{
    #region Vars
    private Spline _spline;

	public float NodesDistance = 0.5f;
	public float UniformingStep = 0.0001f;
	public float Tension = 0.5f;
	public float Length;
	
	[Range(0,1)]
	public float T;
    #endregion

	#region Properties
	/// <summary>
	/// Сплайн, содержащийся в виджете
	/// </summary>
	public Spline Spline
    {
        // Created on first access with the current Closed and Tension values, then built once
        // before it is returned.
        get
        {
			if (_spline == null)
			{
				_spline = new Spline(transform);                
				_spline.Closed = Closed;
				_spline.Tension = Tension;
				_spline.RebuildCurve();
			}
			return _spline;
        }
    }

    /// <summary>
    /// Показывать GUI, или нет
    /// </summary>
    public bool ShowGUI 
    { 
        get { return _showGUI; } 
        set { _showGUI = value; } 
    }
	#endregion

	private bool _showGUI = true;

	public bool Closed;

	/// <summary>
	/// Обработка отрисовки гизмоса в редакторе
	/// </summary>
	void OnDrawGizmos()
	{
		Spline.Closed = Closed;
		Spline.Tension = Tension;
		Length = Spline.Length;
		Spline.RebuildCurve();
		RenderUtility.RenderSpline(Spline, Color.green);
		// At least two nodes are needed for a curve to sample. T is clamped because the Range
		// attribute limits only the Inspector, not values set from code.
		if (Spline.Nodes.Count > 1)
		{
			
			T = Mathf.Clamp01(T);
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(Spline.GetPositionAt(T), 0.2f);
			Vector3 point = Spline.GetPositionAt(T);
			Vector3 tangent = Spline.GetTangentAt(T);
			Vector3 upVectore = Vector3.up;
			Vector3 normal = Spline.GetNormalAt(T, upVectore);
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(point, point + tangent);
			Gizmos.color = Color.green;
			Gizmos.DrawLine(point, point + upVectore);
			Gizmos.color = Color.red;
			Gizmos.DrawLine(point, point + normal);
		}
	}
}
