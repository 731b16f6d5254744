/*
 * Moves this object along a node path that Graph computes from From to To. StartMoving rebuilds
 * the path and snaps the object onto its first node. A caller then drives motion by calling Move
 * with a time delta, which steps toward the current node by delta * Speed and moves on to the next
 * node once IsCloserTo holds. After the last node, the next Move restarts the route from node 0.
 */
using Unity.Components.Logs;
using Unity.Components.Pathfinding;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Node = Unity.Components.Pathfinding.Node;

public class GraphTraveller : MonoBehaviour
{
    public GraphController Graph;
    public GraphNode From;
    public GraphNode To;
    public float Speed = 10;

    Node[] _path;
    int _currentNodeIndex;
    bool _isMoving;

    public bool IsMoving { get { return _isMoving; } }

    public void RebuildPath()
    {
        _path = Graph.GetPath(From, To);
    }

    public void StartMoving()
    {
        RebuildPath();
        _currentNodeIndex = 0;
        // Needs GetPath to return at least one node, since index 0 is read.
        transform.position = _path[0].PositionV3;
        _isMoving = true;
    }

    public bool Move(float delta)
    {
        if (_path == null)
        {
            return false;
        }
        // The index equals Length once the final node is reached, so this rebuilds the path and
        // loops back to the start.
        if (_currentNodeIndex >= _path.Length)
        {
            StartMoving();
        }
        Node targetNode = _path[_currentNodeIndex];
        // For example, delta 0.02 with Speed 10 moves at most 0.2 units this call.
        float deltaSpeed = delta * Speed;
        transform.position = Vector3.MoveTowards(transform.position, targetNode.PositionV3, deltaSpeed);
        if (targetNode.PositionV3.IsCloserTo(transform.position))
        {
            _currentNodeIndex++;
            // The clamp keeps the index at Length or below, which the check above treats as the
            // end of the route.
            _currentNodeIndex = Mathf.Min(_currentNodeIndex, _path.Length);
        }
        return true;
    }

    void OnDrawGizmos()
    {
        if (_path == null)
        {
            return;
        }
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, 2);
        // A path of n nodes gives n - 1 line segments.
        for (int i = 0; i < _path.Length - 1; i++)
        {
            Gizmos.DrawLine(_path[i].PositionV3, _path[i + 1].PositionV3);
        }
    }
}
