/*
 * Feeds a fade shader the positions of the children of every object tagged Fadeable, found once at
 * Start, writing each child's world position and inverse squared radius into the material every
 * frame.
 */
using UnityEngine;

public class FadeCollector : MonoBehaviour
{
    public Material fadeMaterial;
    public float[] _fadeableObjRads;

    private GameObject[] _fadeableObjs;
    private Vector4 _fadeParams;
    
    void Start()
    {
        _fadeableObjs = GameObject.FindGameObjectsWithTag("Fadeable");
    }
    
    void Update()
    {
        if (_fadeableObjs != null)
        {
            GameObject currentObj;
            string paramName;
            Vector3 objPos;
            int count = _fadeableObjs.Length;

            for (int j = 0; j < count; j++)
            {
                currentObj = _fadeableObjs[j];

                for (int i = 0; i < currentObj.transform.childCount; i++)
                {
                    objPos = currentObj.transform.GetChild(i).transform.position;
                    paramName = "_Fade" + i;
                    // Radii are indexed by child index, so the array needs at least as many
                    // entries as the largest child count; a radius of 2 gives w = 0.25.
                    float rad = _fadeableObjRads[i];
                    _fadeParams.Set(objPos.x, objPos.y, objPos.z, 1 / (rad * rad));
                    fadeMaterial.SetVector(paramName, _fadeParams);
                }
            }
        }
    }
}
