using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 33: enemies of a LevelController split along its spline over time and fall to bullets.</summary>
public class EnemyCreepJobTests : GameTest
{
	static Collision Hit(string otherName)
	{
		var other = new GameObject(otherName).AddComponent<SphereCollider>();
		return new Collision { contacts = new[] { new ContactPoint(Vector3.zero, Vector3.up, other) } };
	}

	[Fact]
	public void EnemySplitsAheadOfItselfAfterItsTimeoutAndABulletRemovesIt()
	{
		var track = new GameObject("track");
		for (int i = 0; i < 4; i++)
		{
			var point = new GameObject("point").transform;
			point.parent = track.transform;
			point.position = new Vector3(0, 0, 10 * i);
		}
		var level = new GameObject("level").AddComponent<LevelController>();
		level.SplineWidget = track.AddComponent<SplineWidget>();
		level.Enemies = new[] { new GameObject("enemy") };
		level.SpawnTimeout = 0;
		EngineLoop.RunFrames(1);
		var first = level.Base.GetComponentsInChildren<EnemyController>().Single();

		EngineLoop.RunSeconds(first.SplitTimeout + 0.1f);
		var enemies = level.Base.GetComponentsInChildren<EnemyController>();
		Assert.Equal(2, enemies.Length);
		var child = enemies.Single(e => e != first);
		Assert.Same(first, child.Parent);
		Assert.Equal(first.T + level.SplitDistance, child.T, 4);

		// Only a bullet removes the enemy, and the bullet goes with it.
		var rock = Hit("rock");
		EngineLoop.Send(child.gameObject, "OnCollisionEnter", rock);
		EngineLoop.RunFrames(1);
		Assert.True(child != null);
		var bullet = Hit("Bullet 3");
		EngineLoop.Send(child.gameObject, "OnCollisionEnter", bullet);
		EngineLoop.RunFrames(1);
		Assert.True(child == null);
		Assert.True(bullet.contacts[0].otherCollider == null);
		Assert.Same(first, level.Base.GetComponentsInChildren<EnemyController>().Single());
	}
}
