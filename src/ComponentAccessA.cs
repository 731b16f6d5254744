/*
 * Holds one Transform reference, assigned in the inspector, in field acceess.
 */
using UnityEngine;

public class ComponentAccessA : MonoBehaviour
{
	public Transform acceess;
}
