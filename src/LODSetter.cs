/*
 * Caps shader LOD at 200, drops it to 100 while F3 is held and restores 200 while F2, checked
 * first, is held.
 */
using UnityEngine;

public class LODSetter : MonoBehaviour
{    
	void Start ()
    {
        Shader.globalMaximumLOD = 200;
	}
	
	void Update ()
    {
        if (Input.GetKey(KeyCode.F2))
        {
            Shader.globalMaximumLOD = 200;
        }
        else if (Input.GetKey(KeyCode.F3))
        {
            Shader.globalMaximumLOD = 100;
        }
    }
}
