/*
 * Moves an object along a spline from its current T to the end and destroys it on arrival. Its
 * position is offset from the curve by a fixed random vector plus a point on a ring around the
 * tangent. Init must run before the first Update, because Update reads Spline.
 */
using UnityEngine;
using Utils.Splines;

public class CreepController : MonoBehaviour {

    public Spline Spline;
    [Range(0, 100)]
    public float Deviations = 3;
    [Range(0, 100)]
    public float Speed = 10;
    [Range(0, 1)]
    public float T;
    private Vector3 _offset;
    private float _angle;
    private float _angleOffset;
    private float _dOffset;

    public void Init(Spline spline, float dev, float speed)
    {
        Spline = spline;
        Deviations = dev;
        // Example: speed 10, dev 3 and a random value of 0.5 give 10 + 10*0.5*3/10 = 11.5; the
        // result ranges from speed up to speed*(1 + dev/10).
        Speed = speed + speed * Random.value * Deviations / 10;
        _offset = GetRandomVector3(10);
        _angleOffset = 360 * Random.value;
        // Ring radius is between 10 and 15.
        _dOffset = 10 + Random.value * 5;
    }

    private Vector3 GetRandomVector3(float range)
    {
        return new Vector3((Random.value - 0.5f) * range, (Random.value - 0.5f) * range, (Random.value - 0.5f) * range);
    }

    private void Update()
    {

        // T advances Speed/10000 per frame, so the pace depends on frame rate; Speed 10 takes
        // about 1000 frames to go from 0 to 1.
        T = Mathf.Clamp01(Mathf.MoveTowards(T, 1, Speed / 10000));
        Vector3 offset = Spline.GetNormalAt(T, Vector3.up).normalized;
        // Rotating the normal around the tangent by a fixed random angle gives each creep its own
        // spot on the ring.
        Quaternion rot = Quaternion.AngleAxis(_angleOffset, Spline.GetTangentAt(T).normalized);
        transform.position = Spline.GetPositionAt(T) + _offset + _dOffset * (rot * offset);
        transform.Rotate(Vector3.forward, Mathf.MoveTowards(_angle, 360, Time.deltaTime * 30 * Random.value));
        if (_angle >= 360) _angle = 0;
        if (T == 1)
        {
            Destroy(gameObject);
        }

    }
}
