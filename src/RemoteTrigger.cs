using System;
using UnityEngine;

/// <summary>
/// Passes its own trigger contacts to whoever listens, so a script elsewhere (the racer's back
/// trigger) can react to colliders entering this object.
/// </summary>
public class RemoteTrigger : MonoBehaviour
{
	public event Action<Collider> OnTriggerEntered;

	private void OnTriggerEnter(Collider other)
	{
		if (OnTriggerEntered != null)
			OnTriggerEntered(other);
	}
}
