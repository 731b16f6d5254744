/*
 * Builds a Hermite-based spline through the child transforms of a parent, in sibling order, and
 * samples it into a point cache. UpdateCurve re-reads the children into the node list, and
 * RebuildCurve turns that list into Cache and sets Length. Adding, removing or moving nodes leaves
 * Cache as it was, so RebuildCurve must run before Cache is read again. Position, velocity,
 * tangent and normal queries evaluate the nodes directly, with t running from 0 to 1 over the
 * whole curve.
 */
using System.Collections.Generic;
using UnityEngine;
// ReSharper disable All

namespace Utils.Splines
{
    /// <summary>
    /// Catmull-Rom Spline
    /// </summary>
    public class Spline : ISpline
    {
        public const bool                 MODIFY_BORDER_TANGENTS = false;
        
        /// <summary>
        /// Samples from the last RebuildCurve; each segment's end sample repeats as the next
        /// segment's start.
        /// </summary>
        private List<SplinePointData> _cache = new List<SplinePointData>();
        private List<Transform>       _nodes = new List<Transform>();
        private Transform             _parent;

        /// <summary>
        /// Sample intervals per segment; each segment yields _division + 1 points.
        /// </summary>
        private int     _division = 16;
        /// <summary>
        /// Scales the neighbor differences used as end tangents; 0.5 gives half the distance
        /// between a node's two neighbors.
        /// </summary>
        private float   _tension  = 0.5f;
        /// <summary>
        /// Sum of straight distances between consecutive nodes, not arc length.
        /// </summary>
        private float   _length   = 1;
        private bool    _closed   = true;

        public List<SplinePointData> Cache => _cache;
        public List<Transform> Nodes => _nodes;

        public int Division
        {
            get => _division;
            set => _division = value; 
        }
        
        public float Tension
        {
            get => _tension;
            set => _tension = value;
        }

        public float Length
        {
            get => _length;
            set => _length = value;
        }
        
        public bool Closed
        {
            get => _closed;
            set => _closed = value;
        }

        public Spline(Transform parent)
        {
            _parent = parent;
            UpdateCurve();
        }

        /// <summary>
        /// Replaces the nodes with points sampled along the current curve every step of t, keeping
        /// a sample only when it lies at least distance, measured in a straight line, from the last
        /// kept point. All samples are taken before any node is destroyed, because GetPositionAt
        /// reads the current nodes.
        /// </summary>
        public void Uniform(float step, float distance)
        {
            if (_nodes.Count < 2)
                return;
            
            List<Vector3> nodes = new List<Vector3>();

            Vector3 prevPoint = _nodes[0].position;
            nodes.Add(prevPoint);

            // Float accumulation of `step` can skip t = 1 exactly, which is why the end point is
            // added separately below. A closed curve ends at its first node, which is already kept.
            for (float i = 0; i <= 1; i += step)
            {
                Vector3 point = GetPositionAt(i);
                
                if (Vector3.Distance(point, prevPoint) >= distance)
                {
                    nodes.Add(point);

                    prevPoint = point;
                }
            }

            Vector3 finalPoint = GetPositionAt(1);

            if (!_closed && prevPoint != finalPoint)
            {
                nodes.Add(finalPoint);
            }
            
            foreach (Transform node in _nodes)
            {
                // DestroyImmediate removes the old node objects at once, so they are gone from
                // _parent's children before the new nodes are created and re-read.
                Object.DestroyImmediate(node.gameObject);
            }
            
            _nodes.Clear();

            // With no nodes this only empties Cache; the rebuild below samples the new nodes.
            RebuildCurve();
            
            foreach (Vector3 pos in nodes)
            {
                AddPoint(pos);
            }

            RebuildCurve();
        }

        /// <summary>
        /// Appends a node, placed by linear extrapolation: with the last node at (2,0,0) and the
        /// one before it at (1,0,0), the new node goes to (3,0,0). The first node goes to (1,0,0)
        /// and the second to (-1,0,0). Only the node list is refreshed.
        /// </summary>
        public void AddPoint()
        {
            Transform node = CreateSplineNodeTransform();

            if (_nodes.Count > 1)
            {
                node.position = 2 * _nodes[_nodes.Count - 1].position - _nodes[_nodes.Count - 2].position;
            }
            else if (_nodes.Count == 1)
            {
                node.position = new Vector3(-1, 0, 0);
            }
            else
            {
                node.position = new Vector3(1, 0, 0);
            }

            UpdateCurve();
        }
        
        public void AddPoint(Vector3 position)
        {
            Transform node = CreateSplineNodeTransform();

            node.position = position;
            UpdateCurve();
        }

        /// <summary>
        /// Destroys the node and removes it from the list without renaming the others or rebuilding
        /// Cache.
        /// </summary>
        public void RemovePoint(int index)
        {
            Object.DestroyImmediate(_nodes[index].gameObject);
            _nodes.RemoveAt(index);
        }

        /// <summary>
        /// Refills the node list from _parent's children, renaming each to Node plus its index and
        /// adding a SplineNode where missing, so sibling order decides segment order.
        /// </summary>
        public void UpdateCurve()
        {
            _nodes.Clear();
            
            int index = 0;

            foreach (Transform child in _parent)
            {
                child.name = "Node" + index;
                if (child.gameObject.GetComponent<SplineNode>() == null)
                {
                    child.gameObject.AddComponent<SplineNode>();
                }
                _nodes.Add(child);
                index += 1;
            }
        }

        public void RebuildCurve()
        {
            // Drops nodes destroyed elsewhere before sampling. With fewer than two nodes Cache
            // stays empty and Length keeps its old value.
            UpdateCurveIfNodeDestroyed();

            _cache.Clear();

            if (_nodes.Count < 2)
                return;
            
            if (_closed)
            {
                RebuildAsClosed();
            }
            else
            {
                Rebuild();
            }
        }

        /// <summary>
        /// Returns the derivative with respect to the local 0–1 parameter of the segment holding t,
        /// picking segments and neighbors as GetPosition does.
        /// </summary>
        public Vector3 GetVelocityAt(float t)
        {
            if (_nodes.Count < 2) return Vector3.zero;
            
            // With 5 nodes, t = 1 would give segment 4 and a next index of 5, past the list;
            // 0.9999 gives 3.9996, so segment 3 at local 0.9996.
            float tt = Mathf.Clamp(t, 0.0001f, 0.9999f);

            float percent = (_nodes.Count - 1) * tt;
            int   tesselatedStep      = (int)percent;
            
            percent -= tesselatedStep;

            int   nextStep       = tesselatedStep + 1;

            int previousSection = tesselatedStep;
            int nextSection     = nextStep;

            if (tesselatedStep > 0)
                previousSection = tesselatedStep - 1;

            if (nextStep < _nodes.Count - 1)
                nextSection = nextStep + 1;

            SplineSegmentType type = SplineSegmentType.Middle;
            
            if (tesselatedStep == 0)
                type = SplineSegmentType.First;

            if (nextStep == _nodes.Count - 1)
                type = SplineSegmentType.Last;

            return CalculateVelocity(percent, _nodes[previousSection].position, _nodes[tesselatedStep].position,
                _nodes[nextStep].position, _nodes[nextSection].position, type);
        }
        public Vector3 GetPositionAt(float t)
        {
            if (_nodes.Count < 2) return Vector3.zero;
            

            if (_closed) return GetPositionAtClosed(t);
            return GetPosition(t);
        }
                
         /// <summary>
         /// Unit forward difference over 0.001 of t; at exactly t = 1 a backward difference is
         /// used, so the step stays inside the parameter range.
         /// </summary>
         public Vector3 GetTangentAt(float t)
         {
             if (t == 1f)
             {
                 return (GetPositionAt(t) - GetPositionAt(t - 0.001f)).normalized;
             }
             return (GetPositionAt(t + 0.001f) - GetPositionAt(t)).normalized;
         }
         
        public Vector3 GetNormalAt(float t, Vector3 worldUp)
        {
            Vector3 tangent = GetTangentAt(t);
            // A tangent nearly parallel to worldUp would make the cross product near zero.
            // Instead, a unit perpendicular is built from the tangent's components, pivoting on
            // its smallest absolute one.
            if (Mathf.Abs(Vector3.Dot(tangent, worldUp)) > 0.99f)
            {
                Vector3 absTangent = new Vector3(Mathf.Abs(tangent.x), Mathf.Abs(tangent.y), Mathf.Abs(tangent.z));
                // For a tangent of (0, 1, 0), the x branch gives (0, 0, 1), whose dot product with
                // the tangent is 0.
                if (absTangent.x <= absTangent.y && absTangent.x <= absTangent.z)
                    return new Vector3(0, -tangent.z, tangent.y).normalized;
                if (absTangent.y <= absTangent.x && absTangent.y <= absTangent.z)
                    return new Vector3(-tangent.z, 0, tangent.x).normalized;
                return new Vector3(-tangent.y, tangent.x, 0).normalized;
            }
            return Vector3.Cross(tangent, worldUp).normalized;
        }

        
        private Transform CreateSplineNodeTransform()
        {
            // The nested initializer sets parent on the new GameObject's own transform, making it
            // a child of _parent.
            return new GameObject("Node" + _nodes.Count)
            {
                transform =
                {
                    parent = _parent
                }
            }.transform;
        }

        /// <summary>
        /// Unity's overloaded equality makes destroyed transforms compare equal to null, so any one
        /// of them triggers a full re-read of the children.
        /// </summary>
        private void UpdateCurveIfNodeDestroyed()
        {
            foreach (Transform node in _nodes)
            {
                if (node == null)
                {
                    UpdateCurve();
                    break;
                }
            }
        }
        /// <summary>
        /// Open curve: one segment per consecutive node pair, and the clamps make the end segments
        /// reuse their own end node as the missing neighbor. With 3 nodes, the segments use nodes
        /// (0,0,1,2) and (0,1,2,2).
        /// </summary>
        private void Rebuild()
        {
            int sectionsCount = _nodes.Count - 1;

            _length = 0;

            int previousSection;
            int previous;
            int next;
            int nextSection;

            Transform prevNode = null;
            for (int i = 0; i < sectionsCount; i++)
            {
                if (prevNode != null)
                {
                    // Adds the chord that ends at node i; the chord to the last node is added
                    // after the loop.
                    _length += Vector3.Distance(prevNode.position, _nodes[i].position);
                }

                prevNode = _nodes[i];
                
                previous = i;

                previousSection = Mathf.Clamp(i - 1, 0, sectionsCount);
                
                next = i + 1;
                nextSection = Mathf.Clamp(i + 2, 0, sectionsCount);

                
                SplineSegmentType type = SplineSegmentType.Middle;

                if (previous == 0)
                    type = SplineSegmentType.First;

                if (next == sectionsCount)
                    type = SplineSegmentType.Last;
                
                // With 3 nodes and _division 16, the cache ends with 34 points.
                _cache.AddRange(CalculateSplineSegment(_nodes[previousSection].position, _nodes[previous].position, _nodes[next].position, _nodes[nextSection].position, type));
            }

            if (prevNode != null)
            {
                _length += Vector3.Distance(prevNode.position, _nodes[sectionsCount].position);
            }
        }
        
        /// <summary>
        /// Closed curve: one segment per node, the last one running from the final node back to
        /// node 0. With 4 nodes, that segment uses nodes 2, 3, 0 and 1. Length includes the closing
        /// chord.
        /// </summary>
        private void RebuildAsClosed()
        {
            int sectionsCount = _nodes.Count - 1;

            int tesselatedStep;
            int previousSection;
            int nextStep;
            int nextSection;

            _length = 0;

            for (int i = 0; i < sectionsCount + 1; i++)  
            {
                tesselatedStep = i;
                previousSection = GetCycledIndex(i - 1, sectionsCount);
                nextStep = GetCycledIndex(i + 1, sectionsCount);
                nextSection = GetCycledIndex(i + 2, sectionsCount);

                _length += Vector3.Distance(_nodes[tesselatedStep].position, _nodes[nextStep].position);

                _cache.AddRange(CalculateSplineSegment(_nodes[previousSection].position, _nodes[tesselatedStep].position, _nodes[nextStep].position, _nodes[nextSection].position, SplineSegmentType.Middle));
            }
        }
        
        /// <summary>
        /// t is scaled by the node count because a closed curve has one segment per node: with 4
        /// nodes, t = 0.6 gives 2.4, so segment 2 at local 0.4. Values at either end or beyond
        /// return node 0, where the loop starts and ends.
        /// </summary>
        private Vector3 GetPositionAtClosed(float t)
        {
            if ( t >= 1f || t <= 0f ) return  _nodes[0].position;
            
            int sectionsCount = _nodes.Count - 1;

            float percent             = _nodes.Count * t;
            int   tesselatedStep      = (int)percent;
            percent -= tesselatedStep;

            int nextStep = GetCycledIndex(tesselatedStep + 1, sectionsCount);
            int previousSection = GetCycledIndex(tesselatedStep - 1, sectionsCount);
            int nextSection = GetCycledIndex(tesselatedStep + 2, sectionsCount);

            
            return CalculateHermitePointData(percent,
                               _nodes[previousSection].position, 
                               _nodes[tesselatedStep].position, 
                               _nodes[nextStep].position,
                               _nodes[nextSection].position, 
                               SplineSegmentType.Middle).position;
        }
        
        /// <summary>
        /// With 3 nodes, t = 0.75 gives 1.5, so segment 1 at local 0.5. Its outer neighbor falls
        /// back to node 2 and its type is Last, matching Rebuild.
        /// </summary>
        private Vector3 GetPosition(float t)
        {
            if (t >= 1) return _nodes[_nodes.Count - 1].position;
            if (t <= 0f) return _nodes[0].position;

            float percent             = (_nodes.Count - 1) * t;
            int   tesselatedStep      = Mathf.FloorToInt(percent);
            percent -= tesselatedStep;

            int   nextStep        = tesselatedStep + 1;

            int previousSection = tesselatedStep;
            int nextSection     = nextStep;

            if (tesselatedStep > 0)
                previousSection = tesselatedStep - 1;

            if (nextStep < _nodes.Count - 1)
                nextSection = nextStep + 1;
            
            SplineSegmentType type = SplineSegmentType.Middle;

            if (tesselatedStep == 0)
                type = SplineSegmentType.First;
            
            if (nextStep == _nodes.Count - 1)
                type = SplineSegmentType.Last;

            return CalculateHermitePointData(percent, 
                                _nodes[previousSection].position, 
                                _nodes[tesselatedStep].position, 
                                _nodes[nextStep].position, 
                                _nodes[nextSection].position,
                                type).position;
        }

        /// <summary>
        /// lastIndex is the last valid index (Count - 1). With 4 nodes, -1 maps to 3, 4 maps to 0
        /// and 5 maps to 1. Only a single wrap is handled.
        /// </summary>
        private int GetCycledIndex(int index, int lastIndex)
        {
            if (index < 0)
                return lastIndex - Mathf.Abs(index) + 1;

            if (index > lastIndex)
            {
                return index - lastIndex - 1;
            }

            return index;
        }
        
        /// <summary>
        /// Samples local parameters 0, 1/_division and so on up to about 1, so both end nodes are
        /// included.
        /// </summary>
        private SplinePointData[] CalculateSplineSegment(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, SplineSegmentType segmentType)
        {
            SplinePointData[] tesselatedPoints = new SplinePointData[_division + 1];
            
            float step = 1f / _division;
            float percent = 0;

            for (int i = 0; i < tesselatedPoints.Length; i++)
            {
                tesselatedPoints[i] = CalculateHermitePointData(percent, p0, p1, p2, p3, segmentType);
                percent             += step;
            }

            return tesselatedPoints;
        }

        /// <summary>
        /// Velocity is the derivative length per local segment parameter, so it grows with node
        /// spacing. The tangent is an unnormalized difference over 0.001, taken backward on a Last
        /// segment. The normal is the cross product with world up, and it is zero for a vertical
        /// tangent.
        /// </summary>
        private SplinePointData CalculateHermitePointData(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, SplineSegmentType segmentType)
        {
            SplinePointData spd = new SplinePointData();
            
            spd.position = CalculateHermitePosition(t, p0, p1, p2, p3, segmentType);
            spd.velocity = CalculateVelocity(t, p0, p1, p2, p3, segmentType).magnitude;
            
            Vector3 position =  CalculateHermitePosition(t + 0.001f, p0, p1, p2, p3, segmentType);

            spd.tangent =  position - spd.position;
            
            if (segmentType == SplineSegmentType.Last)
            {
                position =  CalculateHermitePosition(t - 0.001f, p0, p1, p2, p3, segmentType);
            
                spd.tangent =  spd.position - position;
            }

            spd.normal = Vector3.Cross(spd.tangent.normalized, Vector3.up);
            
            return spd;
        }
        
        /// <summary>
        /// m0 and m1 are neighbor points: the start tangent is _tension times (p1 - m0) and the end
        /// tangent is _tension times (m1 - p0). For points 0, 1, 2 and 3 on a line with tension
        /// 0.5, S3 and S2 are 0, which gives 1 + t.
        /// </summary>
        private Vector3 CalculateHermitePosition(float t, Vector3 m0, Vector3 p0, Vector3 p1, Vector3 m1, SplineSegmentType segmentType)
        {
            Vector3 a = _tension * (p1 - m0);
            Vector3 b = _tension * (m1 - p0);

            Vector3 S3 = 2 * (p0 - p1) + a + b;
            Vector3 S2 = -3 * (p0 - p1) - 2 * (a + 0.5f * b);
            Vector3 S1 = a;
            Vector3 S0 = p0;

            return ((S3 * t + S2) * t + S1) * t + S0;
        }
        
        /// <summary>
        /// Derivative of the same cubic. It equals a at t = 0 and b at t = 1, so segments that meet
        /// at a node share the same velocity there.
        /// </summary>
        private Vector3 CalculateVelocity(float t, Vector3 m0, Vector3 p0, Vector3 p1, Vector3 m1, SplineSegmentType segmentType)
        {
            float t2 = t * t;
            
            Vector3 a = _tension * (p1 - m0);
            Vector3 b = _tension * (m1 - p0);
            
            Vector3 S3 = 2 * (p0 - p1) + a + b;
            Vector3 S2 = -3 * (p0 - p1) - 2 * (a + 0.5f * b);
            Vector3 S1 = a;
            

            return  3 * S3 * t2 + 2 * S2 * t + S1;
        }
    }
}
