using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 27: a target held in the aim for its delay and duration becomes activated.
/// </summary>
public class AimGazeTests : GameTest
{
	static void Aim(Target target)
	{
		// What AimWatcher does when its ray hits the target's collider.
		target.transform.Find("__collider__").GetComponent<AimTrigger>().Activate();
	}

	[Fact]
	public void TargetsDelayAndDurationTimeTheActivation()
	{
		EngineLoop.CreateMainCamera();
		var target = new GameObject("target").AddComponent<Target>();
		target.ActivationDelay = 0.5f;
		target.ActivationDuration = 2f;
		EngineLoop.RunFrames(2);

		Aim(target);
		EngineLoop.RunSeconds(2.2f);
		Assert.False(target.IsActivated);

		EngineLoop.RunSeconds(0.5f);
		Assert.True(target.IsActivated);
	}

	/// <summary>A button's hover state, as the pointer events set it.</summary>
	public class Hover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public bool Over;
		public void OnPointerEnter(PointerEventData eventData) { Over = true; }
		public void OnPointerExit(PointerEventData eventData) { Over = false; }
	}

	[Fact]
	public void GazeOnAButtonHoversItUntilTheAimLeaves()
	{
		EngineLoop.CreateMainCamera();
		var button = new GameObject("button").AddComponent<Button>();
		var hover = button.gameObject.AddComponent<Hover>();
		var ui = button.gameObject.AddComponent<TargetedUI>();
		EngineLoop.Frame();

		ui.Target.AimTrigger.Activate();
		EngineLoop.RunSeconds(0.5f);
		Assert.True(hover.Over);
		ui.Target.AimTrigger.Deactivate();
		Assert.False(hover.Over);
	}
}
