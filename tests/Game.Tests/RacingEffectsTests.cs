/*
 * Checks the racing shot effects against sphere-collider targets in a bare scene. Fire sets up a
 * bullets view with an inactive charge template. It aims one shot and one charge at a target 100
 * units ahead and returns the effect objects under __BulletsBase__, so the tests can follow them
 * after the callbacks. The first test also drives the shot counter. The last test fires
 * slow-motion projectiles at a near and a far target and follows their explosions.
 */
using System.Collections.Generic;
using System.Linq;
using App.Views;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 28: shot and charge effects, the slow-motion projectile and the shot counter.</summary>
public class RacingEffectsTests : GameTest
{
	// A field, so the callbacks' target stays alive.
	readonly List<string> _arrived = new List<string>();

	/// <summary>
	/// The effects are aimed at the returned transform, and the tests measure against it or destroy
	/// it.
	/// </summary>
	static Transform Target(Vector3 position, float radius)
	{
		var target = RacingScene.Add<SphereCollider>("virus");
		target.radius = radius;
		target.transform.position = position;
		return target.transform;
	}

	/// <summary>A shot and a charge from a bullets view at a target 100 ahead; gives the effects in flight.</summary>
	List<Transform> Fire(out BulletsView view, out Transform target)
	{
		view = RacingScene.Add<BulletsView>("bullets");
		view.Charge = RacingScene.Add<Transform>("charge", RacingScene.Prefabs()).gameObject;
		target = Target(new Vector3(0, 0, 100), 8);
		EngineLoop.Frame();

		view.DrawShot(target, t => _arrived.Add("shot"));
		view.DrawCharge(view.transform, target, t => _arrived.Add("charge"));
		// The holder's children are read right after firing, so the list holds only this shot's
		// effects. Destroyed entries later compare equal to null through Unity's overloaded ==.
		return GameObject.Find("__BulletsBase__").transform.Cast<Transform>().ToList();
	}

	[Fact]
	public void ShotsFlyToTheTargetAndOrbitItChargesFadeAndTheCounterShowsShots()
	{
		var counter = RacingScene.Add<Transform>("ShotCounter", RacingScene.Add<Transform>("HelmetUI")).gameObject;
		var bar = RacingScene.Add<Image>("NewShotBar", counter.transform);
		var text = RacingScene.Add<Text>("NewShotCounter", counter.transform);
		var shots = RacingScene.Add<ShotsView>("shots");
		shots.Init();
		shots.UpdateCounter(3, 5);
		// 3 of 5 gives a fill of 0.6, checked to 4 decimals, and the text shows two digits.
		Assert.Equal(0.6f, bar.fillAmount, 4);
		Assert.Equal("03", text.text);
		shots.Hide();
		Assert.False(counter.activeSelf);
		shots.Show();
		Assert.True(counter.activeSelf);

		var flying = Fire(out var view, out var target);
		Assert.Equal(view.MinBulletsPerShot + view.MinChargesPerShot, flying.Count);
		EngineLoop.RunSeconds(0.4f);
		Assert.Empty(_arrived);
		EngineLoop.RunSeconds(0.3f);
		// Neither callback has fired at 0.4 s, and both have at 0.7 s. OrderBy makes the check
		// independent of which arrives first.
		Assert.Equal(new[] { "charge", "shot" }, _arrived.OrderBy(s => s));

		EngineLoop.RunSeconds(0.5f);
		foreach (var fx in flying)
		{
			Assert.Same(target, fx.GetComponent<TargetMover>().Center);
			Assert.Equal(10f, Vector3.Distance(fx.position, target.position), 3);
		}
		var before = flying[0].position;
		EngineLoop.Frame();
		Assert.NotEqual(before, flying[0].position);

		EngineLoop.RunSeconds(view.ChargeLifetime);
		// After a further ChargeLifetime the charges are gone, the bullets remain and no callback
		// has fired again.
		Assert.Equal(view.MinBulletsPerShot, flying.Count(fx => fx != null));
		Assert.Equal(2, _arrived.Count);
	}

	[Fact]
	public void ShotsAndChargesAtATargetDestroyedInFlightAreDroppedAndFinish()
	{
		var flying = Fire(out _, out var target);
		EngineLoop.RunSeconds(0.2f);
		// Destroying the target mid-flight still fires both callbacks within 0.1 s and removes
		// every effect.
		Object.Destroy(target.gameObject);
		EngineLoop.RunSeconds(0.1f);
		Assert.Equal(new[] { "charge", "shot" }, _arrived.OrderBy(s => s));
		Assert.All(flying, fx => Assert.True(fx == null));
	}

	[Fact]
	public void SlowMoProjectileReachesNearAndFarTargetsInItsTimeAndExplodes()
	{
		EngineLoop.Assets["racing/explosion"] = RacingScene.Add<Animator>("explosion", RacingScene.Prefabs()).gameObject;
		var near = RacingScene.Add<SlowMoProjectile>("near");
		var far = RacingScene.Add<SlowMoProjectile>("far");
		near.Fire(Target(new Vector3(0, 0, 20), 1));
		far.Fire(Target(new Vector3(0, 0, 200), 1));

		EngineLoop.RunSeconds(0.4f);
		Assert.True(near != null && far != null);
		// At 0.4 s both projectiles have covered 75–85 % of their distance, for example z of about
		// 160 of 200 and 16 of 20. The flight time therefore does not grow with distance.
		Assert.InRange(far.transform.position.z / 200, 0.75f, 0.85f);
		Assert.InRange(near.transform.position.z / 20, 0.75f, 0.85f);

		EngineLoop.RunSeconds(0.15f);
		// By 0.55 s both projectiles are gone, and each has left one animator in its explosion
		// state, one of them near the far target.
		Assert.True(near == null && far == null);
		var booms = Object.FindObjectsOfType<Animator>();
		Assert.Equal(2, booms.Length);
		foreach (var boom in booms)
			Assert.Equal(Animator.StringToHash(boom.GetLayerName(0) + ".explosion"), boom.GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.Contains(booms, b => b.transform.position.z > 190);

		EngineLoop.RunSeconds(1);
		Assert.Empty(Object.FindObjectsOfType<Animator>());
	}
}
