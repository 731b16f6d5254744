using System.Collections.Generic;
using UnityEngine;

namespace Utils.Splines.Pipes
{
    /// <summary>
    /// A chain of links on a pipe: the first child stays at the group's Angle, the others are turned
    /// about the pipe axis evenly up to Angle + AngleRange (the last child).
    /// </summary>
    public class PipeLinearGroup : PipeObject
    {
        /// <summary>
        /// Degrees about the pipe axis between the first and the last link; negative turns the
        /// other way.
        /// </summary>
        public float AngleRange;

        private List<Transform>  _links;
        private List<Vector3>    _linkPositions;
        private List<Quaternion> _linkRotations;

        /// <summary>
        /// The links' own local poses are taken on the first call and each call spreads from them,
        /// so calling again does not add up. Links destroyed before the first call are left out.
        /// </summary>
        public override void UpdateTransform()
        {
            base.UpdateTransform();

            if (_links == null)
            {
                _links = GetChildObjects(this);
                _linkPositions = new List<Vector3>();
                _linkRotations = new List<Quaternion>();
                foreach (var link in _links)
                {
                    _linkPositions.Add(link.localPosition);
                    _linkRotations.Add(link.localRotation);
                }
            }

            // The object faces along the tangent, so the pipe axis runs along local forward
            // through the spline point.
            var axisPoint = transform.InverseTransformPoint(Pipe.Spline.GetPointFromCache(T).position);
            var count = _links.Count;
            for (var i = 0; i < count; i++)
            {
                if (_links[i] == null)
                    continue;

                var k = count > 1 ? (float) i / (count - 1) : 0f;
                var turn = Quaternion.AngleAxis(AngleRange * k, Vector3.forward);
                _links[i].localPosition = axisPoint + turn * (_linkPositions[i] - axisPoint);
                _links[i].localRotation = turn * _linkRotations[i];
            }
        }

        public override void CopySettings(PipeObject other)
        {
            var group = other as PipeLinearGroup;
            if (group != null)
            {
                AngleRange = group.AngleRange;
            }

            base.CopySettings(other);
        }
    }
}
