using UnityEngine;

namespace Unity.Components.Pathfinding
{
	/// <summary>
	/// One-way link between two nodes; it costs its weight times its length.
	/// </summary>
	public class Arc
	{
		public readonly Node StartNode;
		public readonly Node EndNode;
		readonly float _weight;

		internal Arc(Node startNode, Node endNode, float weight)
		{
			StartNode = startNode;
			EndNode = endNode;
			_weight = weight;
		}

		internal float Cost
		{
			get { return _weight * Vector3.Distance(StartNode.PositionV3, EndNode.PositionV3); }
		}
	}
}
