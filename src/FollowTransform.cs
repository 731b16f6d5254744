using UnityEngine;

/// <summary>
/// Простое слежение за ранее назначенно скоростью следующим.
/// </summary>
public class FollowTransform : MonoBehaviour
{

    public Transform Target;

    // Update is called once per frame
	void Update ()
    {
        // Copies position every frame with no smoothing, so Target must be assigned.
        this.transform.position = this.Target.position;
	}
}
