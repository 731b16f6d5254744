using System.Collections.Generic;

namespace Unity.Components.Pathfinding
{
	/// <summary>
	/// Nodes and the arcs between them, searched by AStar.
	/// </summary>
	public class Graph
	{
		public readonly List<Node> Nodes = new List<Node>();
		public readonly List<Arc> Arcs = new List<Arc>();

		public Node AddNode(GraphNode dataNode)
		{
			var node = new Node(dataNode);
			Nodes.Add(node);
			return node;
		}

		/// <summary>
		/// Adds the arcs a→b and b→a.
		/// </summary>
		public void Add2Arcs(Node a, Node b, float weight)
		{
			AddArc(a, b, weight);
			AddArc(b, a, weight);
		}

		void AddArc(Node from, Node to, float weight)
		{
			var arc = new Arc(from, to, weight);
			from.OutgoingArcs.Add(arc);
			to.IncomingArcs.Add(arc);
			Arcs.Add(arc);
		}
	}
}
