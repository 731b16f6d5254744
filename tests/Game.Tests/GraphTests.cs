using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 34: a GraphController built from its child GraphNodes, searched with A* and travelled by a GraphTraveller.</summary>
public class GraphTests : GameTest
{
	static GraphNode Node(GraphController graph, float x, float y, params GraphNode[] links)
	{
		var go = new GameObject("node");
		go.transform.parent = graph.transform;
		go.transform.position = new Vector3(x, y, 0);
		var node = go.AddComponent<GraphNode>();
		node.OutLinks.AddRange(links);
		return node;
	}

	[Fact]
	public void TravellerWalksTheShortestPathAndStartsOverAtItsEnd()
	{
		var graph = new GameObject("graph").AddComponent<GraphController>();
		var end = Node(graph, 20, 0);
		var mid = Node(graph, 10, 0, end);
		var detour = Node(graph, 0, 30, end);
		var start = Node(graph, 0, 0, mid, detour);
		var traveller = new GameObject("traveller").AddComponent<GraphTraveller>();
		traveller.Graph = graph;
		traveller.From = start;
		traveller.To = end;
		traveller.Speed = 10;
		traveller.transform.position = new Vector3(5, 5, 5);

		traveller.StartMoving();
		Assert.Equal(start.transform.position, traveller.transform.position);
		var visited = Enumerable.Range(0, 6).Select(_ =>
		{
			traveller.Move(0.5f);
			return traveller.transform.position;
		}).ToArray();

		// Never off the short route, at most Speed * delta a step, through the middle node to the end.
		Assert.All(visited, p => Assert.Equal(0f, p.y));
		for (int i = 1; i < 5; i++)
			Assert.InRange(visited[i].x - visited[i - 1].x, 0f, 5f);
		Assert.Contains(new Vector3(10, 0, 0), visited);
		Assert.Equal(new Vector3(20, 0, 0), visited[4]);
		// Past the last node the traveller is back at the first.
		Assert.Equal(start.transform.position, visited[5]);
	}

	[Fact]
	public void AStarPrefersTheShorterRouteOverFewerHopsAndFindsNoneToAnIsland()
	{
		var graph = new GameObject("graph").AddComponent<GraphController>();
		var end = Node(graph, 30, 0);
		var c = Node(graph, 20, 1, end);
		var b = Node(graph, 10, 1, c);
		var far = Node(graph, 15, 100, end);
		var start = Node(graph, 0, 0, far, b);
		var island = Node(graph, 50, 50);
		graph.TryBuildGraph();

		var path = graph.GetPath(start, end);
		Assert.Equal(new[] { start, b, c, end }, path.Select(n => n.DataNode));
		// Links work both ways once connected.
		Assert.Equal(new[] { end, c, b, start }, graph.GetPath(end, start).Select(n => n.DataNode));
		Assert.Null(graph.GetPath(start, island));
	}
}
