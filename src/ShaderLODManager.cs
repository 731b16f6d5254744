using UnityEngine;

// script for setting shader LOD level based on the nearest object (only uses meshrenderers)

public class ShaderLODManager : MonoBehaviour
{
	/// <summary>
	/// Distances are compared squared, so these are world units. maxLodDist should stay below
	/// medLodDist.
	/// </summary>
	public float maxLodDist = 85;
	public float medLodDist = 125;
	GameObject[] _objects;										// cached list of system root objects

	void Start()
	{
		_objects = GameObject.FindGameObjectsWithTag("System");
	}

	void Update()
	{
		if (_objects.Length == 0)
		{
			return;
		}

		// Squared-distance sentinel, roughly 1000 units. Objects farther away are never chosen.
		float nearestSqrDist = 1000000.0f;								// find nearest object, shader pair
		Shader nearestShader = null;
		foreach (GameObject o in _objects)
		{
			MeshRenderer r = o.GetComponent<MeshRenderer>();
			if (r != null)
			{
				Vector3 vec = (o.transform.position - Camera.main.transform.position);
				float dot = Vector3.Dot(vec, vec);
				if (dot < nearestSqrDist)
				{
					nearestSqrDist = dot;
					// Renderer.material creates an instance per renderer. maximumLOD is still set
					// on the shader asset, so it affects every material using that shader.
					nearestShader = r.material.shader;
				}
			}
		}
		if (nearestShader == null)
		{
			return;
		}
		// Example: 100 units gives 10000, which is not under 7225 but is under 15625, so LOD is
		// 100.
		if (nearestSqrDist < maxLodDist * maxLodDist) 
		{
			nearestShader.maximumLOD = 200;
		}
		else if (nearestSqrDist < medLodDist * medLodDist) 
		{
			nearestShader.maximumLOD = 100;
		}
		else 
		{
			nearestShader.maximumLOD = 90;
		}
	}
}
