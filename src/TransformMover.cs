/*
 * Moves this transform from one point to another over a given time at constant speed, then invokes
 * a callback with the transform. Move places the transform and starts the trip, and Update
 * advances it using scaled frame time.
 */
using Unity.Components.Events;
using UnityEngine;

public class TransformMover : MonoBehaviour
{

  System.Action<Transform> _callback;
  float _time;
  Vector3 _dest;
  float _dist;
  bool _moving;

  public void Move(Vector3 from, Vector3 dest, float time, System.Action<Transform> callback)
  {
    transform.position = from;
    _dest = dest;
    _time = time;
    _callback = callback;
    _dist = Vector3.Distance(transform.position, dest);
    _moving = true;
  }

  void Update()
  {
    if (_moving)
    {

      // Speed comes from the starting distance, so 10 units over 2 s moves 5 units per second.
      transform.position = Vector3.MoveTowards(transform.position, _dest, _dist / _time * Time.deltaTime);

      // MoveTowards lands exactly on _dest, so this test ends the trip on the last step.
      if (Vector3.Distance(transform.position, _dest) < 0.0000001f)
      {
        _moving = false;
        EventHelper.Invoke(_callback, transform);

      }
    }
  }

}
