using System.Collections.Generic;
using UnityEngine;

namespace Unity.Components.Pathfinding
{
	/// <summary>
	/// A* search over a Graph: arcs cost weight times length, the estimate is the straight-line
	/// distance to the goal (exact shortest paths while weights are at least 1).
	/// </summary>
	public class AStar
	{
		readonly Graph _graph;

		public AStar(Graph graph)
		{
			_graph = graph;
		}

		/// <summary>
		/// Nodes of the last path found, start and end included; null when there is none.
		/// </summary>
		public Node[] PathByNodes { get; private set; }

		/// <summary>
		/// Searches the cheapest path from one node of the graph to another; false when none.
		/// </summary>
		public bool SearchPath(Node from, Node to)
		{
			PathByNodes = null;
			if (from == null || to == null || !_graph.Nodes.Contains(from) || !_graph.Nodes.Contains(to))
			{
				return false;
			}
			var cost = new Dictionary<Node, float> { { from, 0f } };
			var previous = new Dictionary<Node, Node>();
			var open = new List<Node> { from };
			var closed = new HashSet<Node>();
			while (open.Count > 0)
			{
				var current = open[0];
				var best = cost[current] + Estimate(current, to);
				foreach (var n in open)
				{
					var f = cost[n] + Estimate(n, to);
					if (f < best)
					{
						best = f;
						current = n;
					}
				}
				if (current == to)
				{
					PathByNodes = BuildPath(previous, to);
					return true;
				}
				open.Remove(current);
				closed.Add(current);
				foreach (var arc in current.OutgoingArcs)
				{
					var next = arc.EndNode;
					if (closed.Contains(next))
					{
						continue;
					}
					var c = cost[current] + arc.Cost;
					float known;
					if (cost.TryGetValue(next, out known) && known <= c)
					{
						continue;
					}
					cost[next] = c;
					previous[next] = current;
					if (!open.Contains(next))
					{
						open.Add(next);
					}
				}
			}
			return false;
		}

		static float Estimate(Node n, Node goal)
		{
			return Vector3.Distance(n.PositionV3, goal.PositionV3);
		}

		static Node[] BuildPath(Dictionary<Node, Node> previous, Node end)
		{
			var path = new List<Node> { end };
			Node n;
			while (previous.TryGetValue(path[path.Count - 1], out n))
			{
				path.Add(n);
			}
			path.Reverse();
			return path.ToArray();
		}
	}
}
