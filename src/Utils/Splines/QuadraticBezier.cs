/*
 * Evaluates a quadratic Bézier curve from three control points and samples it at evenly spaced
 * parameter steps.
 */
using UnityEngine;

namespace Utils.Splines
{
    public class QuadraticBezier
    {
        private int _division = 32;
        private Vector3 _p0;
        private Vector3 _p1;
        private Vector3 _p2;

        public Vector3 P0 => _p0;
        public Vector3 P1 => _p1;
        public Vector3 P2 => _p2;

        public int Division
        {
            get => _division;
            set => _division = value;
        }

        public QuadraticBezier(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            _p0 = p0;
            _p1 = p1;
            _p2 = p2;
        }

        public Vector3    GetPointAtTime(float t)
        {
            // Bernstein form: at t = 0.5 the weights are 0.25, 0.5 and 0.25, so the point is P0/4
            // + P1/2 + P2/4.
            return (1 - t) * (1 - t) * _p0 + 2 * t * (1 - t) * _p1 + t * t * _p2;
        }

        public Vector3[] GetTesselatedPoints(int division)
        {
            // Returns division + 1 points from t = 0 to about t = 1; with division 4 the steps are
            // 0, 0.25, 0.5, 0.75 and 1. The last t is built by summing steps, so it can differ
            // slightly from 1. The Division property is not read here.
            Vector3[] tesselatedPoints = new Vector3[division + 1];
            float step = 1f / division;
            float t = step;

            tesselatedPoints[0] = GetPointAtTime(0);

            for (int i = 1; i < tesselatedPoints.Length; i++)
            {
                tesselatedPoints[i] = GetPointAtTime(t);
                t += step;
            }

            return tesselatedPoints;
        }
    }
}
