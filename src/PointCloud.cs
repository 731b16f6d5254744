/*
 * Drives a material's _CycleTime from game time, taking the renderer's material in play mode when
 * none is assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PointCloud : MonoBehaviour
{
    public Material material;
	public float timeAdd;
	
	private float _time;
	private const float CYCLE = 0.25f;

	void Start()
	{
		if (Application.isPlaying && material == null)
		{
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

			if (meshRenderer != null)
			{
				material = meshRenderer.material;
			}
		}
	}

	public void Reset()
	{
		material = null;
		Start();
	}

	void Update()
	{
		if (material != null)
		{						
            // Time wraps every 4 seconds, so with timeAdd 0 the value lies in [0, 1): 9 s gives
            // 0.25.
            _time = (Time.time%4f);
			material.SetFloat("_CycleTime", (_time+timeAdd)*CYCLE);
		}
	}
}
