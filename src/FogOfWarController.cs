/*
 * Each frame copies this object's world position into the fog plane material's _Position, and
 * GetRadius reads that material's _FogRadius.
 */
using UnityEngine;
 
public class FogOfWarController : MonoBehaviour
{
	public Transform FogOfWarPlane;
	
	void Update() {
		FogOfWarPlane.GetComponent<Renderer>().material.SetVector ("_Position", transform.position);
	}
	
	public float GetRadius () {
		return FogOfWarPlane.GetComponent<Renderer>().material.GetFloat ("_FogRadius");
	}
	
	void FixedUpdate () {
		
	}
}
