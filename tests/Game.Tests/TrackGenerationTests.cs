/*
 * Runs RacingGenerator.Generate over a baked pipe from RacingScene and checks where the typed
 * PipeObjects land. Each object has to lie past the start zone and before the end zone, with gaps
 * between DistanceMin and DistanceMax. It has to sit on the pipe wall at its Angle, and its type
 * counts have to follow the distribution shares. CreateGenerator attaches one
 * RacingObjectPrototype per type to the generator, backed by a chain of 5 links, a pad of 4
 * segments and a gate holding a PipeCircle. Other cases cover hard and final RacingParams, a bent
 * stretch near the end zone, and RacingGenerator.Distribute run over each level's real static
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Controllers.Racing;
using App.Data;
using App.Models;
using UnityEngine;
using Utils.Splines.Pipes;
using Xunit;

/// <summary>Job 25: RacingGenerator fills a baked pipe with typed PipeObjects.</summary>
public class TrackGenerationTests : GameTest
{
	/// <summary>A generator with the chain and speed-pad prototypes a racing scene gives it; other types become cubes.</summary>
	static RacingGenerator CreateGenerator()
	{
		var prefabs = RacingScene.Prefabs();
		var chain = RacingScene.Add<PipeLinearGroup>("chain", prefabs);
		var pad = RacingScene.Add<PipeObject>("pad", prefabs);
		var gate = RacingScene.Add<PipeObject>("gate", prefabs);
		// The ring points back to its gate, and the gate checks below assert it is the same
		// PipeObject.
		RacingScene.Add<PipeCircle>("ring", gate.transform).PipeObject = gate;
		// Five links: the chain check measures the angle between links[0] and links[4], and
		// TotalBonuses counts 5 for each chain.
		for (int i = 0; i < 5; i++)
			RacingScene.Add<Transform>("link", chain.transform);
		// Four segments is what a pad keeps at normal complexity; the hard path below leaves 2.
		for (int i = 0; i < 4; i++)
			RacingScene.Add<Transform>("segment", pad.transform);

		var generator = RacingScene.Add<RacingGenerator>("generator");
		// One prototype component per type, all on the generator object, each pairing a
		// RacingObjectType with its prefab.
		var proto = generator.gameObject.AddComponent<RacingObjectPrototype>();
		proto.Type = RacingObjectType.LinearBonus;
		proto.Object = chain;
		proto = generator.gameObject.AddComponent<RacingObjectPrototype>();
		proto.Type = RacingObjectType.SpeedBonus;
		proto.Object = pad;
		proto = generator.gameObject.AddComponent<RacingObjectPrototype>();
		proto.Type = RacingObjectType.VirusGates;
		proto.Object = gate;
		return generator;
	}

	static List<RacingGameObject> OfType(RacingContainer c, RacingObjectType type) => RacingScene.OfType(c, type);

	[Fact]
	public void GeneratorSpacesTypedObjectsAlongThePipeAtTheirTAndAngle()
	{
		var pipe = RacingScene.CreatePipe(31);
		var p = RacingScene.Params();
		var spline = pipe.Spline;
		var c = CreateGenerator().Generate(p, new RacingParams(), RacingScene.Distribution(), pipe);

		int n = c.Items.Count;
		Assert.InRange(n, 7, 11);
		// T times spline.Length turns a curve parameter into a distance along the pipe, which is
		// what the zone and spacing limits are measured in.
		Assert.True(c.Items[0].RacingObject.T * spline.Length >= p.StartZoneLength);
		Assert.True(c.Items[n - 1].RacingObject.T * spline.Length < spline.Length - p.EndZoneLength);
		// Each pair of neighbours must lie between DistanceMin and DistanceMax apart, with 0.01 of
		// slack for rounding.
		for (int i = 1; i < n; i++)
			Assert.InRange((c.Items[i].RacingObject.T - c.Items[i - 1].RacingObject.T) * spline.Length, p.DistanceMin - 0.01f, p.DistanceMax + 0.01f);

		// Gates and speed pads get their share first: ceil(n * 15%).
		Assert.Equal(Mathf.CeilToInt(n * 0.15f), OfType(c, RacingObjectType.VirusGates).Count);
		// With n = 9, for example, ceil(9 × 0.15) = ceil(1.35) gives 2 gates and 2 speed pads.
		Assert.Equal(Mathf.CeilToInt(n * 0.15f), OfType(c, RacingObjectType.SpeedBonus).Count);
		Assert.DoesNotContain(c.Items, i => i.RacingObject.Type == RacingObjectType.None);
		// A radial bonus counts 1 and a chain counts one per link, so 2 radials and 1 chain give
		// 7.
		Assert.Equal(OfType(c, RacingObjectType.RadialBonus).Count + 5 * OfType(c, RacingObjectType.LinearBonus).Count, c.TotalBonuses);

		foreach (var item in c.Items)
		{
			var o = item.PipeObject;
			Assert.Equal(item.RacingObject.T, o.T);
			var point = spline.GetPointFromCache(o.T);
			var offset = o.transform.position - point.position;
			// The object sits on the pipe wall: one radius away from the axis point at its T, and
			// at right angles to the tangent there.
			Assert.Equal(pipe.Radius, offset.magnitude, 3);
			Assert.Equal(0f, Vector3.Dot(offset, point.tangent.normalized), 3);
			// Vector3.Angle only returns 0 to 180, so Angle is folded into that range; C#
			// remainder keeps the sign, so 270 gives |810 % 360 − 180| = 90 and −30 gives |510 %
			// 360 − 180| = 30.
			var wrapped = Mathf.Abs(((item.RacingObject.Angle % 360) + 540) % 360 - 180);
			Assert.Equal(wrapped, Vector3.Angle(point.normal, offset), 1);
		}
		foreach (var chain in OfType(c, RacingObjectType.LinearBonus))
		{
			// LinearAngleRange can be negative, so its size is what must lie between the min and
			// max range.
			var range = Mathf.Abs(chain.RacingObject.LinearAngleRange);
			Assert.InRange(range, p.MinLinearPointsAngleRange, p.MaxLinearPointsAngleRange);
			var center = spline.GetPointFromCache(chain.RacingObject.T).position;
			var links = PipeObject.GetChildObjects(chain.PipeObject);
			// The spread of the chain, seen from the axis point, is the angle between its first
			// and last links.
			Assert.Equal(range, Vector3.Angle(links[0].position - center, links[4].position - center), 1);
		}
		Assert.All(OfType(c, RacingObjectType.SpeedBonus), pad => Assert.Equal(4, PipeObject.GetChildObjects(pad.PipeObject).Count));

		// A gate's ring is centred on the pipe axis, turned as its gate.
		EngineLoop.Frame();
		foreach (var gate in OfType(c, RacingObjectType.VirusGates))
		{
			var ring = gate.GetComponentInChildren<PipeCircle>();
			Assert.Same(gate.PipeObject, ring.PipeObject);
			// The ring's centre must be on the axis point at the gate's T, within 1e-3.
			Assert.True(Vector3.Distance(spline.GetPointFromCache(gate.RacingObject.T).position, ring.transform.position) < 1e-3f);
			// Unity's Quaternion == is an approximate match, so small float drift between the two
			// rotations still passes.
			Assert.True(gate.transform.rotation == ring.transform.rotation);
		}
	}

	[Fact]
	public void HardPathsTurnBonusesIntoGatesAndShortenPadsWhileFinalsKeepNoBonuses()
	{
		var pipe = RacingScene.CreatePipe(31);
		var p = RacingScene.Params();
		// PathComplexity 60 is expected to add 2 to 4 gates beyond the 15% share and to cut pads
		// from 4 segments to 2.
		var hard = CreateGenerator().Generate(p, new RacingParams { PathComplexity = 60 }, RacingScene.Distribution(), pipe);

		int n = hard.Items.Count;
		Assert.InRange(OfType(hard, RacingObjectType.VirusGates).Count, Mathf.CeilToInt(n * 0.15f) + 2, Mathf.CeilToInt(n * 0.15f) + 4);
		Assert.All(OfType(hard, RacingObjectType.SpeedBonus), pad => Assert.Equal(2, PipeObject.GetChildObjects(pad.PipeObject).Count));

		// With this final bonus set, every gate on the final track has to turn at a speed of at
		// least 120 either way.
		p.GatesRotationSpeedBonusOnFinal = 100;
		var final = CreateGenerator().Generate(p, new RacingParams { IsFinal = true }, RacingScene.Distribution(), pipe);
		Assert.Empty(OfType(final, RacingObjectType.LinearBonus).Concat(OfType(final, RacingObjectType.RadialBonus)));
		Assert.Equal(0, final.TotalBonuses);
		Assert.True(OfType(final, RacingObjectType.VirusGates).Count > Mathf.CeilToInt(final.Items.Count * 0.15f));
		Assert.All(OfType(final, RacingObjectType.VirusGates), g => Assert.True(Mathf.Abs(g.RacingObject.RotationSpeed) >= 120));
	}

	[Fact]
	public void SlotsSkipABendButNeverIntoTheEndZone()
	{
		var pipe = RacingScene.CreatePipe(31);
		var spline = pipe.Spline;
		// Bent from the middle to just inside the end zone: a slot past the middle has no flat point before the end zone.
		foreach (var point in spline.Points)
			if (point.T >= 0.5f && point.T < 0.97f)
				point.Angle = 10;
		var p = RacingScene.Params();
		var c = CreateGenerator().Generate(p, new RacingParams(), RacingScene.Distribution(), pipe);

		// The last slot must stay in the first half, so no slot gets pushed through the bend into
		// the end zone.
		Assert.InRange(c.Items.Last().RacingObject.T * spline.Length, p.StartZoneLength, spline.Length / 2);
	}

	[Fact]
	public void EveryLevelsDistributionFillsTracksOfAnyLengthToPlan()
	{
		var data = Program.LoadStaticData();
		foreach (Complexity level in System.Enum.GetValues(typeof(Complexity)))
		{
			var distr = data.GetSet(level).RacingObjectDistribution;
			// Sizes from 3 to 40 cover short and long tracks for every Complexity's distribution.
			for (int size = 3; size <= 40; size++)
			{
				// T = index keeps the objects in order, so Take(2) below means the first two along
				// the track.
				var objects = Enumerable.Range(0, size).Select(i => new RacingObject { T = i }).ToList();
				// Distribute sets each object's Type in the list passed by ref and returns the
				// count planned for each type; the counts must add up to size.
				var plan = RacingGenerator.Distribute(ref objects, distr);

				Assert.Equal(size, plan.Values.Sum());
				foreach (var kv in plan)
					Assert.Equal(kv.Value, objects.Count(o => o.Type == kv.Key));
				// Neither of the first two objects may be a gate.
				Assert.DoesNotContain(objects.Take(2), o => o.Type == RacingObjectType.VirusGates);
				// Every plan, even one of size 3, needs at least one gate and one speed pad.
				Assert.True(plan[RacingObjectType.VirusGates] > 0 && plan[RacingObjectType.SpeedBonus] > 0);
			}
		}
	}
}
