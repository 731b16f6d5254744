/*
 * Builds splines out of node GameObjects and checks what they compute. CachedSpline bakes evenly
 * spaced points with T, tangent and normal, and its Length sums the node distances. The Spline
 * behind a SplineWidget, open or closed, retessellates with Uniform and keeps its node list
 * through RemovePoint and AddPoint. Bake puts SplineNode children under a SplineWidget root and
 * bakes them, while Widget only places plain Transforms and returns widget.Spline.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 25's base: nodes under a SplineWidget are baked by CachedSpline and read back along the curve.</summary>
public class SplineTests : GameTest
{
	static CachedSpline Bake(params Vector3[] nodes)
	{
		var root = new GameObject("spline");
		var widget = root.AddComponent<SplineWidget>();
		foreach (var p in nodes)
		{
			var node = new GameObject("node");
			node.AddComponent<SplineNode>();
			node.transform.parent = root.transform;
			node.transform.position = p;
		}
		var cached = root.AddComponent<CachedSpline>();
		// SegmentLength has to be set before CreateCache because the cache is built in that call;
		// on the 30-unit line below, 2-unit steps give about 16 points, inside the 10 to 40 range
		// asserted.
		cached.SegmentLength = 2f;
		cached.CreateCache(widget);
		return cached;
	}

	[Fact]
	public void StraightNodesBakeIntoEvenPointsAlongTheLine()
	{
		var cached = Bake(new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(30, 0, 0));

		Assert.True(cached.IsCreated);
		var points = cached.Points;
		Assert.InRange(points.Count, 10, 40);
		Assert.Equal(0f, points[0].position.x, 2);
		for (int i = 1; i < points.Count; i++)
		{
			Assert.Equal(0f, points[i].position.y, 3);
			Assert.Equal(0f, points[i].position.z, 3);
			Assert.True(points[i].position.x > points[i - 1].position.x);
			// The last gap is left out of the 2-unit spacing check, since it only covers what
			// remains of the length.
			if (i < points.Count - 1)
				Assert.Equal(2f, Vector3.Distance(points[i].position, points[i - 1].position), 1);
			// T grows by the same Step at each point, so point i sits at T = i * Step.
			Assert.Equal(i * cached.Step, points[i].T, 4);
		}
		// Halfway in T lies halfway along the line.
		var mid = cached.GetPointFromCache(0.5f).position;
		// On the 30-unit line, T = 0.5 should sit near x = 15; the range allows about one 2-unit
		// segment either way.
		Assert.InRange(mid.x, 13f, 17f);
	}

	[Fact]
	public void CurvedNodesKeepTheNormalPerpendicularToTheTangent()
	{
		var cached = Bake(new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 10), new Vector3(20, 0, 20));

		foreach (var p in cached.Points)
		{
			// A near-zero tangent has no usable direction to normalize, so such points are
			// skipped.
			if (p.tangent.magnitude < 1e-4f)
				continue;
			Assert.Equal(0f, Vector3.Dot(p.tangent.normalized, p.normal.normalized), 2);
			Assert.Equal(1f, p.normal.magnitude, 2);
		}
		var last = cached.Points[cached.Points.Count - 1].position;
		// The baked curve has to end near the last node, within a little more than one
		// SegmentLength.
		Assert.True(Vector3.Distance(last, new Vector3(20, 0, 20)) < 2.5f);
	}

	static Utils.Splines.Spline Widget(bool closed, params Vector3[] nodes)
	{
		var root = new GameObject("spline");
		foreach (var p in nodes)
			RacingScene.Add<Transform>("node", root.transform).position = p;
		var widget = root.AddComponent<SplineWidget>();
		widget.Closed = closed;
		return widget.Spline;
	}

	[Fact]
	public void LengthSumsTheDistancesOfEveryNodeOpenOrClosed()
	{
		var cached = Bake(new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(30, 0, 0));

		// The racing generator and the racers turn a distance into T by dividing by Length.
		Assert.Equal(30f, cached.Length, 3);
		// The closed square has 20-unit sides and counts its closing side back to the start: 4 ×
		// 20 = 80, where the open line gives 3 × 10 = 30.
		Assert.Equal(80f, Widget(true, new Vector3(0, 0, 0), new Vector3(20, 0, 0), new Vector3(20, 0, 20), new Vector3(0, 0, 20)).Length, 3);
	}

	[Fact]
	public void UniformRetessellatesABuiltCurveOnceOpenOrClosed()
	{
		foreach (bool closed in new[] { false, true })
		{
			var spline = Widget(closed, new Vector3(0, 0, 0), new Vector3(20, 0, 0), new Vector3(20, 0, 20), new Vector3(0, 0, 20));
			spline.Uniform(0.001f, 5f);

			// Four nodes give 3 segments when open and 4 when closed, the closing side included;
			// each segment adds Division + 1 cached points, so Division 3 would give 12 or 16.
			int segments = closed ? spline.Nodes.Count : spline.Nodes.Count - 1;
			Assert.Equal(segments * (spline.Division + 1), spline.Cache.Count);
			Assert.Equal(spline.Nodes[0].position, spline.Cache[0].position);
			var end = closed ? spline.Nodes[0] : spline.Nodes[spline.Nodes.Count - 1];
			// A closed curve's cache ends back on its first node, and an open one ends on its last
			// node.
			Assert.True(Vector3.Distance(end.position, spline.Cache[spline.Cache.Count - 1].position) < 1e-3f);
			// A closed curve does not repeat its start as a last node.
			Assert.DoesNotContain(spline.Nodes.Skip(1), n => n.position == spline.Nodes[0].position);
		}
	}

	[Fact]
	public void ARemovedPointStaysOutWhenAPointIsAdded()
	{
		var spline = Widget(false, new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0));

		spline.RemovePoint(1);
		spline.AddPoint(new Vector3(30, 0, 0));

		// RemovePoint(1) drops x = 10, and AddPoint appends x = 30 at the end of the list.
		Assert.Equal(new[] { 0f, 20f, 30f }, spline.Nodes.Select(n => n.position.x));
	}
}
