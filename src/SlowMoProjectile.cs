/*
 * Flies toward the target given to Fire, covering the starting distance in _time seconds of scaled
 * time. Within the target's sphere radius, it spawns and plays an explosion, then destroys itself.
 */
using App.Controllers;
using UnityEngine;

public class SlowMoProjectile : MonoBehaviour
{
  Transform _target;
  public float _time = 0.5f;

  float _distance;

  float _radius;
  Vector3 GetTargetPos()
  {
    return transform.InverseTransformPoint(_target.position);
  }

  public void Fire(Transform target)
  {
    _target = target;
    // Fire needs a SphereCollider on the target. Its local radius is used without scale.
    _radius = target.GetComponent<SphereCollider>().radius;
    _distance = Vector3.Distance(_target.transform.position, transform.position);

  }
  // Update is called once per frame
  void Update()
  {
    if (_target != null)
    {
      // Speed is fixed when fired. A target 10 units away with _time 0.5 gives 20 units per
      // second, even if the target moves.
      transform.position = Vector3.MoveTowards(transform.position, _target.transform.position, _distance * Time.deltaTime / _time);

      if (Vector3.Distance(_target.transform.position, transform.position) < _radius)
      { //explosion
        var exp = SceneFactory.Instantiate("racing/explosion");
        exp.transform.position = transform.position;
        exp.GetComponent<Animator>().Play("explosion");
        // The explosion object is removed 0.9 s later.
        Destroy(exp, 0.9f);
        Destroy(gameObject);
      }
    }
  }

}
