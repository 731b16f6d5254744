/*
 * Each frame this casts a ray along the object's forward axis against Mask and drives the
 * AimTrigger it hits. When the ray hits something else or a disabled trigger, the previous target
 * is deactivated. A newly hit enabled trigger becomes the target and is activated once it lies
 * beyond MinDistance. Objects tagged BlockTag count as misses.
 */
using UnityEngine;

public class AimWatcher : MonoBehaviour
{

  public float MaxDistance = 500.0f;
  public float MinDistance = 100.0f;
  public LayerMask Mask;
  public bool ShowDebugRay = false;
  public string BlockTag = "BlockTargets";

  public AimTrigger _currentTarget;

  void Update()
  {

    var ray = new Ray(transform.position, transform.forward);
    // A MaxDistance of zero gives an unlimited ray.
    var fMaxDistance = float.PositiveInfinity;
    if (MaxDistance != 0)
    {
      fMaxDistance = MaxDistance;
    }

    if (ShowDebugRay)
    {
      Debug.DrawRay(ray.origin, ray.direction * fMaxDistance, Color.red);
    }
    bool isHit = false;
    RaycastHit hit;
    if (Physics.Raycast(ray, out hit, fMaxDistance, Mask) && hit.collider != null &&
    hit.collider.transform.gameObject.tag != BlockTag)
    {
      isHit = true;
      // Distance is measured to the hit object's transform position, not to the hit point.
      var dist = Vector3.Distance(transform.position, hit.collider.transform.position);
      var watchAble = hit.collider.gameObject.GetComponent<AimTrigger>();

      if (_currentTarget != null && (watchAble != _currentTarget || !watchAble.enabled))
      {
        _currentTarget.Deactivate();
      }

      if (watchAble != null && !watchAble.enabled)
      {
        watchAble = null;
      }

      // A MinDistance of zero turns the minimum off. Otherwise a closer hit leaves _currentTarget
      // as it was. For example, with MinDistance 100 and an object 80 away, nothing is activated.
      if (dist > MinDistance || MinDistance == 0)
      {
        _currentTarget = watchAble;

        if (_currentTarget != null)
        {
          _currentTarget.Activate();
        }
      }


    }

    // A miss deactivates the target but keeps the reference, so a later hit on the same trigger
    // activates it again.
    if (!isHit && _currentTarget != null)
    {
      _currentTarget.Deactivate();
    }

  }
}
