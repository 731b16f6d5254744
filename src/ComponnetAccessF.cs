/*
 * On Start, creates a Hoge holder and points its oh field at the main camera's GameObject.
 */
using UnityEngine;

public class ComponnetAccessF : MonoBehaviour
{
	[System.Serializable]
	public class Hoge
	{
		public GameObject oh;
	}
	public Hoge h { get;set; }
	public void Start()
	{
		h = new Hoge();
		h.oh = Camera.main.gameObject;
	}
}
