/*
 * Drives ChangeTimeOnTrigger and BBTrigger by sending OnTriggerEnter and OnTriggerExit straight to
 * the zone through EngineLoop.Send with bare BoxColliders. One frame runs first so the components
 * have started.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Job 29: trigger zones and their reactions.
/// </summary>
public class TriggerZonesTests : GameTest
{
	[Fact]
	public void ChangeTimeOnTriggerReachesItsTimeScaleBothWays()
	{
		var zone = new GameObject("zone");
		var changer = zone.AddComponent<ChangeTimeOnTrigger>();
		changer.TimeValue = 0f;
		// At Speed 1, the 1.5 seconds run below are expected to take Time.timeScale fully to the 0
		// target.
		changer.Speed = 1f;
		var ship = new GameObject("ship").AddComponent<BoxCollider>();
		EngineLoop.RunFrames(1);

		EngineLoop.Send(zone, "OnTriggerEnter", ship);
		EngineLoop.RunSeconds(1.5f);
		Assert.Equal(0f, Time.timeScale);

		// The new target only applies after leaving and entering again.
		changer.TimeValue = 1f;
		EngineLoop.Send(zone, "OnTriggerExit", ship);
		EngineLoop.Send(zone, "OnTriggerEnter", ship);
		EngineLoop.RunSeconds(1.5f);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void BBTriggerStaysActiveUntilTheLastActivatorLeaves()
	{
		var zone = new GameObject("zone").AddComponent<BBTrigger>();
		var first = new GameObject("first").AddComponent<BoxCollider>();
		var second = new GameObject("second").AddComponent<BoxCollider>();
		EngineLoop.RunFrames(1);

		EngineLoop.Send(zone.gameObject, "OnTriggerEnter", first);
		EngineLoop.Send(zone.gameObject, "OnTriggerEnter", second);
		EngineLoop.Send(zone.gameObject, "OnTriggerExit", first);
		// The zone stays active while the second collider is still inside.
		Assert.True(zone.Active);

		EngineLoop.Send(zone.gameObject, "OnTriggerExit", second);
		Assert.False(zone.Active);
	}
}
