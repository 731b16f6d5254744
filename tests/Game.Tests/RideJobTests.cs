/*
 * Rides a racer along a generated track on a 31-node pipe without the racing controller. Setup
 * builds the model and returns its racing params for a test to adjust. Start then generates the
 * container, initialises the racer with a fresh RacingResult and sets it moving. RideTo advances
 * frame by frame until an object is just ahead. Hit sends the racer a trigger-enter with that
 * object's collider, and Advance measures how far T moves. The tests read steering, hits, bonuses,
 * misses, the fail wave and picked projectiles from the shared result.
 */
using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Controllers.Racing;
using App.Data;
using App.Models;
using UnityEngine;
using Xunit;

/// <summary>Job 26: the ride on a generated track, set up as RacingController sets it up.</summary>
public class RideJobTests : GameTest
{
	ViewModel _viewModel;
	Model _model;
	PipeRacer _racer;
	RacingResult _result;
	RacingContainer _container;
	int _done;
	// Fields, not locals: WeakEvent keeps no listener target alive.
	List<ScreenFeedback> _feedback = new List<ScreenFeedback>();
	RacingGameObject _reached;

	/// <summary>
	/// Params must be changed between Setup and Start, because Start hands them to the generator
	/// and the racer.
	/// </summary>
	RacingGenerationParams Setup()
	{
		_viewModel = new ViewModel();
		_model = RacingScene.InitGeneral(_viewModel);
		return _model.ComplexitySet.RacingParams;
	}

	void Start(RacingParams dyn, float outrun)
	{
		var set = _model.ComplexitySet;
		var pipe = RacingScene.CreatePipe(31);
		_racer = RacingScene.CreateRacer();
		// The inspector's steering curve: full impact at the max roll.
		_racer.ViewControlImpact = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		_container = RacingScene.Add<RacingGenerator>("generator").Generate(set.RacingParams, dyn, set.RacingObjectDistribution, pipe);
		_model.Resources.Time = outrun;
		_result = new RacingResult { Resources = _model.Resources, StartOutrunTime = outrun };
		// The result goes in by ref, so the racer works on the same field the assertions read.
		_racer.Init(pipe, set.RacingParams, dyn, ref _result, _container);
		_racer.Done.AddListener(() => _done++);
		EngineLoop.Frame();
		_racer.StartMoving();
	}

	RacingGameObject First(RacingObjectType type)
	{
		// OfType sorts by T, so this is the object met first on the track.
		return RacingScene.OfType(_container, type)[0];
	}

	/// <summary>Rides until the object is just ahead, where the racer's colliders meet it.</summary>
	void RideTo(RacingGameObject item)
	{
		// Stops 0.005 in T short of the object, with a 3000-frame cap, and the object must still
		// be active there.
		for (int i = 0; i < 3000 && _racer.T < item.RacingObject.T - 0.005f; i++)
			EngineLoop.Frame();
		Assert.True(item.Active);
	}

	void Hit(RacingGameObject item)
	{
		// Sends OnTriggerEnter straight to the racer, so each hit happens once, at a known moment.
		EngineLoop.Send(_racer.gameObject, "OnTriggerEnter", item.GetComponent<Collider>());
	}

	float Advance(int frames)
	{
		var t = _racer.T;
		EngineLoop.RunFrames(frames);
		// Returns the change in T. Comparing two calls shows a speed change, for example 0.01
		// before a gate and under 0.005 after it.
		return _racer.T - t;
	}

	[Fact]
	public void RacerSteersCountsHitsBonusesAndMissesAndStopsAtTheFinish()
	{
		Setup();
		Start(new RacingParams(), 60);
		_viewModel.FeedbackRequest.AddListener(f => _feedback.Add(f));

		Input.SetAxis("Horizontal", 1);
		EngineLoop.RunSeconds(0.5f);
		Input.SetAxis("Horizontal", 0);
		// Full right input for half a second turns the racer past an angle of 5.
		Assert.True(_racer.Angle > 5);
		// A head roll past the min angle steers the other way.
		var angle = _racer.Angle;
		var head = GameObject.Find("CenterEyeAnchor").transform;
		head.localRotation = Quaternion.Euler(0, 0, 40);
		EngineLoop.RunSeconds(0.5f);
		head.localRotation = Quaternion.identity;
		Assert.True(_racer.Angle < angle - 1);
		var axis = _racer.Pipe.Spline.GetPointFromCache(_racer.T).position;
		// Whatever the angle, the racer stays on the wall: its distance from the spline point at
		// its T equals Radius to two decimals.
		Assert.Equal(_racer.Radius, Vector3.Distance(axis, _racer.transform.position), 2);

		var gate = First(RacingObjectType.VirusGates);
		var ring = First(RacingObjectType.RadialBonus);
		var pad = First(RacingObjectType.SpeedBonus);
		// Visiting in track order means RideTo only ever moves forward.
		foreach (var item in new[] { gate, ring, pad }.OrderBy(i => i.RacingObject.T))
		{
			RideTo(item);
			if (item == gate)
			{
				var before = Advance(10);
				Hit(gate);
				Assert.True(Advance(10) < before / 2, "a gate slows the racer down");
				Assert.Equal(1, _result.ObstacleHitCount);
				Assert.Contains(ScreenFeedback.Bad, _feedback);
			}
			else if (item == ring)
			{
				var points = _result.Resources.Points;
				Hit(ring);
				Assert.Equal(1, _result.BonusesGathered);
				Assert.Equal(points + 5, _result.Resources.Points);
			}
			else
			{
				// A speed pad counts as missed when it reaches the back trigger, so the event goes
				// to BackTrigger, not to the racer.
				EngineLoop.Send(_racer.BackTrigger.gameObject, "OnTriggerEnter", pad.GetComponent<Collider>());
				Assert.Equal(1, _result.SpeedMissCount);
			}
		}
		// The gate hit and the missed pad are fails; the ring is not.
		Assert.Equal(2, _result.FailsCount);

		for (int i = 0; i < 60 && _done == 0; i++)
			EngineLoop.RunSeconds(1);
		Assert.Equal(1, _done);
		// Done fires with T inside the last two end-zone lengths and outrun time left.
		Assert.True(_racer.T > 1 - 2 * _racer.GetEndT());
		Assert.True(_result.Resources.Time > 0);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void WaveIsHeldInTheSafeZoneWhileTheFailsAreSafe()
	{
		var p = Setup();
		p.FailObjectSpeed = 40;
		p.FailObjectOffsetTime = 0;
		// The last racing was critical: the ride starts with one fail.
		Start(new RacingParams { LastRacingWasCritical = true }, 5);
		// A critical last race spawns the fail object at the start, along with FailAlertsCount
		// alert racers.
		Assert.NotNull(GameObject.Find("fail"));
		Assert.Equal(p.FailAlertsCount, Object.FindObjectsOfType<SinglePipeRacer>().Count(r => r.name.StartsWith("fail_alert")));

		var gate = First(RacingObjectType.VirusGates);
		RideTo(gate);
		Assert.True(_result.CriticalZoneTouched);
		// The wave reaches the critical zone, but the outrun time stays between 1 and SafeDistance
		// + 0.1.
		Assert.InRange(_result.Resources.Time, 1f, p.SafeDistance + 0.1f);

		Hit(gate);
		// The gate adds a second fail to the one the ride started with.
		Assert.Equal(2, _result.FailsCount);
	}

	[Fact]
	public void PickedProjectileFliesAheadAndBlowsUpTheShootableGateItReaches()
	{
		var p = Setup();
		p.SpawnProjectiles = true;
		// With projectiles on and this share of shootable gates, the test expects a shootable gate
		// after the pickup.
		p.GatesToShootableGatesPercent = 1;
		Start(new RacingParams(), 60);

		var pickup = First(RacingObjectType.Projectiles);
		var gate = RacingScene.OfType(_container, RacingObjectType.VirusShootableGates).First(g => g.RacingObject.T > pickup.RacingObject.T);
		RideTo(pickup);
		Hit(pickup);
		var shots = Object.FindObjectsOfType<Projectile>();
		var shot = Assert.Single(shots);
		Assert.False(pickup.GetComponent<Collider>().enabled);
		Assert.True(shot.T > pickup.RacingObject.T);
		// The shot starts ahead of the pickup, at the average speed plus ProjectileSpeedAdd.
		Assert.Equal(p.AverageSpeed + p.ProjectileSpeedAdd, shot.Speed);
		var shotT = shot.T;
		var racerT = _racer.T;
		EngineLoop.RunSeconds(0.5f);
		Assert.True(shot.T - shotT > _racer.T - racerT, "the shot flies faster than the racer");

		shot.AimReached.AddListener((g, s) => _reached = g);
		// Reaching the gate reports it through AimReached, disables its collider and removes the
		// shot within three frames.
		EngineLoop.Send(shot.gameObject, "OnTriggerEnter", gate.GetComponent<Collider>());
		Assert.Same(gate, _reached);
		Assert.False(gate.GetComponent<Collider>().enabled);
		EngineLoop.RunFrames(3);
		Assert.True(shot == null);
	}
}
