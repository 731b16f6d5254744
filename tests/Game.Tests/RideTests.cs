using App.Controllers;
using App.Data;
using App.Models;
using UnityEngine;
using Utils.Splines.Pipes;
using Xunit;

/// <summary>
/// Job 26: a projectile that reaches a projectiles pickup fires a new one ahead of it.
/// </summary>
public class RideTests : GameTest
{
	[Fact]
	public void FiredProjectileStartsAheadByItsOwnSpeed()
	{
		ActiveComponent.InitGeneralComponents(new Model(), null, null, new ViewModel(), null);
		var pipe = new GameObject("pipe").AddComponent<Pipe>();
		pipe.Spline = pipe.gameObject.AddComponent<CachedSpline>();
		pipe.Spline.Length = 100f;
		var racer = new GameObject("racer").AddComponent<PipeRacer>();
		racer.GenerationParams = new RacingGenerationParams();
		racer.Pipe = pipe;
		var shooter = new GameObject("projectile").AddComponent<Projectile>();
		shooter.PipeRacer = racer;
		shooter.Pipe = pipe;
		var pickup = new GameObject("pickup");
		var pickupCollider = pickup.AddComponent<SphereCollider>();
		pickup.AddComponent<RacingGameObject>().RacingObject = new RacingObject { Type = RacingObjectType.Projectiles, T = 0.5f };

		EngineLoop.Send(shooter.gameObject, "OnTriggerEnter", pickupCollider);

		var fired = GameObject.Find("projectile_spawned").GetComponent<Projectile>();
		Assert.Equal(racer.GenerationParams.AverageSpeed + racer.GenerationParams.ProjectileSpeedAdd, fired.Speed);
		Assert.Equal(0.5f + 0.1f * fired.Speed / 100f, fired.T, 5);
	}
}
