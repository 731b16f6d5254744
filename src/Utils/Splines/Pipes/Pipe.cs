/*
 * Holds a pipe's radius and the cached spline its shape follows.
 */
using UnityEngine;
using Utils.Splines;

namespace Utils.Splines.Pipes
{
    public class Pipe : MonoBehaviour
    {
        public float         Radius;
        public CachedSpline  Spline;
    }
}
