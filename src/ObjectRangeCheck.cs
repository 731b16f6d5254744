/*
 * Records renderers that come within a cube of half-width distance around the main camera, and on
 * the first F10 press writes the top-level names of matching objects to a text file. Objects are
 * gathered once at Start, and names are only ever added. The same pass assigns the marker material
 * to objects whose name was never recorded.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ObjectRangeCheck : MonoBehaviour
{
	public float distance = 500;
	public Material marker;
    public string path = @"C:\path\";
    public bool appendFileData = true;
    
    private Dictionary<string, GameObject> _closeObjs = new Dictionary<string, GameObject>();
    private GameObject[] _objects;
    private Bounds _bounds;
    private bool _saved;

    /// <summary>
    /// Returns the ancestor directly below the hierarchy root, or the object itself when it is a
    /// root or a root's child. For A &gt; B &gt; C, C collects [C, B, A] and index Count - 2 gives
    /// B; a root collects [object, null] and gives itself.
    /// </summary>
    private GameObject GetParent(GameObject go)
    {
        Transform parent = go.transform.parent;
        List<Transform> parentList = new List<Transform>() { go.transform, parent };
        
        while (parent != null)
        {
            parent = parent.parent;

            if (parent != null)
            {
                parentList.Add(parent);
            }
        }
        
        return parentList[parentList.Count - 2].gameObject;
    }
    
    void Start()
	{
        // Bounds start at zero size, so expanding by twice the distance gives extents equal to it:
        // 500 yields a 1000-unit cube.
        _bounds.Expand(2 * Mathf.Abs(distance));
        _objects = FindObjectsOfType<GameObject>();
        Debug.LogWarning(" ||| Checking distance of "+ _objects.Length+" objects");
    }
		
	void Update ()
    {
        _bounds.center = Camera.main.transform.position;

        if (!_saved && Input.GetKey(KeyCode.F10))
        {
            _saved = true;
            List<string> names = new List<string>();
            int count = _objects.Length;
            GameObject obj;
            Renderer rend;

            for (int j = 0; j < count; j++)
            {
                obj = _objects[j];
                // Objects destroyed since Start are skipped.
                if (obj == null) continue;

                // Matching is by name, so any object sharing a name with a recorded one counts as
                // close, and a parent can be listed more than once.
                if (_closeObjs.TryGetValue(obj.name, out _))
                {
                    GameObject parent = GetParent(obj);
                    names.Add(parent.name);
                }
                else
                {
                    rend = obj.GetComponent<Renderer>();
                    if (rend != null && marker != null)
                    {
                        rend.material = marker;
                        Renderer[] rends = obj.GetComponentsInChildren<Renderer>();

                        for (int i = 0; i < rends.Length; i++)
                        {
                            rends[i].material = marker;
                        }
                    }
                }
            }

            string sceneName = "some_scene";
            // A distance of 500 writes 500_some_scene.txt inside path.
            string fileName = (int) distance + "_" + sceneName + ".txt";

            if (appendFileData)
            {
                using (StreamWriter sw = File.AppendText(Path.Combine(path, fileName)))
                {
                    foreach (string name in names)
                    {
                        sw.WriteLine(name);
                    }
                }
            }
            else
            {
                File.WriteAllLines(Path.Combine(path, fileName), names.ToArray());
            }
        }

        // Runs after the F10 branch, so objects first entering range on that frame are not in the
        // file.
        int bCount = _objects.Length;
        for (int j = 0; j < bCount; j++)
        {
            GameObject obj = _objects[j];
            if (obj == null) continue;
            var rend = obj.GetComponent<Renderer>();

            // TryAdd keeps the first object seen under a name and logs only on that first
            // addition.
            if (rend != null && _bounds.Intersects(rend.bounds) && _closeObjs.TryAdd(obj.name, obj))
            {
                Debug.LogWarning(" ||| Added potential close object: "+obj.name);
            }
        }
    }
}
