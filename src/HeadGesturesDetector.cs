/*
 * Detects a dip of the head from sampled head pitch. While recording, Update adds a snapshot about
 * every _freq seconds of real time to a sliding window about Duration long. CheckGestures then
 * compares the first, middle and last angles. When the middle sample points closer to straight
 * down than both ends by more than HitAmplitude or NodAmplitude, the matching flags are set,
 * provided the sideways deviation stays under MaxHAngle. WaitForGesture polls those flags as a
 * coroutine. Nothing is sampled until StartDetection runs, which TestMode triggers in the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Components.Logs;

/// <summary>
/// Not robust! For demo purpose only!
/// </summary>
public class HeadGesturesDetector : MonoBehaviour
{


  [System.Flags]
  public enum HeadGesture
  {
    None = 0,
    Nod = 1,
    Hit = 2
  }

  public float Duration = 1.0f;
  [Range(0, 90)]
  public float NodAmplitude = 10.0f;
  [Range(0, 90)]
  public float HitAmplitude = 10.0f;
  [Range(0, 45)]
  public float MaxHAngle = 10.0f;

  public AimTrigger NodZoneTrigger;

  /// <summary>
  /// Sampling interval in seconds of real time.
  /// </summary>
  private float _freq = 0.1f;
  private List<Snapshot> _keys = new List<Snapshot>();

  private bool _gestureDetected = false;
  private HeadGesture _lastGestures = HeadGesture.None;

  public List<Transform> Heads;
  Transform _head;
  public Transform Head
  {
    get
    {
      // The first active head in Heads is cached. If there is none, this object's transform is
      // used and cached instead.
      if (_head == null && Heads != null)
      {
        foreach (var h in Heads)
        {
          if (h != null && h.gameObject.activeSelf && h.gameObject.activeInHierarchy)
          {
            _head = h;
            Log.Debug("gesture head found on object '{0}'", _head.name);
            break;
          }
        }

      }
      if (_head == null)
      {
        Log.Debug("gesture head not found, using object '{0}'", name);
        _head = transform;
      }

      return _head;
    }
  }

  public bool TestMode;
  int _limit = 0;

  void Start()
  {
    // TestMode is forced off outside the editor.
    if (!Application.isEditor)
    {
      TestMode = false;
    }
    // Window size in samples: Duration 1.0 divided by _freq 0.1 gives 10. It is computed only
    // here, so later changes to Duration have no effect.
    _limit = Mathf.CeilToInt(Duration / _freq);

    if (TestMode)
    {
      StartDetection();
    }

  }

  public void StartDetection()
  {
    Log.Debug("detector: enabled");
    _keys.Clear();
    _isRecording = true;
  }

  public void StopDetection()
  {
    Log.Debug("detector: disabled");
    _isRecording = false;
    _keys.Clear();
  }

  float _lastSnapshotTime = 0;
  bool _isRecording = false;

  void Update()
  {

    if (!_isRecording)
    {
      return;
    }


    if (Time.realtimeSinceStartup - _lastSnapshotTime > _freq)
    {
      _keys.Add(TakeSnapshot());

      // The oldest sample is dropped when the count reaches _limit, so at most _limit - 1 samples
      // remain (9 for _limit 10).
      if (_keys.Count >= _limit)
      {
        _keys.RemoveAt(0);
      }

      _lastSnapshotTime = Time.realtimeSinceStartup;
      CheckGestures(_keys);
    }

  }

  private void CheckGestures(List<Snapshot> keys)
  {
    // Checks start only once the window holds _limit - 1 samples.
    if (keys.Count < _limit - 1)
    {
      return;
    }
    // A null snapshot marks a sample where the head looked too far up or down. Such windows are
    // not evaluated.
    if (keys[0] == null || keys[keys.Count - 1] == null || keys[keys.Count / 2] == null)
    {
      return;
    }
    // Flags are reset on every full check, so a detected gesture stays visible only until the next
    // sample.
    _lastGestures = HeadGesture.None;
    _gestureDetected = false;

    float a0 = (float)System.Math.Round(keys[0].Angle, 2);
    float a1 = (float)System.Math.Round(keys[keys.Count / 2].Angle, 2);
    float a2 = (float)System.Math.Round(keys[keys.Count - 1].Angle, 2);

    float l0H = keys[0].HAngle;
    float l1H = keys[keys.Count / 2].HAngle;
    float maxH = Mathf.Max(keys[keys.Count - 1].HAngle, Mathf.Max(l0H, l1H));


    if (a0 > a1 && a2 > a1 && MaxHAngle > maxH)
    {
      // Depth of the dip, for example a0 30, a1 15, a2 28 gives 29 - 15 = 14. That is above the
      // default amplitudes of 10, so both Hit and Nod are set.
      float dif0 = (a0 + a2) / 2.0f - a1;

      if (dif0 > HitAmplitude)
      {
        _lastGestures = HeadGesture.Hit;
        _gestureDetected = true;
      }

      if (dif0 > NodAmplitude)
      {
        _lastGestures |= HeadGesture.Nod;
        _gestureDetected = true;
      }

      if (_gestureDetected)
        Log.Debug("detector: '{0}' gesture detected", _lastGestures);

    }

  }

  public IEnumerator WaitForGesture(HeadGesture g, float timeout)
  {

    var endTime = Time.realtimeSinceStartup + timeout;

    do
    {
      // With a nonzero timeout, the coroutine ends once the timeout passes as if the gesture had
      // arrived. A timeout of zero waits until the gesture is seen.
      if (timeout != 0 && Time.realtimeSinceStartup > endTime)
      { //emulate
        Log.Debug("detector: timeouted, emulating that gesture received");
        yield break;
      }
      yield return null;
    }
    while (!(_gestureDetected && ((_lastGestures & g) == g)));

  }

  class Snapshot
  {

    public float Time;
    public float Angle;
    public float HAngle;
    public Vector3 Position;

    public Snapshot(float angle, float t, Vector3 pos, float hangle)
    {
      Angle = angle;
      Time = t;
      Position = pos;
      HAngle = hangle;
    }

  }

  private Snapshot TakeSnapshot()
  {

    var projectedForward = Vector3.ProjectOnPlane(Head.forward, Vector3.right).normalized;
    // Forward is projected onto the plane perpendicular to world right. A dot product below 0.5
    // means more than 60 degrees between them, and the sample becomes null.
    if (Vector3.Dot(projectedForward, Head.forward) < 0.5)
    {
      return null;//looking to down/up
    }
    var point = Head.position + projectedForward * 20.0f;

    // Angle is measured from straight down within that plane. HAngle is how far the real forward
    // leaves the plane.
    return new Snapshot(Vector3.Angle(projectedForward, -1.0f * Vector3.up), Time.realtimeSinceStartup, point, Vector3.Angle(projectedForward, Head.forward));

  }

}
