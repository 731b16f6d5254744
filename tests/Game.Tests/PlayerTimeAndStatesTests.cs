/*
 * Builds a fresh model shared through ActiveComponent, wires a trigger zone to a switcher item for
 * Racing, sends the zone a trigger-enter from a plain collider, then reads the shared model's
 * state.
 */
using App.Data;
using App.Models;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 12: a StatesSwitcher sets the scenario state when its trigger zone is entered.
/// </summary>
public class PlayerTimeAndStatesTests : GameTest
{
	[Fact]
	public void EnteringASwitchersTriggerSetsItsState()
	{
		// The asserted state is read from this fresh model through ActiveComponent.Model, so it
		// starts without Racing set.
		ActiveComponent.InitGeneralComponents(new Model(), null, null, new ViewModel(), null);
		var zone = new GameObject("zone").AddComponent<BBTrigger>();
		var switcher = new GameObject("switcher").AddComponent<StatesSwitcher>();
		switcher.Items.Add(new StatesSwitcher.StateSwitch { State = ScenarioState.Racing, Trigger = zone });
		EngineLoop.RunFrames(2);

		EngineLoop.Send(zone.gameObject, "OnTriggerEnter", new GameObject("ship").AddComponent<BoxCollider>());

		Assert.Equal(ScenarioState.Racing, ActiveComponent.Model.State);
	}
}
