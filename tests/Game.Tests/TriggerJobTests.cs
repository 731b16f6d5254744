using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 29: a BBTrigger zone with its reactions (ActivityTrigger, InstantiateOnTrigger) as a level holds them.</summary>
public class TriggerJobTests : GameTest
{
	static int Clones(string name)
	{
		return Object.FindObjectsOfType<GameObject>().Count(g => g.name == name + "(Clone)");
	}

	[Fact]
	public void OnlyTheTaggedActivatorSwitchesTheZonesObjectsAndOnlyOnce()
	{
		var door = new GameObject("door");
		var prefab = new GameObject("prefab");
		var zone = new GameObject("zone");
		var activity = zone.AddComponent<ActivityTrigger>();
		activity.Object = door;
		zone.AddComponent<InstantiateOnTrigger>().Objects = new[] { prefab };
		var trigger = zone.GetComponent<BBTrigger>();
		trigger.ActivatorTag = "player";
		var stranger = new GameObject("stranger").AddComponent<BoxCollider>();
		var player = new GameObject("rig") { tag = "Player" }.AddComponent<BoxCollider>();
		EngineLoop.RunFrames(1);

		// The objects the zone activates start disabled; the zone's box becomes a trigger.
		Assert.False(door.activeSelf);
		Assert.True(zone.GetComponent<BoxCollider>().isTrigger);

		EngineLoop.Send(zone, "OnTriggerEnter", stranger);
		EngineLoop.RunFrames(1);
		Assert.False(trigger.Active);
		Assert.False(door.activeSelf);

		EngineLoop.Send(zone, "OnTriggerEnter", player);
		EngineLoop.RunFrames(1);
		Assert.True(trigger.Active);
		Assert.True(door.activeSelf);
		Assert.Equal(1, Clones("prefab"));
		Assert.True(activity == null);

		// Leaving and entering again fires the trigger again, but its reactions removed themselves.
		door.SetActive(false);
		EngineLoop.Send(zone, "OnTriggerExit", player);
		Assert.False(trigger.Active);
		EngineLoop.Send(zone, "OnTriggerEnter", player);
		EngineLoop.RunFrames(1);
		Assert.True(trigger.Active);
		Assert.False(door.activeSelf);
		Assert.Equal(1, Clones("prefab"));
	}
}
