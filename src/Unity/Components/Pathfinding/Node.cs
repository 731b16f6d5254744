using System.Collections.Generic;
using UnityEngine;

namespace Unity.Components.Pathfinding
{
	/// <summary>
	/// Graph node standing for a scene GraphNode, with the arcs leaving and reaching it.
	/// </summary>
	public class Node
	{
		public readonly GraphNode DataNode;
		public readonly List<Arc> IncomingArcs = new List<Arc>();
		public readonly List<Arc> OutgoingArcs = new List<Arc>();

		internal Node(GraphNode dataNode)
		{
			DataNode = dataNode;
		}

		/// <summary>
		/// World position of the DataNode.
		/// </summary>
		public Vector3 PositionV3
		{
			get { return DataNode.transform.position; }
		}
	}
}
