/*
 * Makes this object follow RotationInitiator's turning only after the initiator swings past angle
 * limits taken from two corner markers. Start records the initiator's forward and this object's
 * rotation and derives a horizontal and a vertical limit from LLMarker and RTMarker. Update
 * measures the initiator's deviation in the XZ and YZ planes and latches which side a limit was
 * crossed on. Per axis it then snaps (Keyhole) or eases (Elastic) this object's yaw or pitch, and
 * outside the zone it eases back toward the stored rotation. Gizmos draw the marker rectangle and
 * sight lines.
 */
using System;
using UnityEngine;

public class DelayedRotation : MonoBehaviour
{
    public RotationType VerticalRotation = RotationType.Keyhole;
    public RotationType HorizontalRotation = RotationType.Keyhole;

    public float ElasticK = 50f;

    public Transform RotationInitiator;

    public Transform LLMarker;
    public Transform RTMarker;

    private Vector3 _originalForward;
    private Quaternion _originalRotation;
    private bool _inRotationHZone;
    private bool _inRotationVZone;

    // angles of deviations to trigger keyholed rotation
    private float _hAngleLimit;
    private float _vAngleLimit;
    private float _backCorrectionK = 10f;

    private float _hEnterSign = 1f;
    private float _vEnterSign = 1f;

    private void Start()
    {
        if (RotationInitiator == null)
        {
            Unity.Components.Logs.Log.Debug("RotationInitiator not found, DelayedRotation disabled.");
            // Destroy waits for the frame's end, so Update is stopped now.
            enabled = false;
            Destroy(this);
            return;
        }
        _originalForward = RotationInitiator.forward;
        _originalRotation = transform.rotation;
        // find angles

        var trans = RotationInitiator;
        // Both markers must be assigned once an initiator exists, or Start throws here.
        var ll = LLMarker.position;
        var rt = RTMarker.position;

        // Horizontal limit: angle from the original forward to LLMarker moved to the initiator's
        // height; e.g. a marker 10 to the side and 10 ahead gives 45 degrees.
        Vector3 vpos = new Vector3(ll.x, trans.position.y, ll.z);
        Vector3 forward = _originalForward;

        var direction = Vector3.Normalize(vpos - trans.position);
        _hAngleLimit = Vector3.Angle(forward, direction);

        // Vertical limit uses RTMarker with x replaced by the initiator's x, so only height and
        // depth differ.
        vpos = new Vector3(trans.position.x, rt.y, rt.z);
        direction = Vector3.Normalize(vpos - trans.position);
        _vAngleLimit = Vector3.Angle(forward, direction);
    }

    /// <summary>
    /// Unsigned angle, 0 to 180, between the original and current forward projected onto XZ.
    /// </summary>
    private float GetHAngle()
    {
        return Vector2.Angle(new Vector2(_originalForward.x, _originalForward.z), 
            new Vector2(RotationInitiator.forward.x, RotationInitiator.forward.z));
    }
    private float GetHTrend()
    {
        // The Vector2 values widen to Vector3 with z = 0, so the cross product's z is a.x*b.y -
        // a.y*b.x, whose sign gives the turn direction.
        return Vector3.Cross(new Vector2(_originalForward.x, _originalForward.z),
            new Vector2(RotationInitiator.forward.x, RotationInitiator.forward.z)).z;
    }
    private float GetVAngle()
    {
        return Vector2.Angle(new Vector2(_originalForward.y, _originalForward.z), 
            new Vector2(RotationInitiator.forward.y, RotationInitiator.forward.z));
    }
    private float GetVTrend()
    {
        // Same sign test in the (y, z) plane.
        return Vector3.Cross(new Vector2(_originalForward.y, _originalForward.z),
            new Vector2(RotationInitiator.forward.y, RotationInitiator.forward.z)).z;
    }

    private void Update()
    {
        var vAngle = GetVAngle();
        var hAngle = GetHAngle();

        // entered H zone
        bool enteredHZone = hAngle > _hAngleLimit;
        // entered V zone
        bool enteredVZone = vAngle > _vAngleLimit;
        // change state if
        if (enteredHZone && !_inRotationHZone)
        {
            // The side is latched only on the frame the zone is entered, so it holds even if the
            // trend flips while inside.
            _hEnterSign = GetHTrend() > 0 ? 1 : -1;
        }
        _inRotationHZone = enteredHZone;

        if (enteredVZone && !_inRotationVZone)
        {
            // The vertical sign is inverted relative to its trend.
            _vEnterSign = GetVTrend() > 0 ? -1 : 1;
        }
        _inRotationVZone = enteredVZone;

        // horizontal rotation
        if (HorizontalRotation != RotationType.None)
        {
            if (_inRotationHZone)
            {
                // mimic horizontal rotation
                var hAngR = RotationInitiator.rotation.eulerAngles.y + _hEnterSign * _hAngleLimit + 180;
                // Target yaw is the initiator's yaw shifted by the limit toward the entry side,
                // plus a half turn; e.g. yaw 60, limit 20, sign +1 gives 260.
                var euler = transform.rotation.eulerAngles; // current
                var target = new Vector3(euler.x, hAngR, euler.z);
                if (HorizontalRotation == RotationType.Elastic)
                {
                    // elastic case
                    var k = ElasticK * Time.smoothDeltaTime;
                    // Lerp clamps its factor to 1, so with ElasticK 50 and a frame of 0.02 s the
                    // target is reached in one frame.
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(target), k);
                }
                else if (HorizontalRotation == RotationType.Keyhole)
                {
                    // keyhole case
                    transform.rotation = Quaternion.Euler(target);
                }
            }
            else
            {
                // back correction
                var euler = _originalRotation.eulerAngles;
                // Back correction keeps the current pitch and eases yaw and roll back to the
                // original at 10 times the smoothed frame time.
                euler.x = transform.rotation.eulerAngles.x;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(euler),
                    Time.smoothDeltaTime * _backCorrectionK);
            }
        }

        // vertical rotation
        if (VerticalRotation != RotationType.None)
        {
            // The vertical pass reads the rotation already written by the horizontal pass this
            // frame, so the two passes depend on their order.
            if (_inRotationVZone)
            {
                // mimic vertical rotation
                var vAngR = 360 - (RotationInitiator.rotation.eulerAngles.x + _vEnterSign * _vAngleLimit);
                // vAngR = 360 - (pitch + sign*limit); e.g. pitch 10, limit 15, sign 1 gives 335,
                // i.e. -25 degrees.
                var euler = transform.rotation.eulerAngles;
                var target = new Vector3(vAngR, euler.y, euler.z); // mimic vertical

                if (VerticalRotation == RotationType.Elastic)
                {
                    // elastic case
                    var k = ElasticK * Time.smoothDeltaTime;
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(target), k);
                }
                else if (VerticalRotation == RotationType.Keyhole)
                {
                    // keyhole case
                    transform.rotation = Quaternion.Euler(target);
                }
            }
            else
            {
                // back correction
                var euler = _originalRotation.eulerAngles;
                // Keeps the current yaw and eases pitch and roll back to the original.
                euler.y = transform.rotation.eulerAngles.y;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(euler),
                    Time.smoothDeltaTime * _backCorrectionK);
            }
        }
    }


    private void OnDrawGizmos()
    {
        if (LLMarker == null || RTMarker == null || RotationInitiator == null)
            return;
        var ll = LLMarker.position;
        var rt = RTMarker.position;
        // lt and rl are the remaining corners of the rectangle that has LL and RT as opposite
        // corners.
        var lt = new Vector3(ll.x, rt.y, ll.z);
        var rl = new Vector3(rt.x, ll.y, rt.z);

        var trans = RotationInitiator;
        Vector3 vpos = new Vector3(ll.x, trans.position.y, ll.z);
        Vector3 forward = trans.forward;
        
        Gizmos.DrawLine(trans.position, trans.position + 10f * forward);
        Gizmos.DrawLine(trans.position, trans.position + 10f * Vector3.Normalize(vpos - trans.position));
        Gizmos.DrawLine(trans.position, trans.position + 10f * Vector3.Normalize(lt - trans.position));
        Gizmos.color = Color.yellow;

        Gizmos.DrawLine(ll, rl);
        Gizmos.DrawLine(rt, lt);
        Gizmos.DrawLine(ll, lt);
        Gizmos.DrawLine(rl, rt);
        Gizmos.DrawWireSphere(ll, 0.1f);
        Gizmos.DrawWireSphere(rt, 0.1f);
    }

    /// <summary>
    /// None leaves an axis alone, Keyhole snaps to the target and Elastic eases toward it.
    /// </summary>
    public enum RotationType {
        None,
        Keyhole,
        Elastic
    }
}
