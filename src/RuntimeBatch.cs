/*
 * Merges the meshes of tagged scene objects into a few combined meshes at startup. Start calls
 * Combine once per tag. Combine gathers descendants of the tagged objects into the shared _nodes
 * list through _CollectNodes, cuts them into runs of at most 65535 vertices and hands each run to
 * _MergeToObject. _MergeToObject bakes the run with _BatchList onto a child of this object. The
 * source objects are deactivated and kept in _objs so ShowObjects can toggle them.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuntimeBatch : MonoBehaviour
{
	/// <summary>
	/// Semicolon-separated list used two ways: _FindObject treats each entry as a substring that
	/// rejects a lowercased material name, and _CollectNodes treats each entry as an exact tag that
	/// keeps a child out of _nodes.
	/// </summary>
	public string _filter = "points;Dots";
	
	private int _numBatchedGroups = 0;
	private List<GameObject> _nodes;
	private List<GameObject> _objs = new List<GameObject>();

	/// <summary>
	/// Static, so it is shared by all instances. Combine resets it to 0, so one tag's merged
	/// objects are named prefix0, prefix1 and so on.
	/// </summary>
	private static int _mergeCount = 1;

	bool _IsFiltered(string name, string[] filter )
	{
		foreach(string f in filter)
		{
			if (name.Contains(f))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Depth-first search that returns o, or else the first qualifying descendant in child order.
	/// An object qualifies when it is active, has a MeshFilter with a mesh, and has a Renderer
	/// whose material name matches no filter entry. An inactive object ends its branch, and the
	/// method returns null when nothing qualifies.
	/// </summary>
	GameObject _FindObject(GameObject o)
    {
        if (o.activeSelf)
        {
            MeshFilter mf = o.GetComponent<MeshFilter>();
            Renderer r = o.GetComponent<Renderer>();
            if (mf != null && r != null && mf.sharedMesh != null && r.sharedMaterial != null)
            {
				string[] filter = this._filter.Split(';');
				string name = r.sharedMaterial.name.ToLower();
				if(!_IsFiltered(name, filter))
				{
            		return o;
				}
            }
            for (int i = 0; i < o.transform.childCount; i++)
            {
                Transform child = o.transform.GetChild(i);
                GameObject f = _FindObject(child.gameObject);
                if (f != null)
                {
                    return f;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only submesh 0 of each source is taken, and it is baked with its localToWorldMatrix, so the
    /// combined mesh holds world-space vertices.
    /// </summary>
    Mesh _BatchList(List<GameObject> objs)
    {
        if (objs.Count == 0)
        {
            return null;
        }

        List<CombineInstance> combine = new List<CombineInstance>();

        foreach (GameObject o in objs)
        {
            GameObject g = _FindObject(o);

            if (g)
            {
                MeshFilter mf = g.GetComponent<MeshFilter>();

                CombineInstance inst = new CombineInstance();
                inst.mesh = mf.sharedMesh;
                inst.subMeshIndex = 0;
                inst.transform = g.transform.localToWorldMatrix;

                combine.Add(inst);

                g.SetActive(false);
                _objs.Add(g);
            }
        }
        Mesh mesh = new Mesh();
        mesh.name = this.name + "_" + (++_numBatchedGroups);
        mesh.CombineMeshes(combine.ToArray());
        return mesh;
    }
    
	public void ShowObjects(bool state)
	{
		foreach(GameObject o in _objs)
		{
			o.SetActive(state);
		}
	}
    
    /// <summary>
    /// Visits every descendant of o but not o itself. The recursion runs before the tag test, so
    /// children of a skipped node are still collected, and each child is added after its own
    /// descendants.
    /// </summary>
    public void _CollectNodes(GameObject o, string[] filter)
    {
        for (int i = 0; i < o.transform.childCount; i++)
        {
            Transform child = o.transform.GetChild(i);

            bool skip = false;
            foreach (string f in filter)
            {
                if (f == child.tag)
                {
                    skip = true;
                    break;
                }
            }

            _CollectNodes(child.gameObject, filter);
            if (child.gameObject.active && !skip)
            {
                _nodes.Add(child.gameObject);
            }
        }
    }

    public GameObject _MergeToObject(string instname, List<GameObject> list)
    {
        Mesh mesh = _BatchList(list);
        if (mesh != null) 
        {
            GameObject newObject = null;
            string name = instname + _mergeCount++;
            for (int j = 0; j < this.transform.childCount; j++) 
            {
                Transform child = this.transform.GetChild(j);
                if (child.name == name) 
                {
                    newObject = child.transform.gameObject;
                }
            }
            if (newObject == null) 
            {
                newObject = new GameObject();
                newObject.transform.parent = this.transform;
                newObject.name = name;
                newObject.AddComponent<MeshFilter>();
                newObject.AddComponent<MeshRenderer>();
            }
            newObject.GetComponent<MeshFilter>().mesh = mesh;
            // Every merged group gets the material of the first collected node with a Renderer for
            // this tag, so sources are assumed to share one material.
            GameObject first = _nodes.Find(n => n.GetComponent<Renderer>() != null);
            if (first != null)
            {
                newObject.GetComponent<Renderer>().material = first.GetComponent<Renderer>().material;
            }
            
            return newObject;
        }
        
        return null;
    }

	public void Combine(string instname, string tag)
    {
        GameObject[] list = GameObject.FindGameObjectsWithTag(tag);
        string[] filter = this._filter.Split(';');
        _nodes = new List<GameObject>();
        _mergeCount = 0;
        foreach (GameObject g in list)
        {
            _CollectNodes(g, filter);
        }

        if (_nodes.Count == 0) 
        {
            return;
        }
        
        // A run is merged when adding the next mesh would push the total past 65535, and that mesh
        // starts the next run. For meshes of 40000, 30000 and 20000 vertices, the total reaches
        // 70000, so [first] is merged and the total restarts at 30000. It then reaches 50000, and
        // the final merge takes the last two.
        int vertexCount = 0;
        List<GameObject> sublist = new List<GameObject>();
        foreach(GameObject o in _nodes)
        {
            MeshFilter mf = o.GetComponent<MeshFilter>();
            if (mf == null || mf.sharedMesh == null) 
            {
                continue;
            }
            vertexCount += mf.sharedMesh.vertexCount;
            if (vertexCount > 65535) 
            {
                _MergeToObject(instname, sublist);
                sublist.Clear();
                vertexCount = mf.sharedMesh.vertexCount;
            }
            sublist.Add(o);
        }
        if (sublist.Count > 0)
        {
            _MergeToObject(instname, sublist);
        }
    }

	// Use this for initialization
	void Start () 
	{
		Combine("Batch1_", "Batch1");
		Combine("Batch2_", "Batch2");
		Combine("Batch3_", "Batch3");
		Combine("Batch4_", "Batch4");
		Combine("Batch5_", "Batch5");
		Combine("Batch6_", "Batch6");
		Combine("Batch7_", "Batch7");
		Combine("Batch8_", "Batch8");
		Combine("Batch9_", "Batch9");
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
