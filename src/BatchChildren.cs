using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "Запекает" объекты в один большой mesh
/// </summary>
public class BatchChildren : MonoBehaviour
{

    public int MAX_OBJECTS = 5;
    /// <summary>
    /// Запекать рекурсивно (дочерние объекты уже запекщенных объектов)
    /// </summary>
    public bool Recursively;
    /// <summary>
    /// В старте объект стартует первым.
    /// </summary>
	void Start()
    {
	    Batch(transform, Recursively);
	}

    /// <summary>
    /// Батчим(запекаем) дочерние объекты на трансформе
    /// </summary>
    /// <param name="t">Трансформ, который мы батчим</param>
    /// <param name="rec">Статичность должна быть рекурсивной</param>
    void Batch(Transform t, bool rec)
    {        
        var k = 0;
        var j = 0;
        var gos = new List<GameObject>();
		var list = new List<Transform>();
		foreach (Transform tr in t)
		{
			list.Add(tr);
		}
		list.Sort(UnityUtils.CompareTransform);
		foreach (Transform tr in list)
        {
            j++;
            if(tr.GetComponent<MeshRenderer>() != null)
                gos.Add(tr.gameObject);
        
            // Flushes every MAX_OBJECTS renderers and once more at the last child. Twelve
            // renderers with MAX_OBJECTS 5 give batches of 5, 5 and 2.
            if (gos.Count >= MAX_OBJECTS || j == t.childCount) 
            {            
                // Batch roots are hidden and never saved. The counter k is local, so it restarts
                // in every recursive call.
                var go = new GameObject(string.Format("batch {0}/{1}", gameObject.name, k))
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
                StaticBatchingUtility.Combine(gos.ToArray(), go);                           
                gos.Clear();
                k++;
            }

            // Each child is recursed into right after its grouping step, and each level has its
            // own group and counter.
            if (rec)
            {
                Batch(tr, rec);
            }
        }
    }
    
}
