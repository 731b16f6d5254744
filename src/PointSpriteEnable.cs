/*
 * Removes itself from its GameObject on Start; the GameObject remains.
 */
using UnityEngine;

public class PointSpriteEnable : MonoBehaviour
{
    void Start()
	{
        Destroy(this);
    }
	
	void Update () {
		
	}
}
