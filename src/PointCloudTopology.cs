/*
 * Re-submits mesh indices under a new topology for this object's mesh and its children's meshes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PointCloudTopology : MonoBehaviour {

	void Start () {
		
	}

	void OnEnable()
	{            
	}

	void OnDisable()
	{            
    }

	private void SetTopology(MeshTopology t)
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		Renderer rend = GetComponent<Renderer>();

		if (meshFilter != null && rend != null && meshFilter.sharedMesh != null)
		{
			// Only submesh 0 of the object's own mesh changes, and sharedMesh is edited, so every
			// user of that mesh sees the new topology.
			int[] indices = meshFilter.sharedMesh.GetIndices(0);
			meshFilter.sharedMesh.SetIndices(indices, t, 0);
        }

        int idx = 0;
        foreach (Transform child in transform)
        {
            meshFilter = child.GetComponent<MeshFilter>();
            rend = child.GetComponent<Renderer>();

            if (meshFilter != null && rend != null)
            {
                // Children use their position among direct children as the submesh index, so the
                // third child changes submesh 2.
                int[] indices = meshFilter.sharedMesh.GetIndices(idx);
                meshFilter.sharedMesh.SetIndices(indices, t, idx);
            }

            idx++;
        }
	}
}
