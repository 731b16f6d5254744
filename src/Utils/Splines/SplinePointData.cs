/*
 * Holds one sampled spline point, with its position, its speed along the segment, a horizontal
 * normal and its tangent, plus a helper that extracts positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Splines
{
    public struct SplinePointData
    {
        public Vector3 position;
        public float    velocity;
        
        public Vector3 normal;
        public Vector3 tangent;

        /// <summary>
        /// Copies the positions in order into a new list sized to the input.
        /// </summary>
        public static List<Vector3> ToListOfVector3(List<SplinePointData> data)
        {
            var output = new List<Vector3>(data.Count);

            foreach (var splinePointData in data)
            {
                output.Add(splinePointData.position);
            }

            return output;
        }
    }
}
