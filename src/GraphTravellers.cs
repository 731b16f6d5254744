/*
 * Keeps a static map from each GraphNode to the travellers registered on it, shared by every
 * instance. Register adds a traveller to a node's list at most once. UnRegister removes it, and
 * both methods create an empty list for a node they have not seen.
 */
using System.Collections.Generic;
using UnityEngine;

    public class GraphTravellers : MonoBehaviour
    {
        static Dictionary<GraphNode, List<GraphTraveller>> _nodes = new Dictionary<GraphNode, List<GraphTraveller>>();

        public GraphTraveller redP;

        public static void Register(GraphTraveller t, GraphNode n)
        {
            if (!_nodes.ContainsKey(n))
            {
                _nodes.Add(n, new List<GraphTraveller>());
            }
            List<GraphTraveller> travellers = _nodes[n];
            if (!travellers.Contains(t))
            {
                travellers.Add(t);
            }
        }

        public static void UnRegister(GraphTraveller t, GraphNode n)
        {
            if (!_nodes.ContainsKey(n))
            {
                _nodes.Add(n, new List<GraphTraveller>());
            }
            List<GraphTraveller> travellers = _nodes[n];
            if (travellers.Contains(t))
            {
                travellers.Remove(t);
            }
        }
    }
