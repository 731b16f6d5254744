/*
 * Loops units inward around a target. Start places each child of ChildBase at a random direction
 * on a sphere of Radius around Target, with its own speed factor. Update moves each unit toward
 * the point at RadiusInner in the same direction. On reaching it, the unit spawns a short
 * explosion there and jumps back to its start position.
 */
using UnityEngine;
using App.Controllers;
using Random = UnityEngine.Random;

public class ConquestEffect : MonoBehaviour
{
	public Transform      Target;
	public float          Radius        = 20f;
	public float          RadiusInner   = 20f;
	public float          Speed         = 2f;
	public float          SpeedExplosion= 2f;

	//
	
	private Unit[]        _units;

	//
	
	public Transform      ChildBase;

	//
	//
	// Life Cycle
	//
	//
	
	void Start()
	{
		// The array is sized to the child count, so each child gets exactly one slot in order.
		_units = new Unit[ChildBase.childCount];
		var        ps = GetPointsOnSphere(_units.Length);
		var        i = 0;
		foreach (Transform child in ChildBase)
		{
			_units[i] = new Unit();
			_units[i].Transform = child;
			_units[i].Point = ps[i];
			i++;
		}

		foreach (var item in _units)
		{
			item.Direction = Random.onUnitSphere;
			// OriginalPos is fixed here from Target's position at Start. If Target moves later,
			// units still return to the old spot.
			item.Transform.position = item.Direction * Radius + Target.position;
			// Speed factor in [0.5, 1].
			item.SpeedK = 0.5f + 0.5f * Random.value;
			item.OriginalPos = item.Transform.position;
		}
	}
	
	/// <summary>
	/// Spreads n points on a unit sphere with the golden-angle spiral. Here y steps evenly across
	/// (-1, 1), r is the ring radius at that height, and each point turns about 2.4 rad from the
	/// last. Example: n = 2 gives off = 1, y = -0.5 and 0.5, and r ≈ 0.866.
	/// </summary>
	private Vector3[]     GetPointsOnSphere(int nPoints)
	{
		var        n = (float)nPoints;
		var        points = new Vector3[nPoints];
		
		float       inc = Mathf.PI * (3f - Mathf.Sqrt(5f));
		float       off = 2f / n;
		for (int i = 0; i < nPoints; i++)
		{
			float y = i * off - 1f + (off / 2f);
			float r = Mathf.Sqrt(1f - y * y);
			float phi = i * inc;
			points[i] = new Vector3(Mathf.Cos(phi) * r, y, Mathf.Sin(phi) * r);
		}
		return points;
	}

	//
	//
	// Process
	//
	//
	
	void Update()
	{
		foreach (var item in _units)
		{
			// Recomputed every frame from Target's current position.
			var        target = item.Direction * RadiusInner + Target.position;
			item.Transform.position = Vector3.MoveTowards(item.Transform.position, target, Time.deltaTime * Speed * item.SpeedK);
			if (item.Transform.position == target)
			{
				ShowExplosion(target);
				item.Transform.position = item.OriginalPos;
			}
		}	
	}
	
	public void       ShowExplosion(Vector3 pos)
	{
		// Loads the "MetaGame/explosion" object, gives it a random rotation and a tenth of its
		// scale, plays it and destroys it after 1 second.
		var        go = SceneFactory.Instantiate("MetaGame/explosion");
		go.transform.position = pos;
		go.transform.rotation = Random.rotation;
		go.transform.localScale *= 0.1f;
		go.GetComponent<Animator>().Play("explosion");
		Destroy(go, 1f);
	}
	
	//
	// *** Depends
	//
	
	public class Unit
	{
		public Transform      Transform;
		public Vector3        Direction;
		public Vector3        Point;
		public float          SpeedK;
		public Vector3        OriginalPos;
	}
	
}
