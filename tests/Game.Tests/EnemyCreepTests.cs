/*
 * Builds a straight four-point spline track and runs creep-wave and enemy-level controllers along
 * it. Waves spawn their creeps under the controller's Base, and each creep shares the track's
 * spline. Level enemies spawn on a ring around the spline and split into a child further along it.
 * They die only to colliders named like bullets.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 33: enemy and creep prototypes fly around the spline of their track; enemies of a LevelController
/// split along it over time and fall to bullets.
/// </summary>
public class EnemyCreepTests : GameTest
{
	/// <summary>
	/// Points sit at z 0, 10, 20 and 30 as children of the track, and the widget is added only
	/// after they exist.
	/// </summary>
	static SplineWidget CreateTrack()
	{
		var track = new GameObject("track");
		for (int i = 0; i < 4; i++)
		{
			var point = new GameObject("point").transform;
			point.parent = track.transform;
			point.position = new Vector3(0, 0, 10 * i);
		}
		return track.AddComponent<SplineWidget>();
	}

	/// <summary>
	/// Wraps a new sphere collider in a one-contact Collision; as the test below shows, the enemy
	/// tells hits apart only by this other collider's name.
	/// </summary>
	static Collision Hit(string otherName)
	{
		var other = new GameObject(otherName).AddComponent<SphereCollider>();
		return new Collision { contacts = new[] { new ContactPoint(Vector3.zero, Vector3.up, other) } };
	}

	[Fact]
	public void CreepWavesSpawnAWaveOnTheSpline()
	{
		var waves = new GameObject("waves").AddComponent<CreepWavesController>();
		waves.SplineWidget = CreateTrack();
		waves.Creeps = new[] { new GameObject("creep") };
		waves.CreepsPerWave = 3;
		waves.Timeout = 1;

		// Half a second past the 1 s timeout gives one wave of 3 creeps.
		EngineLoop.RunSeconds(1.5f);

		// Unity's overloaded comparison makes a destroyed controller equal null, so this checks
		// that it is still alive.
		Assert.True(waves != null);
		var creeps = waves.Base.GetComponentsInChildren<CreepController>();
		Assert.Equal(3, creeps.Length);
		Assert.All(creeps, c => Assert.Same(waves.SplineWidget.Spline, c.Spline));
	}

	[Fact]
	public void EnemiesTakeThePrefabsInTurnSplitAheadOfThemselvesAndABulletRemovesOne()
	{
		var level = new GameObject("level").AddComponent<LevelController>();
		level.SplineWidget = CreateTrack();
		level.Enemies = new[] { new GameObject("enemy"), new GameObject("other") };
		level.SpawnTimeout = 0;
		EngineLoop.RunFrames(1);
		var first = level.Base.GetComponentsInChildren<EnemyController>().Single();
		Assert.StartsWith("enemy", first.name);
		var center = level.Spline.GetPositionAt(first.T);
		// The enemy circles at ActiveZoneRadius around the spline point at its T, checked to 3
		// decimals.
		Assert.Equal(level.ActiveZoneRadius, Vector3.Distance(center, first.transform.position), 3);

		// Past SplitTimeout one child appears. It is built from the next prefab in the list, is
		// parented logically to the first enemy, and is placed SplitDistance further along the
		// spline.
		EngineLoop.RunSeconds(first.SplitTimeout + 0.1f);
		var enemies = level.Base.GetComponentsInChildren<EnemyController>();
		Assert.Equal(2, enemies.Length);
		var child = enemies.Single(e => e != first);
		Assert.StartsWith("other", child.name);
		Assert.Same(first, child.Parent);
		Assert.Equal(first.T + level.SplitDistance, child.T, 4);

		// Only a bullet removes the enemy, and the bullet goes with it.
		var rock = Hit("rock");
		EngineLoop.Send(child.gameObject, "OnCollisionEnter", rock);
		EngineLoop.RunFrames(1);
		// A hit from a collider not named like a bullet leaves the enemy alive.
		Assert.True(child != null);
		var bullet = Hit("Bullet 3");
		EngineLoop.Send(child.gameObject, "OnCollisionEnter", bullet);
		EngineLoop.RunFrames(1);
		Assert.True(child == null);
		Assert.True(bullet.contacts[0].otherCollider == null);
		Assert.Same(first, level.Base.GetComponentsInChildren<EnemyController>().Single());
	}
}
