/*
 * Reports whether a world point is nearer than the attached camera's far clip distance minus
 * FAR_CLIP_PLANE_OFFSET; e.g. a far plane of 1000 with an offset of 50 means nearer than 950.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour {

    public float FAR_CLIP_PLANE_OFFSET = 50f;

    public bool IsPointVisible(Vector3 point)
    {
       return Vector3.Distance(point, transform.position) < GetComponent<Camera>().farClipPlane - FAR_CLIP_PLANE_OFFSET;
    }
}
