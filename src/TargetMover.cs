/*
 * Orbits this object around Center on a sphere of Radius. Three Euler angles advance at different
 * rates so the path wanders over the sphere, and the object turns with that rotation. If Center or
 * its children have a sphere collider, Radius becomes its radius plus 2 units. Update stops while
 * the object's renderer is invisible and resumes when it is seen.
 */
using UnityEngine;
using Unity.Components.Logs;

public class TargetMover : MonoBehaviour
{
  public float Radius = 20.0f;
  public float RotationSpeed = 50.0f;
  public Transform Center;

  Vector3 _lastRotation;

  void Start()
  {
    _lastRotation = UnityUtils.GetRandomVector3(360.0f);
    FillRadius();
  }

  void OnBecameInvisible()
  {
    enabled = false;
  }

  void OnBecameVisible()
  {
    enabled = true;
  }

  private void FillRadius()
  {
    if (Center != null)
    {
      var col = Center.GetComponent<SphereCollider>();
      if (col == null)
      {
        col = Center.GetComponentInChildren<SphereCollider>();
      }
      if (col != null) Radius = col.radius + 2.0f;
    }
  }

  public void SetCenter(Transform center)
  {
    Center = center;
    FillRadius();
  }

  void Update()
  {
    MoveOnSphere(Center.position, Time.deltaTime, true);
  }

  public void MoveOnSphere(Vector3 center, float delta, bool rotate)
  {

    _lastRotation += new Vector3(1, .1f, .3f) * RotationSpeed * delta;

    // Angles wrap only once one exceeds 360, so an x of 365 becomes 5.
    if (_lastRotation.x > 360.0f || _lastRotation.y > 360.0f || _lastRotation.z > 360.0f)
    {
      _lastRotation = new Vector3(_lastRotation.x % 360.0f, _lastRotation.y % 360.0f, _lastRotation.z % 360.0f);
    }

    var rotation = Quaternion.Euler(_lastRotation);
    if (rotate)
    {
      transform.rotation = rotation;
    }

    // The object sits Radius behind center along the rotated forward axis, so when rotated it
    // faces the center.
    transform.position = rotation * new Vector3(0, 0, -Radius) + center;
  }

}
