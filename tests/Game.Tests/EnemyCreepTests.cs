using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 33: enemy and creep prototypes fly around the spline of their track.
/// </summary>
public class EnemyCreepTests : GameTest
{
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

	[Fact]
	public void CreepWavesSpawnAWaveOnTheSpline()
	{
		var waves = new GameObject("waves").AddComponent<CreepWavesController>();
		waves.SplineWidget = CreateTrack();
		waves.Creeps = new[] { new GameObject("creep") };
		waves.CreepsPerWave = 3;
		waves.Timeout = 1;

		EngineLoop.RunSeconds(1.5f);

		Assert.True(waves != null);
		var creeps = waves.Base.GetComponentsInChildren<CreepController>();
		Assert.Equal(3, creeps.Length);
		Assert.All(creeps, c => Assert.Same(waves.SplineWidget.Spline, c.Spline));
	}

	[Fact]
	public void LevelSpawnsAnEnemyOnTheRingAroundItsSpline()
	{
		var level = new GameObject("level").AddComponent<LevelController>();
		level.SplineWidget = CreateTrack();
		level.Enemies = new[] { new GameObject("enemy") };
		level.SpawnTimeout = 0;

		EngineLoop.RunFrames(1);

		var enemy = level.Base.GetComponentsInChildren<EnemyController>().Single();
		var center = level.Spline.GetPositionAt(enemy.T);
		Assert.Equal(level.ActiveZoneRadius, Vector3.Distance(center, enemy.transform.position), 3);
	}
}
