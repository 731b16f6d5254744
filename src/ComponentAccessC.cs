/*
 * Holds an integer and a serializable nested object linking one ComponentAccessB with GameObjects.
 */
using UnityEngine;

public class ComponentAccessC : MonoBehaviour
{
	public int hoge;
	public SerializedClass serializeClass;
	[System.Serializable]
	public class SerializedClass
	{
		public ComponentAccessB accessb;
		public GameObject[] objects;
	}
}
