using System.Collections.Generic;
using UnityEngine;

namespace Utils.Splines.Pipes
{
    /// <summary>
    /// Places an object on a pipe: at the cached spline point for T, turned Angle degrees about the
    /// tangent, Pipe.Radius * RadiusMultiplier away from the pipe axis, facing along the tangent
    /// with its up pointing at the axis. A non-zero RotationSpeed spins it around the pipe.
    /// </summary>
    public class PipeObject : MonoBehaviour
    {
        public Pipe  Pipe;
        public float T;
        public float Angle;

        /// <summary>
        /// Degrees per second added to Angle (spinning gates).
        /// </summary>
        public float RotationSpeed;

        /// <summary>
        /// Scales Pipe.Radius; 0 puts the object on the pipe axis.
        /// </summary>
        public float RadiusMultiplier = 1;

        /// <summary>
        /// True once UpdateTransform has placed the object.
        /// </summary>
        public bool Started;

        /// <summary>
        /// The point at t is only read: GetPointFromCache may hand back the stored cache point.
        /// Angle 0 puts the object on the side the spline normal points to; the direction from the
        /// axis to the object is the rotated normal even when radius is 0.
        /// </summary>
        public static void CalculateTransform(CachedSpline spline, float t, float angleDeg, float radius,
            out Vector3 pos, out Quaternion rot)
        {
            var point = spline.GetPointFromCache(t);
            var tangent = point.tangent.normalized;
            var side = Quaternion.AngleAxis(angleDeg, tangent) * point.normal.normalized;

            pos = point.position + radius * side;
            rot = Quaternion.LookRotation(tangent, -side);
        }

        /// <summary>
        /// The direct children of the object (chain links, speed-pad segments), in hierarchy order.
        /// </summary>
        public static List<Transform> GetChildObjects(PipeObject obj)
        {
            var result = new List<Transform>();
            foreach (Transform child in obj.transform)
            {
                result.Add(child);
            }

            return result;
        }

        private void Update()
        {
            if (!Started || RotationSpeed == 0)
                return;

            Angle += Time.deltaTime * RotationSpeed;
            UpdateTransform();
        }

        public virtual void UpdateTransform()
        {
            Vector3 position;
            Quaternion rotation;
            CalculateTransform(Pipe.Spline, T, Angle, Pipe.Radius * RadiusMultiplier, out position, out rotation);

            transform.position = position;
            transform.rotation = rotation;
            Started = true;
        }

        /// <summary>
        /// Takes the placement of another object and moves there.
        /// </summary>
        public virtual void CopySettings(PipeObject other)
        {
            Pipe = other.Pipe;
            T = other.T;
            Angle = other.Angle;
            RotationSpeed = other.RotationSpeed;
            RadiusMultiplier = other.RadiusMultiplier;

            UpdateTransform();
        }
    }
}
